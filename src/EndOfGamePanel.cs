/*
 * Builds the end-of-season summary screen and pauses the game while it is shown. setPanelContext
 * fills the ending text, the team name and logo, and the week-stamped season text. It then totals
 * the score lines and sets up the four best-athlete displays. panelWillMoveIn expects that context
 * to be set first; if not, it logs an error and falls back to an empty one. The best-athlete
 * displays start hidden, and each showNextAthlete call reveals one of them. panelWillMoveOut
 * clears the context and highscore flags, so the next showing fills everything in again and
 * records its own highscore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndOfGamePanel : PanelBuilder
{
	[Header("Summary")]
	public Text endOfGameText;
	public Text teamName;
	public Text seasonEndingText;
	public Text totalScore;
	public SVGImporter.SVGImage teamLogo;

	[Header("Score - Wins")]
	public Text wins;
	public Text winsPoints;

	[Header("Score - Towers")]
	public Text towersDestroyed;
	public Text towersPoints;

	[Header("Score - MVPs")]
	public Text mvps;
	public Text mvpsPoints;

	[Header("Score - Championship")]
	public Text championshipBonus;
	public Text championshipPoints;

	[Header("Score - Followers")]
	public Text followers;
	public Text followersPoints;

	[Header("Score - Headspace")]
	public Text bestHeadspace;
	public Text bestHeadspacePoints;
	public Text headspace;
	public Text headspacePoints;

	[Header("Score - Toxicity")]
	public LocalizedUIText toxicityLabel;
	public Text toxicity;
	public Text toxicityPoints;

	[Header("Colors")]
	public Color positiveColor;
	public Color neutralColor;
	public Color negativeColor;

	[Header("Best Athletes")]
	public BestAthleteDisplay mostMvpAwards;
	public BestAthleteDisplay mostWinsWithTeam;
	public BestAthleteDisplay mostKills;
	public BestAthleteDisplay mostHelpful;

	/// <summary>
	/// The order of this list is the reveal order used by showNextAthlete: MVP awards, wins, kills,
	/// then assists. It is filled once, on the first move-in.
	/// </summary>
	private List<BestAthleteDisplay> bestAthleteDisplays = new List<BestAthleteDisplay>();
    private bool hasSetupButtons = false;
    private bool hasSetEndingContext = false;
    /// <summary>
    /// Stops a second setPanelContext call in the same showing, for example the fallback followed
    /// by a real context, from recording the highscore twice.
    /// </summary>
    private bool hasLoggedHighscore = false;

    public static void ShowEndOfTheGame(string gameEndConditionKey)
    {
    	MenuController.showUI("EndOfGamePanel", gameEndConditionKey);
    }

    public void panelWillMoveIn()
    {
    	if(hasSetupButtons == false)
    	{
     	   createButtons();
     	   hasSetupButtons = true;

     	   bestAthleteDisplays.Clear();
     	   bestAthleteDisplays.Add(mostMvpAwards);
     	   bestAthleteDisplays.Add(mostWinsWithTeam);
     	   bestAthleteDisplays.Add(mostKills);
     	   bestAthleteDisplays.Add(mostHelpful);
		}

    	// The fallback still fills the team, scores and athletes; only the ending text is left
    	// blank.
    	if(hasSetEndingContext == false)
    	{
    		MDebug.LogError("[EndOfGamePanel] panel moved in without setting a context! Use ShowEndOfTheGame to bring this panel in correctly! Falling back for now");
    		setPanelContext(string.Empty);
    	}

		TimeController.instance.gamePaused = true;

		// showNextAthlete only reactivates displays, so each one starts hidden and with zero
		// horizontal scale.
		for (int i = 0; i < bestAthleteDisplays.Count; i++)
		{
			bestAthleteDisplays[i].gameObject.SetActive(false);
			bestAthleteDisplays[i].transform.localScale = new Vector3(0, 1f, 1f);
		}
    }

    public void panelDidMoveIn()
    {
    	// Each showNextAthlete call reveals at most one display, so the others appear only on
    	// later calls.
    	AnimationHelper.playAfterDelay(this, 0.5f, showNextAthlete);
    }

    public void setPanelContext(object context)
	{
		// A context that is not a string becomes null here and is handled like an empty key.
		string gameEndConditionKey = context as string;

		if (string.IsNullOrEmpty(gameEndConditionKey) == true)
		{
			endOfGameText.text = string.Empty;
		}
		else
		{
			endOfGameText.text = LocalizationController.stringForKey(gameEndConditionKey);
		}

		teamName.text = TeamController.instance.teamName();
		teamLogo.vectorGraphics = TeamController.instance.teamLogo();

		string endOfSeasonText = LocalizationController.stringForKey("label_season_end_text");
		// The localized text carries the placeholder "AAA", which is replaced with the current
		// week number; in week 12 the text reads "...12...".
		seasonEndingText.text = endOfSeasonText.Replace("AAA", TeamController.instance.currentWeek.ToString());

		SetupScores();
		SetupBestAthletes();

		hasSetEndingContext = true;
	}

    public void panelWillMoveOut()
    {
    	hasSetEndingContext = false;
    	hasLoggedHighscore = false;
    }

    public void continueButtonWasPressed()
	{
		GameSaveController.instance.saveState();
		GameSaveController.instance.unloadGame();

		TutorialNarrativeController.instance.killTutorialEvents();

		MenuController.clearToMain();
	}

	/// <summary>
	/// Finds the first display that is still inactive and whose setup is valid, shows it, plays the
	/// slide sound 0.1 seconds later and returns. Invalid displays stay hidden, and once every
	/// valid one is visible a call does nothing.
	/// </summary>
	public void showNextAthlete()
	{
		for(int i = 0; i < bestAthleteDisplays.Count; i++)
		{
			if(bestAthleteDisplays[i].gameObject.activeInHierarchy == false && bestAthleteDisplays[i].isValidSetup == true)
			{
				bestAthleteDisplays[i].gameObject.SetActive(true);
				AnimationHelper.playAfterDelay(this, 0.1f, () =>
	            {
	                NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_slide_long");
	            });
				return;
			}
		}
	}

	private void SetupScores()
	{
		int totalPoints = 0;
		// The first element of the array returned by FixtureController.wins is used as the win
		// count.
		totalPoints += FillValue(wins, winsPoints, FixtureController.wins(FixtureController.instance.rounds, 10)[0], "points per win");
		totalPoints += FillValue(towersDestroyed, towersPoints, GameStateController.playerIntForKey("towers destroyed"), "points per towers destroyed");
		totalPoints += FillValue(mvps, mvpsPoints, GameStateController.playerIntForKey("mvps awarded"), "points per mvp awards");

		totalPoints += FillValue(followers, followersPoints, TeamController.instance.totalFollowers, "points per team followers");

		int teamAverageHeadspace = TeamController.instance.playersTeam.getAverageTeamHeadspace();
		totalPoints += FillValue(headspace, headspacePoints, teamAverageHeadspace, "points per team headspace");

		int teamToxicity = TeamController.instance.playersTeam.getAverageTeamToxicity();
		// A negative team average selects the toxicity label, while zero or positive selects the
		// supportive one. The points still use the signed value, so their sign also depends on the
		// multiplier's sign.
		string toxicityKey = "label_season_end_supportive";
		if(teamToxicity < 0)
		{
			toxicityKey = "label_season_end_toxicity";
		}
		toxicityLabel.key = toxicityKey;
		toxicityLabel.updateText();
		totalPoints += FillValue(toxicity, toxicityPoints, teamToxicity, "points per team toxicity");

		totalScore.text = totalPoints.ToString();

		if(hasLoggedHighscore == false)
		{
			HighscoreManager.instance.recordNewHighscore(totalPoints);
			hasLoggedHighscore = true;
		}
	}

	/// <summary>
	/// Shows the raw value, scales it by the float configured under the key and rounds to the
	/// nearest integer. The result is shown as a sign plus a magnitude and coloured by its sign.
	/// For example, value 7 with multiplier 2.5 gives 17.5, which rounds to 18 and shows "+ 18" in
	/// the positive colour. Zero points shows "+ 0" in the neutral colour.
	/// </summary>
	int FillValue(Text valueText, Text pointsText, int value, string pointsMultiplierKey)
	{
		valueText.text = value.ToString();
		int points = Mathf.RoundToInt(value * EnvironmentController.floatForKey(pointsMultiplierKey));
		pointsText.text = (points >= 0 ? "+ " : "- ") + Mathf.Abs(points).ToString();
		pointsText.color = getColorForPointsValue(points);

		return points;
	}

	Color getColorForPointsValue(int pointsScore)
	{
		if(pointsScore > 0)
		{
			return positiveColor;
		}

		if (pointsScore < 0)
		{
			return negativeColor;
		}

		return neutralColor;
	}

	void SetupBestAthletes()
	{
		mostMvpAwards.SetupBestAthleteUsingBestValue(this, "mvps per athlete", "label_bestAthlete_mvp");

		// Most wins comes from the team controller's chosen athlete and its own wins count. The
		// other three displays find their best athlete from a stat key.
		Athlete athleteWithMostWins = TeamController.instance.getAthleteWithMostWins();
		mostWinsWithTeam.SetupBestAthlete(this, athleteWithMostWins, athleteWithMostWins.wins, "label_bestAthlete_most_wins");

		mostKills.SetupBestAthleteUsingBestValue(this, "kills in a match", "label_bestAthlete_most_kills");
		mostHelpful.SetupBestAthleteUsingBestValue(this, "assists", "label_bestAthlete_most_assists");
	}
}
