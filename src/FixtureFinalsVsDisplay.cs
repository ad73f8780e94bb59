/*
 * Displays one fixture as two team panels with a button. The button is active only when both teams
 * have names, and Click then asks the parent FixturesPanel to show the matchup. While enabled, the
 * row listens for standings-row highlight and reset notifications and plays the matching animator
 * trigger when either of its teams is the one named. rowWasHighlighted and resetFixtureRow clear
 * pending triggers and post the row's own notifications with itself attached.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class FixtureFinalsVsDisplay : MonoBehaviour 
{
	public FixtureTeamDisplay teamA;
	public FixtureTeamDisplay teamB;
	public GameObject buttonContainer;

	/// <summary>
	/// Fetched on the first OnEnable and kept afterwards; if the object has no Animator it stays
	/// null and the trigger calls are skipped.
	/// </summary>
	private Animator highlightAnimator;
	private bool hasAdjustedEvent;

	void OnEnable()
	{
		if(highlightAnimator == null)
		{
			highlightAnimator = GetComponent<Animator>();
		}
		
		// Observers are added on every enable and removed on disable, so a pooled row that has
		// been deactivated stops reacting to standings rows.
		NotificationServer.instance.addObserver(gameObject, "StandingsRowWasHighlighted", setHighlightedTeam);
		NotificationServer.instance.addObserver(gameObject, "StandingsRowWasReset", resetState);
	}

	void OnDisable()
	{
		NotificationServer.instance.removeObserver(gameObject, "StandingsRowWasHighlighted");
		NotificationServer.instance.removeObserver(gameObject, "StandingsRowWasReset");
	}


	public void reset()
	{
		teamA.reset();
		teamB.reset();
	}
	
	public void setFixture(Fixture theFixture)
	{
		reset();

		// A negative fixture index leaves that side as reset left it, which covers slots whose
		// team is not yet known.
		if (theFixture.teamA >= 0)
		{
			teamA.setTeam(LeagueManager.instance.teamWithFixtureIndex(theFixture.teamA), null);
		}

		if (theFixture.teamB >= 0)
		{
			teamB.setTeam(LeagueManager.instance.teamWithFixtureIndex(theFixture.teamB), null);
		}

		// The button shows only when both sides have a team name.
		if(teamA.team.teamName == null || teamB.team.teamName == null)
		{
			buttonContainer.SetActive(false);
		}
		else
		{
			buttonContainer.SetActive(true);
		}
	}

	public void Click()
	{
		if(teamA.team.teamName != null && teamB.team.teamName != null)
		{
			GetComponentInParent<FixturesPanel>().showMatchup(this);
		}
	}

	/// <summary>
	/// Adds the Click listener on the first call only, so a pooled row that is shown again keeps
	/// the one it has.
	/// </summary>
	public void adjustEvent()
	{
		if(hasAdjustedEvent)
		{
			return;
		}
		hasAdjustedEvent = true;
        SVGButton button = buttonContainer.GetComponentInChildren<SVGButton>(true);
		button.onClick.AddListener(() =>
			{
				Click();
			}) ;
	}

	public void rowWasHighlighted()
	{
		resetTriggers();
		NotificationServer.instance.postNotification("UpcomingRowWasHighlighted", this);
	}

	public void resetFixtureRow()
	{
		resetTriggers();
		NotificationServer.instance.postNotification("UpcomingRowWasReset", this);
	}

	void setHighlightedTeam(object note)
	{
		Team highlightGroupTeam = note as Team;
		// The notification's object is cast to Team, and the row reacts only if that team's name
		// matches one of its two sides.
		if (highlightGroupTeam.teamName == teamA.team.teamName || highlightGroupTeam.teamName == teamB.team.teamName)
		{
			if (highlightAnimator != null)
			{
				highlightAnimator.SetTrigger("Highlighted fixture without trigger");
			}
		}
	}

	void resetState(object note)
	{
		Team highlightGroupTeam = note as Team;
		if (highlightGroupTeam.teamName == teamA.team.teamName || highlightGroupTeam.teamName == teamB.team.teamName)
		{
			if (highlightAnimator != null)
			{
				highlightAnimator.SetTrigger("Normal without trigger");
			}
		}
	}

	/// <summary>
	/// Clears both triggers, since an Animator trigger stays set until a transition consumes it and
	/// a stale one could fire later.
	/// </summary>
	void resetTriggers()
	{
		if(highlightAnimator == null)
		{
			return;
		}

		highlightAnimator.ResetTrigger("Normal without trigger");
		highlightAnimator.ResetTrigger("Highlighted fixture without trigger");
	}
}
