/*
 * Shows one team row in the fixture lists: logo, name, a rank number or finals title, the win and
 * loss counts, result markers and a highlight animation. Callers fill the row through reset,
 * setAsBye, setTeam or setScheduleText, and the last two finish by resizing the rank column to
 * suit its text. Rows highlight each other through NotificationServer: a row posts its team when
 * it is highlighted or reset, and every row registered in Start compares team names and fires the
 * matching animator trigger. The rolledOverSelf flag stops the row that started a standings
 * highlight from reacting to its own notification.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FixtureTeamDisplay : MonoBehaviour
{
	public GameObject vs;
	public SVGImporter.SVGImage teamLogo;
	public Text teamName;
	public Text rank;
	public Text wins;
	public Text losses;

	public GameObject win;
	public GameObject loss;
	public Team team;

	/// <summary>
	/// Set by rowWasHighlighted and cleared by resetTriggers. While it is set,
	/// setHighlightedTeamFromTeamDisplay ignores notifications, so the row that posted the
	/// highlight does not play the fixture highlight on itself.
	/// </summary>
	bool rolledOverSelf = false;

	/// <summary>
	/// shiftAndResizeFields uses the rank widths and key positions: one pair when the rank text is
	/// a number, the other pair when it is a finals title.
	/// </summary>
	public LayoutElement rankLayoutElement;
	public float rankTextWidth;
	public float finalsTextWidth;

	public RectTransform teamKeyText;
	public float rankKeyPosition;
	public float finalsKeyPosition;

	private Animator highlightAnimator;

	/// <summary>
	/// Registers two observers for finals versus displays and two for standings rows. The Animator
	/// is optional, and every trigger call checks it for null.
	/// </summary>
	private void Start()
	{
		NotificationServer.instance.addObserver(gameObject, "UpcomingRowWasHighlighted", setHighlightedTeamFromFinalsVsFixture);
		NotificationServer.instance.addObserver(gameObject, "UpcomingRowWasReset", resetStateFromFinalsVsFixture);

		NotificationServer.instance.addObserver(gameObject, "StandingsRowWasHighlighted", setHighlightedTeamFromTeamDisplay);
		NotificationServer.instance.addObserver(gameObject, "StandingsRowWasReset", resetStateFromTeamDisplay);

		highlightAnimator = GetComponent<Animator>();
	}

	/// <summary>
	/// Replacing team with a new Team means later highlight notifications are compared against that
	/// empty team instead of the previous one.
	/// </summary>
	public void reset()
	{
		showWinLoss(doShow: false);
		showVS(doShow: false);
		teamLogo.enabled = false;
		teamName.text = LocalizationController.stringForKey("label_tbc");
		team = new Team();
	}

	/// <summary>
	/// Same as reset except for the localized bye label.
	/// </summary>
	public void setAsBye()
	{
		showWinLoss(doShow: false);
		showVS(doShow: false);
		teamLogo.enabled = false;
		teamName.text = LocalizationController.stringForKey("label_bye");
		team = new Team();
	}

	/// <summary>
	/// A null team means the player's team, whose logo and name come from TeamController. The win
	/// and loss markers are always hidden here, so callers show them afterwards with showWinLoss.
	/// The rank text changes only when showRank has a value, but the layout is recalculated from
	/// whatever rank text is current.
	/// </summary>
	public void setTeam(Team theTeam, int? showRank = null)
	{
		team = theTeam;
		// The logo is turned back on because reset and setAsBye disable it.
		teamLogo.enabled = true;
		if (theTeam == null)
		{
			team = TeamController.instance.playersTeam;
			teamLogo.vectorGraphics = TeamController.instance.teamLogo();
			teamName.text = TeamController.instance.teamName();
		}
		else
		{
			teamLogo.vectorGraphics = theTeam.teamLogo;
			teamName.text = theTeam.teamName.ToUpper();
		}
		showWinLoss(doShow: false);
		// Unity's bool conversion is false for an unassigned or destroyed component, which makes
		// these fields optional.
		if (wins)
		{
			wins.text = team.wins.ToString();
		}
		if (losses)
		{
			losses.text = team.losses.ToString();
		}
		if (rank && showRank.HasValue)
		{
			rank.text = showRank.Value.ToString();
		}
		shiftAndResizeFields();
	}

	public void setScheduleText(int rankVal, string teamNameText = null)
	{
		// Numbers past the regular season are finals rounds, shown by tournament title instead of
		// a number; a round with no tournament shows no title.
		if (rankVal > LeagueManager.instance.matchesInRegularSeason())
		{
			// rankVal is a 1-based round number and roundAtIndex is zero-based. With 18
			// regular-season matches, a rankVal of 19 looks up round index 18.
			FixtureRound finalsRound = FixtureController.instance.roundAtIndex(rankVal - 1);
			Tournament tournamentWithRound = TournamentController.instance.getTournamentWithRound(finalsRound);
			// With no tournament the text is empty. Empty text fails the int parse in
			// shiftAndResizeFields, so the row still gets the finals layout.
			rank.text = tournamentWithRound?.localizedTitle().ToUpper() ?? string.Empty;
			shiftAndResizeFields();
		}
		else
		{
			rank.text = rankVal.ToString();
			shiftAndResizeFields();
		}
		// The name is overwritten only when one is passed, so otherwise the text left by reset or
		// setTeam stays.
		if (teamNameText != null)
		{
			teamName.text = teamNameText;
		}
	}

	/// <summary>
	/// The layout is chosen by whether rank.text parses as an int. "7" gets the rank width and key
	/// x, while a tournament title or an empty string gets the finals pair. Only the key's x
	/// changes and its y is kept. Nothing changes when either layout reference is unassigned.
	/// </summary>
	private void shiftAndResizeFields()
	{
		if (rankLayoutElement != null && teamKeyText != null)
		{
			if (int.TryParse(rank.text, out int _))
			{
				rankLayoutElement.preferredWidth = rankTextWidth;
				teamKeyText.anchoredPosition = new Vector2(rankKeyPosition, teamKeyText.anchoredPosition.y);
			}
			else
			{
				rankLayoutElement.preferredWidth = finalsTextWidth;
				teamKeyText.anchoredPosition = new Vector2(finalsKeyPosition, teamKeyText.anchoredPosition.y);
			}
		}
	}

	/// <summary>
	/// At most one marker is active, and doShow false hides both whatever didWin is. Both objects
	/// must be assigned or nothing changes.
	/// </summary>
	public void showWinLoss(bool doShow, bool didWin = false)
	{
		if (win != null && loss != null)
		{
			win.SetActive(doShow && didWin);
			loss.SetActive(doShow && !didWin);
		}
	}

	public void showVS(bool doShow)
	{
		if (vs != null)
		{
			vs.SetActive(doShow);
		}
	}

	/// <summary>
	/// rolledOverSelf is set before posting, so when this row's own standings observer receives the
	/// same team, its check skips the highlight.
	/// </summary>
	public void rowWasHighlighted()
	{
		resetTriggers();
		rolledOverSelf = true;
		NotificationServer.instance.postNotification("StandingsRowWasHighlighted", team);
	}

	/// <summary>
	/// The flag stays false here, so every row with this team's name, this one included, returns to
	/// Normal.
	/// </summary>
	public void resetFixtureRow()
	{
		resetTriggers();
		NotificationServer.instance.postNotification("StandingsRowWasReset", team);
	}

	/// <summary>
	/// The note is expected to be a FixtureFinalsVsDisplay, and this row matches if either side's
	/// team name equals its own. The opposite trigger is cleared first so that a pending Normal
	/// cannot fire after the highlight.
	/// </summary>
	private void setHighlightedTeamFromFinalsVsFixture(object note)
	{
		FixtureFinalsVsDisplay fixtureFinalsVsDisplay = note as FixtureFinalsVsDisplay;
		if (fixtureFinalsVsDisplay.teamA.team.teamName == team.teamName || fixtureFinalsVsDisplay.teamB.team.teamName == team.teamName)
		{
			if (highlightAnimator != null)
			{
				highlightAnimator.ResetTrigger("Normal without trigger");
				highlightAnimator.SetTrigger("Highlighted fixture without trigger");
			}
		}
	}

	private void setHighlightedTeamFromTeamDisplay(object note)
	{
		// This local team shadows the field, so this.team is the row's own team.
		Team team = note as Team;
		// Empty or null names never match, so unnamed rows do not highlight one another.
		if (team.teamName == this.team.teamName && !rolledOverSelf && !string.IsNullOrEmpty(team.teamName) && highlightAnimator != null)
		{
			highlightAnimator.ResetTrigger("Normal without trigger");
			highlightAnimator.SetTrigger("Highlighted fixture without trigger");
		}
	}

	private void resetStateFromFinalsVsFixture(object note)
	{
		FixtureFinalsVsDisplay fixtureFinalsVsDisplay = note as FixtureFinalsVsDisplay;
		if (fixtureFinalsVsDisplay.teamA.team.teamName == team.teamName || fixtureFinalsVsDisplay.teamB.team.teamName == team.teamName)
		{
			if (highlightAnimator != null)
			{
				highlightAnimator.ResetTrigger("Highlighted fixture without trigger");
				highlightAnimator.SetTrigger("Normal without trigger");
			}
		}
	}

	/// <summary>
	/// Unlike the highlight handler, this one does not check rolledOverSelf, so the originating row
	/// also resets.
	/// </summary>
	private void resetStateFromTeamDisplay(object note)
	{
		Team team = note as Team;
		if (team.teamName == this.team.teamName && highlightAnimator != null)
		{
			highlightAnimator.ResetTrigger("Highlighted fixture without trigger");
			highlightAnimator.SetTrigger("Normal without trigger");
		}
	}

	/// <summary>
	/// Clears the flag and both pending triggers so that a trigger set earlier cannot fire later.
	/// </summary>
	private void resetTriggers()
	{
		rolledOverSelf = false;
		if (highlightAnimator != null)
		{
			highlightAnimator.ResetTrigger("Normal without trigger");
			highlightAnimator.ResetTrigger("Highlighted fixture without trigger");
		}
	}
}
