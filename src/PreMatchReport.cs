/*
 * Fills the pre-match readiness report for the player's next tournament fixture. It shows four
 * readiness parts, a total percentage with a coach phrase, and rank, talent, logo and lane class
 * icons for both teams. panelWillMoveIn does all of this and pauses game time, unless the player
 * has lost the final with no losing narrative, in which case it ends the game instead. The bars
 * are drawn two frames later by fillBar, and startMatch hands over to the tournaments panel.
 */
using System;
using System.Linq;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

public class PreMatchReport : PanelBuilder 
{
	public SVGImage[] playerTeamClasses;
	public SVGImage[] cpuTeamClasses;
	public SVGAsset[] classIcons;
	public SVGImage playerTeamLogo;
	public SVGImage cpuTeamLogo;

	public Text playerRank;
	public Text cpuRank;

	public Text playerTalent;
	public Text cpuTalent;

	public RectTransform egoBar;
	public RectTransform formBar;
	public RectTransform teamplayBar;
	public RectTransform restBar;

	public Text egoValue;
	public Text formValue;
	public Text teamplayValue;
	public Text restValue;

	public GameObject egoPopup;
	public GameObject formPopup;
	public GameObject teamplayPopup;
	public GameObject restPopup;

	public int maxFillValue;

	public Text totalReadiness;
	public Text coachAssessmentPhrase;

    /// <summary>
    /// Lower bounds of the coach assessment bands; each band runs to one below the next bound, and
    /// the last band covers 95 and up.
    /// </summary>
    int[] assessmentRanges = new int[] { 0, 20, 40, 60, 80, 95 };

    bool hasSetupButtons;

	public void panelWillMoveIn()
	{
		if(!hasSetupButtons)
		{
			createButtons();
			hasSetupButtons = true;
		}

		if(FixtureController.instance.didPlayerLoseFinal() && 
			!TournamentController.instance.checkForLosingNarrativeEvent())
		{
			MenuController.hideUI(GetComponentInParent<PanelMover>()); //easiest way to keep things from destorying each other while end game text animates in
            EndOfGamePanel.ShowEndOfTheGame("end_of_game_tournament_end"); //lost the game
            MDebug.LogError("Game maybe ended up in a state where no matches are left to play but it wasn't ended for some reason?", null);
			return;
		}
		
		TimeController.instance.gamePaused = true;

		// Each athlete's ego target is lane skill * 2 - 100. The average distance from that
		// target, divided by an environment factor, lowers a 25-point score clamped to 0..25. For
		// example, lane skill 60 gives a target of 20, an ego of 40 is 20 away, and with a factor
		// of 80 the score is 25 * (1 - 0.25) = 18.75.
		float egoReadiness = Mathf.Clamp(25f * (1f - TeamController.instance.currentRoster().Average(athlete => Mathf.Abs(athlete.valueForStat("ego") - (athlete.valueForStat("lane skill") * 2f - 100f)))
			/ EnvironmentController.floatForKey("optimal ego division factor")), 0f, 25f);
        fillBar(egoBar, egoValue, egoReadiness);
        
		// Form, teamplay and rest each average the roster's stat and map -100..100 onto 0..25.
		float formReadiness = statValue("form");
		fillBar(formBar, formValue, formReadiness);

		float teamplayReadiness = statValue("teamplay");
		fillBar(teamplayBar, teamplayValue, teamplayReadiness);

		float restReadiness = statValue("rest");
		fillBar(restBar, restValue, restReadiness);

        // The sum is truncated to an int before it is matched to a band.
        int totalValue = (int)(egoReadiness + formReadiness + teamplayReadiness + restReadiness);
		totalReadiness.text = totalValue.ToString() + "%";

        string assessmentKey = "prematch_readiness_";

        // Appends the matching band: a total of 57 gives prematch_readiness_40_59, and 95 or more
        // gives prematch_readiness_95_100. A total below 0 matches no band and leaves the key with
        // no suffix.
        for(int i = 0; i < assessmentRanges.Length; i++)
        {
            if(i < assessmentRanges.Length - 1)
            {
                if(totalValue >= assessmentRanges[i] && totalValue < assessmentRanges[i + 1])
                    assessmentKey += assessmentRanges[i] + "_" + (assessmentRanges[i + 1] - 1);
            }
            else if(totalValue >= assessmentRanges[i])
            {
                assessmentKey += "95_100";
            }
        }

        coachAssessmentPhrase.text = LocalizationController.stringForKey(assessmentKey);

		var thisRound = TournamentController.instance.getNextPlayerTournament().tournamentRound;
		// First throws if the round has no player fixture.
		Fixture playerFixture = thisRound.fixturesInRound.First(f => f.isPlayerFixture());
        // The opponent is whichever side of the player's fixture is not the player team's fixture
        // index.
        int cpuTeamIndex = playerFixture.teamA == TeamController.PlayerTeamFixtureIndex ? playerFixture.teamB : playerFixture.teamA;

		Team cpuTeam = LeagueManager.instance.teamWithFixtureIndex(cpuTeamIndex);
		Team playerTeam = TeamController.instance.playersTeam;

		playerRank.text = "#" + playerTeam.rank;
		cpuRank.text = "#" + cpuTeam.rank;

        // Talent is the average lane skill of the lineup, shown as a whole number.
        playerTalent.text = playerTeam.athletesInLineup().Average(athlete => athlete.valueForStat("lane skill")).ToString("0");
        cpuTalent.text = cpuTeam.athletesInLineup().Average(athlete => athlete.valueForStat("lane skill")).ToString("0");

        playerTeamLogo.vectorGraphics = playerTeam.teamLogo;
        cpuTeamLogo.vectorGraphics = cpuTeam.teamLogo;

        setTeamIcons(playerTeamClasses, playerTeam);
        setTeamIcons(cpuTeamClasses, cpuTeam);

		hidePopup();
		
		NotificationServer.instance.postNotification("PlaySoundKeyNotification", "MUSIC_thinking_pre_match");
	}

