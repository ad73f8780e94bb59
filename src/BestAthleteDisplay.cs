/*
 * Shows one athlete's standout statistic on the end-of-game panel: a portrait, the value and a
 * localized stat label. The athlete is either given directly or found from the team's best value
 * for a key. isValidSetup reports whether an athlete was found, and activateNextAthlete hands
 * control back to the panel that set this display up.
 */
using UnityEngine;
using UnityEngine.UI;

public class BestAthleteDisplay : MonoBehaviour 
{
	[Header("Athlete")]
	public AthletePortraitCardDisplay athletePortrait;
	public BestAthleteDisplay nextAthlete;

	[Header("Text")]
	public Text statCountLabel;
	public Text statNameLabel;

	public bool isValidSetup { get; private set; }
	
	private EndOfGamePanel parentPanel;

	public void SetupBestAthleteUsingBestValue(EndOfGamePanel parentPanel,
		string bestValueKey, string statLabelKey)
	{
		// Cleared first, so a name that is missing from the roster leaves the display marked
		// invalid.
		isValidSetup = false;

		var best = TeamController.instance.bestValueForKey(bestValueKey);

		Athlete bestAthlete = AthleteRoster.instance.athleteWithName(best.athleteName);
		
		if (bestAthlete != null)
		{
			SetupBestAthlete(parentPanel, bestAthlete, best.value, statLabelKey);
		}
	}
	
	public void SetupBestAthlete(EndOfGamePanel parentPanel, Athlete theAthlete,
		int statValue, string statLabelKey)
	{
		if (theAthlete != null)
		{
			statCountLabel.text = statValue.ToString();
			statNameLabel.text = LocalizationController.stringForKey(statLabelKey);
			athletePortrait.setPortrait(theAthlete);	
			this.parentPanel = parentPanel;

			isValidSetup = true;
		}
		else 
		{
			isValidSetup = false;
		}
	}

	public void activateNextAthlete()
	{
		// Does nothing until a successful setup has stored the parent panel.
		if (parentPanel != null)
		{
			parentPanel.showNextAthlete();
		}
	}
}
