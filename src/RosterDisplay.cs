/*
 * Builds and fills the team roster screen, with seven athlete displays: five lane slots and two
 * alternates. Each display is paired by index with three tooltip triggers. On first entry the
 * template and six clones are created, with a gap object between the lane slots and the
 * alternates. Every later entry, reshow or roster-change notification refills each slot from the
 * player's team. Tooltips are enabled only for filled slots, and choosing an empty slot opens the
 * recruit panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class RosterDisplay : MonoBehaviour
{
    public AthleteDisplay displayTemplate;
    public GameObject gapObject;

    /// <summary>
    /// Displays in sibling order: indexes 0 to 4 are the TOP, MID, BOTTOM, SUPPORT and ROAM lanes,
    /// and 5 and 6 are the alternates.
    /// </summary>
    List<AthleteDisplay> athletes = new List<AthleteDisplay>();

    /// <summary>
    /// These three lists run parallel to athletes, one trigger per display at the same index, so
    /// configureAthleteDisplay addresses all four lists with one number.
    /// </summary>
    List<TooltipTrigger> laneTooltipsTop = new List<TooltipTrigger>();
    List<TooltipTrigger> laneTooltipspPortrait = new List<TooltipTrigger>();
    List<TooltipTrigger> championTooltipsPortrait = new List<TooltipTrigger>();

    /// <summary>
    /// Set once the roster-change observer is registered, so entering the panel again does not
    /// register it a second time.
    /// </summary>
    bool listening;

    public void panelWillMoveIn()
    {
        if (!listening)
        {
            NotificationServer.instance.addObserver(this.gameObject, "RosterDidChangeNotification", updateMemberDisplay);
            listening = true;
        }

        // The displays are built only once; an empty list means they have not been made yet.
        if (athletes.Count == 0)
        {
            // The template is deactivated before cloning, so the clones copy that inactive state.
            displayTemplate.gameObject.SetActive(false);

            // Cleared so the tooltip lists start in step with the still empty athletes list.
            laneTooltipsTop.Clear();
            laneTooltipspPortrait.Clear();
            championTooltipsPortrait.Clear();
         
            // The template itself becomes slot 0, and the six clones after it make the seven slots
            // that updateMemberDisplay fills.
            startTrackingAthleteDisplay(displayTemplate);

            for (int i = 0; i < 6; i++)
            {
                AthleteDisplay newDisplay = GameObject.Instantiate(displayTemplate, displayTemplate.transform.parent, false);

                startTrackingAthleteDisplay(newDisplay);

                // Instantiating under a parent appends the object as the last child, so the gap
                // made after the clone at i == 3 (the fifth display) sits between the ROAM slot
                // and the first alternate.
                if (i == 3)
                {
                    GameObject newGap = GameObject.Instantiate(gapObject, displayTemplate.transform.parent, false);
                    newGap.SetActive(true);
                }
            }
        }
    }

    public void panelDidMoveIn()
    {
        updateMemberDisplay();
    }

    public void panelWillReShow()
    {
        updateMemberDisplay();
    }

    void startTrackingAthleteDisplay(AthleteDisplay newDisplay)
    {
        athletes.Add(newDisplay);
        // New triggers are added to the display's name header, portrait lane label and role icon,
        // in the same order as the display, so the indexes stay matched.
        laneTooltipsTop.Add(newDisplay.nameHeader.gameObject.AddComponent<TooltipTrigger>());
        laneTooltipspPortrait.Add(newDisplay.portraitCard.laneLabel.gameObject.AddComponent<TooltipTrigger>());
        championTooltipsPortrait.Add(newDisplay.portraitCard.roleIcon.gameObject.AddComponent<TooltipTrigger>());
    }

    /// <summary>
    /// Opens the recruit panel only when the chosen slot holds no athlete; a filled slot does
    /// nothing here.
    /// </summary>
    public void teamMemberSelected(AthleteDisplay display)
    {
        Athlete selectedAthlete = display.athlete();

        if (selectedAthlete == null)
        {
            MenuController.showUI("RecruitPanel");
        }
    }

    void updateMemberDisplay()
    {
        // Only logs when the list sizes differ; the refill below still runs.
        verfiyAthleteDisplayAndTooltips();

        Team team = TeamController.instance.playersTeam;
        configureAthleteDisplay(0, AthleteRoster.instance.getAthleteByID(team.topLane), "TOP");
        configureAthleteDisplay(1, AthleteRoster.instance.getAthleteByID(team.midLane), "MID");
        configureAthleteDisplay(2, AthleteRoster.instance.getAthleteByID(team.bottomLane), "BOTTOM");
        configureAthleteDisplay(3, AthleteRoster.instance.getAthleteByID(team.supportLane), "SUPPORT");
        configureAthleteDisplay(4, AthleteRoster.instance.getAthleteByID(team.roamLane), "ROAM");

        // Zero, one or two alternates fill slots 5 and 6 in list order, and a missing alternate
        // leaves its slot set to null with its tooltips off.
        List<Athlete> alternates = team.getAlternates();
        if (alternates.Count == 0)
        {
            configureAthleteDisplay(5, null, "ALT 1", true);
            configureAthleteDisplay(6, null, "ALT 2", true);
        }
        else if (alternates.Count == 1)
        {
            configureAthleteDisplay(5, alternates[0], "ALT 1", true);
            configureAthleteDisplay(6, null, "ALT 2", true);
        }
        else if (alternates.Count == 2)
        {
            configureAthleteDisplay(5, alternates[0], "ALT 1", true);
            configureAthleteDisplay(6, alternates[1], "ALT 2", true);
        }

        // The layout around the template is marked for rebuild one frame later, after the new
        // contents have been set.
        AnimationHelper.playOnNextFrame(this, () => LayoutRebuilder.MarkLayoutForRebuild(displayTemplate.GetComponent<RectTransform>()));
    }

    /// <summary>
    /// Hands the athlete to the display, then enables the three tooltips and configures them for
    /// its lane and champion. A null athlete disables them instead, so empty slots show no tooltip.
    /// index must be below the seven built slots.
    /// </summary>
    void configureAthleteDisplay(int index, Athlete athlete, string laneName, bool isAlternate = false)
    {
        athletes[index].setAthlete(athlete, laneName, isAlternate);

        if (athlete != null)
        {
            laneTooltipsTop[index].enabled = true;
            laneTooltipspPortrait[index].enabled = true;
            championTooltipsPortrait[index].enabled = true;

            laneTooltipsTop[index].configureForLane(athlete.lanePosition);
            laneTooltipspPortrait[index].configureForLane(athlete.lanePosition);
            championTooltipsPortrait[index].configureForChampion(athlete.champion);
        }
        else
        {
            laneTooltipsTop[index].enabled = false;
            laneTooltipspPortrait[index].enabled = false;
            championTooltipsPortrait[index].enabled = false;
        }
    }

    void verfiyAthleteDisplayAndTooltips()
    {
        int athletesCount = athletes.Count;

        if (athletesCount != laneTooltipsTop.Count)
        {
            MDebug.LogError($"[RosterDisplay] Error setting up top lane tooltips (count:{laneTooltipsTop.Count}) for athlete displays (count:{athletesCount}).");
        }

        if (athletesCount != laneTooltipspPortrait.Count)
        {
            MDebug.LogError($"[RosterDisplay] Error setting up portrait lane tooltips (count:{laneTooltipspPortrait.Count}) for athlete displays (count:{athletesCount}).");
        }

        if (athletesCount != championTooltipsPortrait.Count)
        {
            MDebug.LogError($"[RosterDisplay] Error setting up portrait champion tooltips (count:{championTooltipsPortrait.Count}) for athlete displays (count:{athletesCount}).");
        }
    }

    public void showFullTeamStats()
    {
        for (int i = 0; i < athletes.Count; i++)
        {
            if (!athletes[0].hireNewButton.gameObject.activeInHierarchy)
            {
            }
        }
    }
}
