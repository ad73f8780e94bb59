/*
 * Shows an athlete card and, while the pointer is over it, a popup listing that athlete's
 * relationship value with each other roster member.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SquadCard : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject relationshipsPopup;
    public GameObject[] relationshipLines;
    public Text[] relationshipNames;
    public Text[] relationshipValues;
    public Text managementRelationship;
    public AthleteDisplay athleteDisplay;

    bool hideRelationstipCard;
    public void setup(Athlete athlete, string laneNameToDisplay = "",bool isAlternate = false)
    {
        athleteDisplay.setAthlete(athlete, laneNameToDisplay, isAlternate);

        if (athlete == null)
        {
            // With no athlete the hover popup never opens, and the rows and popup keep their
            // previous state.
            hideRelationstipCard = true;
            return;
        }

        hideRelationstipCard = false;

        // Rows follow the roster order with this athlete left out. relationshipNames and
        // relationshipValues need at least as many entries as remain, and the extra lines are
        // hidden.
        List<Athlete> allOtherMembers = TeamController.instance.currentRoster().Where(a => a != athlete).ToList();

        for (int i = 0; i < relationshipLines.Length; i++)
        {
            relationshipLines[i].SetActive(i < allOtherMembers.Count);
        }

        for (int i = 0; i < allOtherMembers.Count; i++)
        {
            relationshipNames[i].text = allOtherMembers[i].conjurerName.ToUpper();
            relationshipValues[i].text = TeamSummaryPanel.posNegStatString(athlete.getAthleteRelationship(allOtherMembers[i].stateID));
        }
        
        // Closed after each refill; only hovering opens it.
        relationshipsPopup.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (hideRelationstipCard)
        {
            return;
        }

        relationshipsPopup.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        relationshipsPopup.SetActive(false);
    }
}
