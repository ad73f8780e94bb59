/*
 * Runs the fixtures screen: a standings table, an upcoming tab that pages two rounds at a time, a
 * schedule tab that pages the player's fixtures by split (two regular-season halves, then finals)
 * and a matchup stats window. panelWillMoveIn is the entry point. On its first call it finds the
 * paging buttons by key, picks the starting round and works out the split. On every call it
 * rebuilds the standings and schedule from FixtureController, reopens the last tab and redraws the
 * round pair. Rows come from pooled FixtureTeamDisplay objects that are reset before each refill.
 * After each page change, the edge checks recompute which paging buttons are interactable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FixturesPanel : PanelBuilder
{

	/// <summary>
	/// -1 means not yet computed. Otherwise 1 and 2 are the regular-season halves and 3 is finals.
	/// </summary>
	private int splitIndex = -1;
	/// <summary>
	/// Passed to the stats boxes as the champion level.
	/// </summary>
	private int matchupLevel = 1;

	[Header("Top level containers")]
	public GameObject schedule;
	public GameObject upcoming;
	public GameObject matchupStatsBox;

	[Header("Standings tab")]
	public FixtureTeamDisplay top6RankEntry;
	public FixtureTeamDisplay bottom4RankEntry;

	[Header("Upcoming tab")]
	public FixtureRoundDisplay topRoundDisplay;
	public FixtureRoundDisplay bottomRoundDisplay;

	[Header("Schedule tab")]
	public FixtureTeamDisplay scheduleEntry;

	[Header("Analysis window")]
	public FixtureTeamStatsBox teamAStats;
	public FixtureTeamStatsBox teamBStats;
	public Color[] playerColorScheme;
	public Color[] oppositionColorScheme;
	public Color[] cpu01ColorScheme;
	public Color[] cpu02ColorScheme;

	private bool hasSetupButtons = false;
	/// <summary>
	/// Decides which tab panelWillMoveIn reopens. It is null at first, which opens the upcoming
	/// tab.
	/// </summary>
	GameObject previouslyOpenedTab;

	Button upcomingBtnPrev;
	Button upcomingBtnNext;

	Button scheduleBtnPrev;
	Button scheduleBtnNext;

	TypedObjectPool<FixtureTeamDisplay> top6entries;
	TypedObjectPool<FixtureTeamDisplay> bottom4entries;
	TypedObjectPool<FixtureTeamDisplay> scheduleEntries;

	/// <summary>
	/// Both hold the zero-based index of the top round in the displayed pair.
	/// </summary>
	int lastShownRound = 0;
	int roundIndex = 0;

	FixtureFinalsVsDisplay matchupDisplay;

	/// <summary>
	/// These are parallel lists. A round without a usable player fixture is added to neither, so
	/// the two lists stay aligned with each other.
	/// </summary>
	List<Team> scheduleTeams;
	List<Fixture> scheduleFixtures;

	public void panelWillMoveIn()
	{
		if (!hasSetupButtons)
		{
			this.createButtons();

			// Buttons are matched by their ButtonKeyHolder key, and unknown keys are ignored.
			for (int i = 0; i < builtButtons.Count; i++)
			{
				ButtonKeyHolder b = builtButtons[i].GetComponent<ButtonKeyHolder>();

				if (b.buttonKey == "prevRound")
				{
					upcomingBtnPrev = builtButtons[i];
				}
				if (b.buttonKey == "nextRound")
				{
					upcomingBtnNext = builtButtons[i];
				}
				if (b.buttonKey == "prevSplit")
				{
					scheduleBtnPrev = builtButtons[i];
				}
				if (b.buttonKey == "nextSplit")
				{
					scheduleBtnNext = builtButtons[i];
				}
			}

			hasSetupButtons = true;

			// The first unreconciled round becomes the starting round. If every round is
			// reconciled, it stays at 0.
			int roundCount = FixtureController.instance.numExtraRounds;
			for (int i = 0; i < roundCount; i++)
			{
				FixtureRound round = FixtureController.instance.roundAtIndex(i);

				if (!round.hasBeenReconciled)
				{
					lastShownRound = i;
					break;
				}
			}
		}

		if (splitIndex == -1)
		{
			// With 18 regular-season matches there are 9 per split. Next index 4 gives round 5,
			// and 5/9 rounds up to split 1. Index 12 gives 13/9, which rounds up to 2. Index 18
			// gives 19/9, which rounds up to 3, the finals split.
			int matchesPerSplit = LeagueManager.instance.matchesInRegularSeason() / 2;
			int currentRoundForPlayer = TournamentController.instance.nextPlayerRoundIndex() + 1;

			float splitProgress = (float)currentRoundForPlayer / matchesPerSplit;

			splitIndex = Mathf.CeilToInt(splitProgress);
		}

		// Rankings run first because they write wins and losses onto the Team objects, and the
		// schedule rows display those counts through setTeam.
		showRankings();
		loadSchedule();

		if (previouslyOpenedTab == schedule)
		{
			this.showSchedule();
		}
		else
		{
			this.showUpcoming();
		}

		// If a matchup was open before, this recomputes it at level 1 before the box is hidden.
		setMatchupLevel(1);
		matchupStatsBox.SetActive(false);

		// Pairs always start on an even index. Index 5 drops to 4, showing rounds 5 and 6.
		if (lastShownRound % 2 == 1)
		{
			lastShownRound--;
		}

		showRound(lastShownRound);
		checkForRoundEdges();
	}

	private void panelDidMoveOut()
	{
		matchupStatsBox.SetActive(false);
	}

	public void showSchedule()
	{
		schedule.SetActive(true);
		upcoming.SetActive(false);
		previouslyOpenedTab = schedule;
	}

	public void showUpcoming()
	{
		schedule.SetActive(false);
		upcoming.SetActive(true);
		previouslyOpenedTab = upcoming;

		// A direction of 0 keeps the index but clamps it, redraws the pair and refreshes the
		// buttons.
		if (roundIndex > 0)
		{
			changeRoundButtonWasPressed(0);
		}
	}

	private void showRankings()
	{
		if (top6entries == null)
		{
			top6entries = new TypedObjectPool<FixtureTeamDisplay>(top6RankEntry, 5);
		}

		top6entries.reset();

		if (bottom4entries == null)
		{
			bottom4entries = new TypedObjectPool<FixtureTeamDisplay>(bottom4RankEntry, 5);
		}

		bottom4entries.reset();

		// Both lists are indexed by fixture index, with index 0 belonging to the player's team.
		List<int> wins = FixtureController.wins(FixtureController.instance.rounds, 10);
		List<int> losses = FixtureController.losses(FixtureController.instance.rounds, 10);
		TeamController.instance.playersTeam.wins = wins[0];
		TeamController.instance.playersTeam.losses = losses[0];

		for (int i = 1; i < wins.Count; i++)
		{
			LeagueManager.instance.teamWithFixtureIndex(i).wins = wins[i];
		}

		for (int j = 1; j < losses.Count; j++)
		{
			LeagueManager.instance.teamWithFixtureIndex(j).losses = losses[j];
		}

		// Teams are ranked by wins minus losses, with 0.5 added for the player's team so that it
		// wins ties. A player at 5-3 scores 2.5 and ranks above a CPU team at 6-4 with 2. There
		// must be at least ten ranked teams.
		List<Team> rankedTeams = LeagueManager.instance.allTeamsInLeague().OrderByDescending((Team t) => t.wins - t.losses + (t.teamName == TeamController.instance.playersTeam.teamName ? 0.5f : 0)).ToList();
		for (int k = 0; k < 6; k++)
		{
			FixtureTeamDisplay topEntry = top6entries.nextItem();
			topEntry.setTeam(rankedTeams[k], k + 1);
			topEntry.transform.SetAsLastSibling();
		}
		for (int l = 6; l < 10; l++)
		{
			FixtureTeamDisplay bottomEntry = bottom4entries.nextItem();
			bottomEntry.setTeam(rankedTeams[l], l + 1);
			bottomEntry.transform.SetAsLastSibling();
		}
	}

	public void showMatchup(FixtureFinalsVsDisplay display)
	{
		matchupDisplay = display;
		matchupStatsBox.SetActive(true);

		// The player's team is on side A by default. If neither side is the player, both get CPU
		// schemes. If the player is on side B, the schemes swap.
		Color[] teamAColorScheme = playerColorScheme;
		Color[] teamBColorScheme = oppositionColorScheme;
		if (!display.teamA.team.isPlayerTeam() && !display.teamB.team.isPlayerTeam())
		{
			teamAColorScheme = cpu01ColorScheme;
			teamBColorScheme = cpu02ColorScheme;
		}
		else if (display.teamB.team.isPlayerTeam())
		{
			teamAColorScheme = oppositionColorScheme;
			teamBColorScheme = playerColorScheme;
		}
		teamAStats.Setup(display.teamA.team, matchupLevel, teamAColorScheme);
		teamBStats.Setup(display.teamB.team, matchupLevel, teamBColorScheme);
	}

	private Color[] setColorScheme(FixtureTeamDisplay team)
	{
		return oppositionColorScheme;
	}

	public void setMatchupLevel(int level)
	{
		this.matchupLevel = level;
		// Unity's bool conversion skips this when no matchup has been shown or its display was
		// destroyed.
		if (matchupDisplay)
		{
			showMatchup(matchupDisplay);
		}
	}

	private void loadSchedule()
	{
		if (scheduleEntries == null)
		{
			scheduleEntries = new TypedObjectPool<FixtureTeamDisplay>(scheduleEntry, 9);
		}
		scheduleEntries.reset();
		scheduleTeams = new List<Team>();
		scheduleFixtures = new List<Fixture>();
		for (int i = 0; i < FixtureController.instance.roundCount(); i++)
		{
			FixtureRound fixtureRound = FixtureController.instance.roundAtIndex(i);
			if (fixtureRound == null)
			{
				MDebug.LogError("Could not find fixture round #" + i);
				continue;
			}
			if (fixtureRound.fixturesInRound.Count == 0)
			{
				MDebug.LogError("There are no fixtures in round #" + i);
				continue;
			}
			Fixture fixture = fixtureRound.fixturesInRound.FirstOrDefault((Fixture f) => f.isPlayerFixture());
			if (fixture == null)
			{
				MDebug.LogError("Could not find player fixture in round #" + i);
				continue;
			}
			// The larger of the two fixture indices is taken as the opponent, which picks the
			// opponent when the player's index is the smaller one.
			int opponentIndex = Mathf.Max(fixture.teamA, fixture.teamB);
			Team team = LeagueManager.instance.teamWithFixtureIndex(opponentIndex);
			if (team == null)
			{
				MDebug.LogError("Could not find team with team fixture index " + opponentIndex);
				continue;
			}
			scheduleTeams.Add(team);
			scheduleFixtures.Add(fixture);
		}
		showSplit(splitIndex);
		checkForSplitEdges();
	}

	private void showSplit(int splitNumber)
	{
		scheduleEntries.reset();
		int firstRound;
		int endRound;
		// With 10 teams and 18 regular-season matches, split 1 covers indices 0 to 9 and split 2
		// covers 10 to 17. Split 3 covers 19 to 25, and there i is treated as a 1-based finals
		// round number.
		if (splitNumber == 1)
		{
			firstRound = 0;
			endRound = LeagueManager.instance.teamsInLeague.Count;
		}
		else if (splitNumber == 2)
		{
			firstRound = LeagueManager.instance.teamsInLeague.Count;
			endRound = LeagueManager.instance.matchesInRegularSeason();
		}
		else if (splitNumber == 3)
		{
			firstRound = LeagueManager.instance.matchesInRegularSeason() + 1;
			endRound = 26;
		}
		else
		{
			MDebug.LogError("[FixturesPanel] Tried to get a schedule for an invalid split: " + splitNumber);
			return;
		}
		for (int i = firstRound; i < endRound; i++)
		{
			FixtureTeamDisplay fixtureTeamDisplay = scheduleEntries.nextItem();
			if (splitIndex < 3)
			{
				fixtureTeamDisplay.setTeam(scheduleTeams[i], i + 1);
				// A winner of -1 means the fixture is unplayed and no marker is shown. A winner of
				// 0 is shown as a win.
				fixtureTeamDisplay.showWinLoss(scheduleFixtures[i].winner != -1, scheduleFixtures[i].winner == 0);
			}
			else
			{
				// Finals rows start at TBC, then show the title from setScheduleText.
				fixtureTeamDisplay.reset();
				fixtureTeamDisplay.setScheduleText(i);
				FixtureRound fixtureRound = FixtureController.instance.roundAtIndex(i - 1);
				if (fixtureRound != null)
				{
					// If fixture index 0 plays in this round, the opponent is shown. If not, and
					// every slot is filled, the row becomes a bye. Otherwise it stays TBC.
					if (fixtureRound.teamIsInRound(0))
					{
						populateFinalsRowInSchedule(fixtureRound, fixtureTeamDisplay);
					}
					else if (isFullyPopulatedFinalsRow(fixtureRound))
					{
						fixtureTeamDisplay.setAsBye();
					}
				}
				else
				{
					MDebug.LogError("[FixturesPanel] Finals fixture under Team Schedule for round " + i + " was null");
				}
			}
			fixtureTeamDisplay.transform.SetAsLastSibling();
		}
		checkForSplitEdges();
	}

	/// <summary>
	/// -1 marks an undecided side. A round with no fixtures counts as fully populated.
	/// </summary>
	private bool isFullyPopulatedFinalsRow(FixtureRound finalsRound)
	{
		bool result = true;
		for (int i = 0; i < finalsRound.fixturesInRound.Count; i++)
		{
			if (finalsRound.fixturesInRound[i].teamA == -1 || finalsRound.fixturesInRound[i].teamB == -1)
			{
				result = false;
			}
		}
		return result;
	}

	private void populateFinalsRowInSchedule(FixtureRound finalsRound, FixtureTeamDisplay entry)
	{
		// Takes the first fixture holding the player's team.
		Fixture thePlayerFixture = finalsRound.fixturesInRound.Find((Fixture r) => r.teamA == TeamController.PlayerTeamFixtureIndex || r.teamB == TeamController.PlayerTeamFixtureIndex);
		// The opponent is whichever side is not the player. setTeam gets no rank, so the finals
		// title from setScheduleText stays.
		Team team = null;
		if (thePlayerFixture.teamA == TeamController.PlayerTeamFixtureIndex)
		{
			team = LeagueManager.instance.teamWithFixtureIndex(thePlayerFixture.teamB);
		}
		else if (thePlayerFixture.teamB == TeamController.PlayerTeamFixtureIndex)
		{
			team = LeagueManager.instance.teamWithFixtureIndex(thePlayerFixture.teamA);
		}
		else
		{
			MDebug.LogError("[FixturesPanel] Something went wrong with the finals panel and we tried to get a finals round that didn't have the player team in it");
		}
		if (team != null)
		{
			entry.setTeam(team);
			entry.showWinLoss(thePlayerFixture.winner != -1, thePlayerFixture.winner == 0);
		}
	}

	public void changeSplitButtonWasPressed(int direction)
	{
		// No clamp is applied here; the range depends on checkForSplitEdges disabling the buttons
		// at the ends.
		splitIndex += direction;
		showSplit(splitIndex);
	}

	private void checkForSplitEdges()
	{
		scheduleBtnPrev.interactable = true;
		scheduleBtnNext.interactable = true;

		if (splitIndex <= 1)
		{
			scheduleBtnPrev.interactable = false;
		}

		// With 18 rounds and 7 finals, split 3 gives 27 > 25, so next is disabled.
		if (splitIndex * 9 > FixtureController.instance.rounds.Count + FixtureController.instance.finals.Count)
		{
			scheduleBtnNext.interactable = false;
		}

		int currentRoundForPlayer = TournamentController.instance.nextPlayerRoundIndex() + 1;

		// While the player is still in the regular season, next is disabled from split 2 on,
		// keeping the finals split out of reach.
		if (currentRoundForPlayer <= FixtureController.instance.rounds.Count && splitIndex > 1)
		{
			scheduleBtnNext.interactable = false;
		}
	}

	private void showRound(int roundNumber)
	{
		// The pair is labelled 1-based: index 4 shows rounds 5 and 6.
		roundIndex = roundNumber;
		lastShownRound = roundNumber;
		FixtureRound fixtureRound = FixtureController.instance.roundAtIndex(roundIndex);
		topRoundDisplay.showRound(roundIndex + 1, fixtureRound);
		FixtureRound round = FixtureController.instance.roundAtIndex(roundIndex + 1);
		bottomRoundDisplay.showRound(roundIndex + 2, round);
	}

	public void changeRoundButtonWasPressed(int direction)
	{
		// The index is clamped to the range 0 to numExtraRounds - 1.
		roundIndex += direction;
		if (roundIndex < 0)
		{
			roundIndex = 0;
		}

		if (roundIndex >= FixtureController.instance.numExtraRounds)
		{
			roundIndex = FixtureController.instance.numExtraRounds - 1;
		}

		showRound(roundIndex);

		checkForRoundEdges();
	}

	private void checkForRoundEdges()
	{
		upcomingBtnPrev.interactable = true;
		upcomingBtnNext.interactable = true;

		if (roundIndex <= 0)
		{
			upcomingBtnPrev.interactable = false;
		}

		if (roundIndex >= FixtureController.instance.rounds.Count + FixtureController.instance.finals.Count - 1)
		{
			upcomingBtnNext.interactable = false;
		}

		int currentRoundForPlayer = TournamentController.instance.nextPlayerRoundIndex() + 1;

		// During the regular season, with 18 rounds, index 16 shows rounds 17 and 18, and 16 + 2
		// >= 18 disables next.
		if (currentRoundForPlayer <= FixtureController.instance.rounds.Count && roundIndex + 2 >= FixtureController.instance.rounds.Count)
		{
			upcomingBtnNext.interactable = false;
		}
	}
}
