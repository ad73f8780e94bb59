/*
 * Shows one round of fixtures using a lazily created pool of vs displays. Each fixture in the
 * round gets a display, and the leftover pooled displays are hidden. For rounds numbered past the
 * regular season, when tourneyTitle is assigned, the header shows the round's tournament name.
 * Otherwise it shows the numbered round title, with one key for reconciled rounds and another for
 * rounds not yet reconciled.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class FixtureRoundDisplay : MonoBehaviour
{
    public LocalizedUIDynamicText title; // "Round 1 of 8"
	public Text tourneyTitle; // Used for playoff tournament name instead of round #.

    TypedObjectPool<FixtureFinalsVsDisplay> vsDisplays;
    public FixtureFinalsVsDisplay vsDisplayTemplate;
	
	public void showRound(int roundNumber, FixtureRound round)
	{
		// Lazy-setup objects pool for matches.
		if (vsDisplays == null)
		{
			vsDisplays = new TypedObjectPool<FixtureFinalsVsDisplay>(vsDisplayTemplate, 5);
		}

		vsDisplays.reset();
		
		MDebug.Log("[FIXTURES PANEL] Showing round " + roundNumber + "; round null? " + (round == null));

		Tournament tournamentForRound = TournamentController.instance.getTournamentWithRound(round);

		int i = 0;
		// A null round counts as having no fixtures, so every pooled display is hidden below.
		for (; i < (round?.fixturesInRound.Count ?? 0); i++)
		{
			showFixture(round.fixturesInRound[i]);
		}

		// Deactivate excess match bits.
		for (; i < vsDisplays.Count; i++)
		{
			FixtureFinalsVsDisplay display = vsDisplays.nextItem();
			display.gameObject.SetActive(false);
		}
		
		// Unity's bool check on tourneyTitle is false when the field is unassigned, so such rounds
		// fall through to the numbered title.
		if (tourneyTitle && roundNumber > LeagueManager.instance.matchesInRegularSeason())
		{
			if (tournamentForRound != null)
			{
				tourneyTitle.text = tournamentForRound.localizedTitle().ToUpper();
			}
			else
			{
				tourneyTitle.text = string.Empty;
			}
		}
		else
		{
			if (round?.hasBeenReconciled == true)
			{
				title.key = "menu_fixtures_round_title_completed";
			}
			else
			{
				title.key = "menu_fixtures_round_title";
			}
			// The round number fills the first replacement, and the other two are left empty.
			title.updateReplacements(roundNumber.ToString(), string.Empty, string.Empty);
		}
	}

	void showFixture(Fixture theFixture)
	{
		FixtureFinalsVsDisplay display = vsDisplays.nextItem();
		display.gameObject.SetActive(true);
		display.setFixture(theFixture);
		// Called every time a fixture is shown; a reused display adds its listener only once.
		display.adjustEvent();

		// Moving each display to the end keeps the on-screen order the same as the round's fixture
		// list.
		display.transform.SetAsLastSibling();
	}
}
