/*
 * Drives the new-team screen: each time it moves in, it builds its buttons once, rolls a random
 * name and logo, pauses game time and listens for a logo picked on another panel. The next button
 * creates a save, and the save's callback builds the team from what is on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeamNameAndLogoPanel : PanelBuilder
{
    public Text teamNameText;
    public SVGImporter.SVGImage teamLogo;

    private bool hasSetupButtons = false;

    public void panelWillMoveIn() {
        if (!hasSetupButtons) {
            createButtons();
            hasSetupButtons = true;
        }

        randomizeNameWasPressed();
        randomizeLogoWasPressed();
        TimeController.instance.gamePaused = true;

        // Registered only while the panel is shown; panelDidMoveOut removes it, so a logo picked
        // later is not delivered to this panel.
        NotificationServer.instance.addObserver(gameObject,
                                                "AssignChosenLogoNotification",
                                                assignChosenLogo);
    }

    public void panelDidMoveOut() {
        NotificationServer.instance.removeObserver(gameObject, "AssignChosenLogoNotification");
    }

    public void randomizeNameWasPressed() {
        teamNameText.text = TeamController.instance
                                                         .randomTeamName()
                                                         .ToUpper();
    }

    public void randomizeLogoWasPressed() {
        teamLogo.vectorGraphics = LeagueManager.instance.randomPlayerLogo();
    }

    public void nextButtonWasPressed() {
        // Athletes are generated before the team is configured, and the team takes the name as
        // displayed, already upper-cased, plus the logo asset's name.
        GameSaveController.instance.createNewSave(() => {
            AthleteRoster.instance.generateNewGameData();
            TeamController.instance.configurePlayerTeam(teamNameText.text,
                                                                       teamLogo.vectorGraphics.name);
            MenuController.showUI("TuteTournamentSetup");
        });
    }

    public void assignChosenLogo(object note) {
        // The notification payload must be an SVGAsset; any other object makes the cast throw.
        teamLogo.vectorGraphics = (SVGImporter.SVGAsset)note;
    }

    public void chooseNewLogo() {
        Dictionary<string, object> userInfo = new Dictionary<string, object>();
        userInfo["logo"] = teamLogo.vectorGraphics.name;
        MenuController.showUI("LogoPanel", userInfo);
    }
}
