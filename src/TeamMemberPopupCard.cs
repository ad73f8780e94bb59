/*
 * Shows a compact athlete card, opened through showDetailPanel with the athlete in a context
 * dictionary. setPanelContext reads that dictionary before panelWillMoveIn fills the card.
 * viewMoreDetails opens the full detail panel for the same athlete and hides HomeBase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeamMemberPopupCard : PanelBuilder
{
    public AthleteDetail detail;
    Athlete myAthlete;
    bool hasSetupButtons = false;

    public static void showDetailPanel(Athlete athlete)
    {
        if (athlete == null)
        {
            MDebug.LogError("For some reason the athlete is null, can't show the details panel");
        }

        var context = new Dictionary<string, object> { { "athlete", athlete } };

        MenuController.showUI("teamMemberPopupCard", context);
    }

    public void setPanelContext(object context)
    {
        var panelContext = context as Dictionary<string, object>;
        myAthlete = panelContext["athlete"] as Athlete;
    }

    public void panelWillMoveIn()
    {
        if (!hasSetupButtons)
        {
            createButtons();
            hasSetupButtons = true;
        }

        detail.setAthlete(myAthlete,false,false);

        // The first time an athlete card opens, a tutorial narrative starts after 0.1 seconds, and
        // the player flag set here stops it from repeating.
        bool hasSeen = GameStateController.playerBoolForKey("hasSeenAthleteDetailsPanel");

        if (!hasSeen)
        {
            TutorialNarrativeController.instance.kickOffNarrativeInTime(0.1f, "tute_intro_other_screens", "intro_other_screens_athlete_info_screen");

            GameStateController.setPlayerBoolForKey("hasSeenAthleteDetailsPanel", true);
        }
    }

    public void viewMoreDetails()
    {
        TeamMemberDetailPanel.showDetailPanel(myAthlete);
        MenuController.instance.hidePanel("HomeBase");
    }
}
