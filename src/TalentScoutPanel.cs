/*
 * Shows today's recruits, one detail panel each, and a sidebar with the chosen recruit's full
 * detail and tooltips. On entry it builds the buttons and panels once, fills them from the recruit
 * list, and shows the first recruit in the sidebar with its button disabled. A sidebar
 * notification carrying an athlete and a superstar flag updates the sidebar the same way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using SVGImporter;

public class TalentScoutPanel : PanelBuilder
{
    public AthleteDetail detailTemplate;
    public AthleteDetail sidebar;

    bool hasSetupButtons = false;

    public Text athleteName;
    public Text lane;
    public Text skill;
    public Text champion;
    public Text professionalism;
    public Text grit;
    public Text friendliness;
    public Text wit;
    public Text physicality;
    public Text salary;
    public SVGImage portrait;
    public SVGImage shirt;
    public SVGImage laneColour;

    [Header("Tooltips")]
    public TooltipTrigger laneTooltipTrigger;
    public TooltipTrigger laneTooltipTriggerUpper;
    public TooltipTrigger championTooltipTrigger;
    public TooltipTrigger championTooltipTriggerUpper;

    /// <summary>
    /// The template itself is panel 0; the rest are clones made once by setupDetailPanels.
    /// </summary>
    List<AthleteDetail> detailPanels = new List<AthleteDetail>();

    public void panelWillMoveIn()
    {
        if (!hasSetupButtons)
        {
            createButtons();
            hasSetupButtons = true;
        }
        
        if (detailPanels.Count == 0)
        {
            setupDetailPanels();
        }

        updateDetails();

        // numberOfRecruitsToScout must be at least one and a first recruit must exist, since panel
        // 0 is read here.
        viewTeamMemberPressed(detailPanels[0].athlete());

        detailPanels[0].GetComponent<AthleteCandidateButton>().DisableButton();
    }

    void Update()
    {
        
    }

    void updateDetails()
    {
        List<Athlete> roster = AthleteRoster.instance.getTodaysRecruits();

        for (int i = 0; i < roster.Count; i++)
        {
            if(i >= detailPanels.Count)
            {
                break;
            }

            bool isSuperStar = false;

            // The final recruit in the list is flagged as the superstar. For example, with three
            // recruits and four panels, panels 0 to 2 are filled, panel 2 gets the flag and panel
            // 3 is left unchanged.
            if(i == roster.Count - 1)
            {
                isSuperStar = true;
            }

            detailPanels[i].setAthlete(roster[i],true, isSuperStar);

            detailPanels[i].laneStripeTooltip.configureForLane(roster[i].lanePosition);
        }
    }

    AthleteDetail newDetail()
    {
        AthleteDetail detail = GameObject.Instantiate(detailTemplate, detailTemplate.transform.parent, false);
        return detail;
    }

    void viewTeamMemberPressed(Athlete theTeamMember)
    {
        sidebar.setAthlete(theTeamMember, false, false);
        updateTooltips(theTeamMember);
        NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_select_sub");
    }

    void viewTeamMemberPressedSidebar(object note)
    {
        // The note must be a dictionary holding an Athlete under Athlete and a bool under
        // IsSuperstar; otherwise the lookup or the casts throw.
        Dictionary<string, object> noteContent = note as Dictionary<string, object>;
        Athlete athlete = (Athlete)noteContent["Athlete"];
        bool isSuperStar = (bool)noteContent["IsSuperstar"];

        sidebar.setAthlete(athlete, false, isSuperStar);
        updateTooltips(athlete);
        NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_select_sub");
    }

    void updateTooltips(Athlete theAthlete)
    {
        sidebar.laneStripeTooltip.configureForLane(theAthlete.lanePosition);

        laneTooltipTrigger.configureForLane(theAthlete.lanePosition);
        laneTooltipTriggerUpper.configureForLane(theAthlete.lanePosition);

        championTooltipTrigger.configureForChampion(theAthlete.champion);
        championTooltipTriggerUpper.configureForChampion(theAthlete.champion);
    }

    /// <summary>
    /// Returns the stat's meta tag for its value in capitals, followed by the whole-number value in
    /// brackets.
    /// </summary>
    string statText(string statID, MappedList<AthleteStat> stats)
    {
        AthleteStat stat = stats.itemWithKey(statID);
        return StatManager.getStatMeta(statID).tagForValue(stat.statValue).ToUpper() + " [" + stat.getValueAsInt() + "]";
    }

    void setupDetailPanels()
    {
        int numberOfRecruitsForScreening = EnvironmentController.intForKey("numberOfRecruitsToScout");

        for(int i = 0; i < numberOfRecruitsForScreening; i++)
        {
            if(i == 0)
            {
                detailPanels.Add(detailTemplate);
            }
            else
            {
                detailPanels.Add(newDetail());
            }
        }
    }
}
