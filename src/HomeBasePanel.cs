/*
 * Drives the home-base screen. Buttons are built once, and Facilities and Training are hidden in
 * the demo version. Moving in and out starts or stops stat overlays, athlete movement and game
 * time, and music is chosen from the team's stress. Tutorials run on move-in and on each game
 * hour. After a move-in or reshow it checks on the next frame whether a tournament match, a season
 * narrative event or a salary payment should take over, in that order. The "HourHasChanged"
 * observer lives between move-in and move-out, while the toggle-reset observer lives between
 * OnEnable and OnDisable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HomeBasePanel : PanelBuilder
{
    bool hasSetupButtons;
    /// <summary>
    /// Flipped by showFullTeam and cleared by the "resetTeamSummaryToggle" notification.
    /// </summary>
    bool toggleFullTeamSummary;

	public SimpleAnimator[] moveInAnimators;

    void OnEnable()
    {
        // The observer is keyed by this game object, so OnDisable removes it with the same key.
        NotificationServer.instance.addObserver(this.gameObject, "resetTeamSummaryToggle", new Action(this.resetToggle));
    }

    void OnDisable()
    {
        NotificationServer.instance.removeObserver(this.gameObject, "resetTeamSummaryToggle");
    }

    public void panelWillMoveIn()
    {
        if(!this.hasSetupButtons)
        {
            this.createButtons();
            for(int i = 0; i < this.builtButtons.Count; i ++)
            {
                var keyHolder = this.builtButtons[i].GetComponent<ButtonKeyHolder>();
                // In the demo version every built button must carry a ButtonKeyHolder, since its
                // key is read here.
                if(DemoController.instance.isDemoVersion)
                {
                    if(keyHolder.buttonKey == "Facilities" || keyHolder.buttonKey == "Training")
                    {
                        this.builtButtons[i].gameObject.SetActive(false);
                    }
                }
            }
            this.hasSetupButtons = true;
            this.toggleFullTeamSummary = false;
        }
        NotificationServer.instance.postNotification("turnOnStatOverlays");
		this.doTutorialChecks();
        this.updatePlayingMusic();
		// After a completed tournament the animators are rewound to the start so panelDidMoveIn
		// can play them. Otherwise they jump straight to their end state.
		if (TournamentController.instance.tournamentPlayComplete)
		{
			for (int i = 0; i < this.moveInAnimators.Length; i++)
			{
				this.moveInAnimators[i].moveToFront();
			}
		}
		else
		{
			for (int i = 0; i < this.moveInAnimators.Length; i++)
			{
				this.moveInAnimators[i].moveToEnd();
			}
		}
        NotificationServer.instance.postNotification("CloseAthleteFigureHeadSpace");
    }
    public void panelWillReShow()
    {
        this.updatePlayingMusic();
        TimeController.instance.gamePaused = false;
        // The takeover checks wait one frame here, just as they do after a move-in.
        AnimationHelper.playOnNextFrame(this, this.checkForAutoSwitchToOtherPanel);
    }
    public void panelDidMoveIn()
    {
        TimeController.instance.gamePaused = false;
        NotificationServer.instance.postNotification("StartMovingAthletes");
		if (TournamentController.instance.tournamentPlayComplete)
		{
			for (int i = 0; i < this.moveInAnimators.Length; i++)
			{
				this.moveInAnimators[i].goForward();
			}
			// The flag is cleared so the animation plays only once per completed tournament.
			TournamentController.instance.tournamentPlayComplete = false;
		}
        AnimationHelper.playOnNextFrame(this, this.checkForAutoSwitchToOtherPanel);
        // Added on each move-in and removed in panelDidMoveOut, so hourly tutorial checks run only
        // while this panel is in.
        NotificationServer.instance.addObserver(this.gameObject, "HourHasChanged", this.checkIfTutorialTime);
    }
    void checkForAutoSwitchToOtherPanel()
    {
        // Each check that returns true has taken over, so the later checks are skipped. The salary
        // check opens PayDaySummaryPanel itself.
        if(TournamentController.instance.checkForNextTournamentMatchStart())
        {
            return;
        }
        if (TournamentController.instance.tryKickOffSeasonProgressNarrativeEvent())
        {
            return;
        }
        if(TeamController.instance.isSalaryDueNow())
        {
            MenuController.instance.showPanel("PayDaySummaryPanel", null);
            return;
        }
    }
    public void panelDidMoveOut()
    {
        NotificationServer.instance.postNotification("turnOffStatOverlays");
        // Game time stays paused until this panel moves in or re-shows.
        TimeController.instance.gamePaused = true;
        NotificationServer.instance.postNotification("StopMovingAthletes");
        NotificationServer.instance.removeObserver(this.gameObject, "HourHasChanged");
    }

    public void playNextMatchWasPressed()
    {
        // The played round index is updated before the pre-match report opens.
        TournamentController.instance.updateRoundIndexWeHavePlayed();
        MenuController.showUI("PreMatchReportPanel");
    }
    void checkIfTutorialTime()
    {
        bool alreadySeenScoutTutorial = GameStateController.playerBoolForKey("seenScoutIntroTutorial");
        if(!alreadySeenScoutTutorial)
        {
            // The scout tutorial fires once the days left are at or below the configured day. For
            // example, with 2 it fires at 2, 1 or 0 days left, and only when the current hour has
            // reached the configured hour in the same meridiem.
            if(GameTimeManager.instance.daysLeftUntilNextTournament() <= GameTimeManager.instance.gameDayToShowScoutTutorial)
            {
                if(GameTimeManager.instance.currentHour() >= GameTimeManager.instance.scoutTutorialTime.hour
                   && GameTimeManager.instance.scoutTutorialTime.meridiem == GameTimeManager.instance.getMeridiem())
                {
                    TutorialNarrativeController.instance.kickOffNarrativeInTime(1, "tute_intro_house", "intro_house_superstar", () =>
                    {
                        // The seen flag is set in the narrative's completion callback, not when
                        // the narrative is kicked off.
                        GameStateController.setPlayerBoolForKey("seenScoutIntroTutorial", true);
                        MenuController.showUI("RecruitPanel");
                    }, false);
                }
            }
        }
    }
    void doTutorialChecks()
    {
        bool alreadySeenHouseTutorial = GameStateController.playerBoolForKey("seenHouseIntroTutorial", false);
        if (!alreadySeenHouseTutorial)
        {
            TutorialNarrativeController.instance.kickOffNarrativeInTime(2f, "tute_intro_house", "intro_house", () =>
            {

            }, false);
            // The flag is set right after scheduling, so the house intro is requested at most once
            // per player.
            GameStateController.setPlayerBoolForKey("seenHouseIntroTutorial", true);
            return;
        }
    }
    void updatePlayingMusic()
    {
        // A stressed team gets the crucial track, any other team gets the normal one, and the
        // standard music mix is applied after either.
        if (TeamController.instance.isTeamStressedOut())
        {
            NotificationServer.instance.postNotification("PlaySoundKeyNotification", "MUSIC_thinking_crucial");
        }
        else
        {
            NotificationServer.instance.postNotification("PlaySoundKeyNotification", "MUSIC_thinking_normal");
        }
        SoundController.instance.setMusicMixToStandard();
    }
    public void ResetToCouchWasPressed()
    {
        RoomController.instance.returnAthletesToCouch();
        NotificationServer.instance.postNotification("CloseAthleteFigureHeadSpace");
    }
    public void showFullTeam()
    {
        // Each press flips the state and broadcasts the new value.
        this.toggleFullTeamSummary = !this.toggleFullTeamSummary;
        NotificationServer.instance.postNotification("ShowFullTeam", this.toggleFullTeamSummary);
    }
    void resetToggle()
    {
        this.toggleFullTeamSummary = false;
    }
}