    /// <summary>
    /// Icon slots 0 to 4 follow the top, mid, bottom, support and roam lanes.
    /// </summary>
    void setTeamIcons(SVGImage[] icons, Team team)
    {
        updateAthleteIcon(icons[0], AthleteRoster.instance.getAthleteByID(team.topLane));
        updateAthleteIcon(icons[1], AthleteRoster.instance.getAthleteByID(team.midLane));
        updateAthleteIcon(icons[2], AthleteRoster.instance.getAthleteByID(team.bottomLane));
        updateAthleteIcon(icons[3], AthleteRoster.instance.getAthleteByID(team.supportLane));
        updateAthleteIcon(icons[4], AthleteRoster.instance.getAthleteByID(team.roamLane));
    }

    void updateAthleteIcon(SVGImage icon, Athlete athlete)
    {
        // classIcons is indexed by the champion class enum value, so its order must follow that
        // enum.
        icon.vectorGraphics = classIcons[(int)athlete.championClass];
        TooltipTrigger trigger = icon.GetComponent<TooltipTrigger>();
        if(trigger != null)
        {
            trigger.configureForChampion(athlete.champion);
        }
        else
        {
            MDebug.LogError("[PreMatchReport] Unable to find tooltip component for athlete icon", icon);
        }
    }

	float statValue(string stat)
	{
		return MathfExtensions.Map(TeamController.instance.currentRoster().Average(athlete => athlete.valueForStat(stat)), -100, 100, 0, 25);
	}

	/// <summary>
	/// Show popup by index for the bar
	/// </summary>
	public void showPopup(int popup)
	{

		// Index 0 to 3 picks ego, form, teamplay or rest; any other index hides all four.
		egoPopup.SetActive(popup == 0);
		formPopup.SetActive(popup == 1);
		teamplayPopup.SetActive(popup == 2);
		restPopup.SetActive(popup == 3);
	}

	public void hidePopup()
	{
		egoPopup.SetActive(false);
		formPopup.SetActive(false);
		teamplayPopup.SetActive(false);
		restPopup.SetActive(false);
	}

	/*

		Proceeds to the tournaments that await. You know what this means. It's COMPETITION TIME.
	*/
	public void startMatch()
	{
		// Hides this panel by name and opens the tournaments panel.
		MenuController.hideUI("PreMatchReportPanel");
		MenuController.showUI("tournamentsPanel");
	}

	void fillBar(RectTransform bar, Text text, float value)
	{
		// Deferred by two frames; the bar width is read from the parent rect at that point.
		AnimationHelper.playAfterFrames(this, 2, () =>
		{
			// Negative values draw an empty bar; otherwise the bar fills value / maxFillValue of
			// the parent's width.
			float barValue = Mathf.Max(0, value) / maxFillValue;

			bar.sizeDelta = new Vector2(((RectTransform)bar.parent).rect.width * barValue, bar.sizeDelta.y);

			int valueAsInt = Mathf.RoundToInt(value);
			// Whole-number label with a sign: 18.75 shows as +19, -3.2 as -3, and 0 as +0.
			text.text = valueAsInt >= 0 ? "+" + valueAsInt : valueAsInt.ToString();
		});
	}
}
