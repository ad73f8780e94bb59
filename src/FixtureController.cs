using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The season's fixtures: the league rounds, in which every team meets every other twice, and then
/// the finals of the six best-ranked teams. Round i is played by the i-th defined tournament. Team 0
/// is the player. Each round saves itself; Restart reloads them all when a game loads.
/// </summary>
public class FixtureController : SingletonMono<FixtureController>, IBootable {

	/// <summary>
	/// Fixtures in each finals round, in play order: the quarter-finals (third v sixth, fourth v
	/// fifth), the fifth-place match of their losers, the semi-finals (first and second against the
	/// quarter-final winners), the lower match of the semi-final losers, the upper final, the lower
	/// final (upper-final loser v lower-match winner) and the grand final.
	/// </summary>
	static readonly int[] fixturesPerFinalsRound = { 2, 1, 2, 1, 1, 1, 1 };

	public List<FixtureRound> rounds = new List<FixtureRound>();
	public List<FixtureRound> finals = new List<FixtureRound>();

	public FixtureRound fifthPlaceRound => finals[1];

	/// <summary>
	/// Every round that can be browsed: the league rounds and the finals.
	/// </summary>
	public int numExtraRounds => rounds.Count + finals.Count;

	public void bootstrap(Action completion) {
		NotificationServer.instance.addObserver(gameObject, "SaveState", saveState);
		NotificationServer.instance.addObserver(gameObject, "UnloadState", unloadState);
		completion();
	}

	public bool shouldCallBootstrapDidComplete() {
		return false;
	}

	public void bootstrapDidComplete(Action completion) {
		completion();
	}

	/// <summary>
	/// Loads every round of the current game. A league round that was never saved gets its fixtures
	/// from the schedule, and a finals round its placeholders; neither is saved here.
	/// </summary>
	public static void Restart() {
		instance.unloadState();

		int teamCount = LeagueManager.instance.teamsInLeague.Count + 1;
		int leagueRounds = LeagueManager.instance.matchesInRegularSeason();
		for (int i = 0; i < leagueRounds + fixturesPerFinalsRound.Length; i++) {
			FixtureRound round = new FixtureRound(i);
			if (i < leagueRounds) {
				if (!round.hasBeenLoaded()) {
					foreach (Fixture fixture in leagueFixtures(i, teamCount)) {
						round.addFixture(fixture, false);
					}
				}
				instance.rounds.Add(round);
			} else {
				for (int f = round.fixturesInRound.Count; f < fixturesPerFinalsRound[i - leagueRounds]; f++) {
					round.addFixture(new Fixture(-1, -1), false);
				}
				instance.finals.Add(round);
			}
		}
		instance.calculateFinals(false);
		MDebug.Log($"[FixtureController] Loaded {instance.rounds.Count} league rounds and {instance.finals.Count} finals rounds for {teamCount} teams");
	}

	/// <summary>
	/// A round robin: team 0 stays in place while the others turn one place a round, so in round r
	/// of a half the player meets team r + 1. The second half repeats the first with the sides
	/// swapped. In an odd league the team drawn against the empty place has a bye.
	/// </summary>
	static List<Fixture> leagueFixtures(int roundIndex, int teamCount) {
		int places = teamCount + teamCount % 2;
		int turns = places - 1;
		int turn = roundIndex % turns;
		List<Fixture> fixtures = new List<Fixture>();
		for (int k = 0; k < places / 2; k++) {
			int teamA = k == 0 ? 0 : 1 + (k + turn) % turns;
			int teamB = 1 + ((k == 0 ? 0 : turns - k) + turn) % turns;
			if (teamA >= teamCount || teamB >= teamCount) {
				continue;
			}
			fixtures.Add(roundIndex < turns ? new Fixture(teamA, teamB) : new Fixture(teamB, teamA));
		}
		return fixtures;
	}

	/// <summary>
	/// A result just in may decide a finals round (the lower final, once the player has won the
	/// upper final): it is drawn before the rounds are saved, so the background matches that follow
	/// can play it.
	/// </summary>
	void saveState() {
		calculateFinals(false);
		foreach (FixtureRound round in rounds.Concat(finals)) {
			round.saveState();
		}
	}

	void unloadState() {
		rounds.Clear();
		finals.Clear();
	}

	public int roundCount() {
		return rounds.Count;
	}

	/// <summary>
	/// The league rounds first, then the finals; null past either end.
	/// </summary>
	public FixtureRound roundAtIndex(int index) {
		if (index < 0) {
			return null;
		}
		if (index < rounds.Count) {
			return rounds[index];
		}
		return index - rounds.Count < finals.Count ? finals[index - rounds.Count] : null;
	}

	/// <summary>
	/// The round played by the tournament with this key: the tournaments are played in the order
	/// they are defined.
	/// </summary>
	public FixtureRound roundWithKey(string tournamentKey) {
		return roundAtIndex(TournamentController.instance.tournaments.keys().IndexOf(tournamentKey));
	}

	/// <summary>
	/// Wins per team index (0 is the player), counted over the given rounds.
	/// </summary>
	public static List<int> wins(List<FixtureRound> rounds, int teamCount) {
		List<int> teamWins = Enumerable.Repeat(0, teamCount).ToList();
		foreach (FixtureRound round in rounds) {
			round.addWinsToList(teamWins);
		}
		return teamWins;
	}

	public static List<int> losses(List<FixtureRound> rounds, int teamCount) {
		List<int> teamLosses = Enumerable.Repeat(0, teamCount).ToList();
		foreach (FixtureRound round in rounds) {
			round.addLossesToList(teamLosses);
		}
		return teamLosses;
	}

	bool leagueIsComplete() {
		return rounds.Count > 0 && rounds.All(round => round.hasBeenReconciled);
	}

	/// <summary>
	/// The league rank of a team from the results so far; 1 is first.
	/// </summary>
	int leagueRank(int teamIndex) {
		LeagueManager.instance.markRankingsDirty();
		return LeagueManager.instance.rankForTeam(teamIndex);
	}

	/// <summary>
	/// Draws each finals round whose teams are all known from the league table and the finals
	/// results so far. A drawn round is kept as it is. With saveRounds false the newly drawn rounds
	/// are left for the next save.
	/// </summary>
	public void calculateFinals(bool saveRounds) {
		if (!leagueIsComplete() || finals.Count < fixturesPerFinalsRound.Length) {
			return;
		}

		int teamCount = LeagueManager.instance.teamsInLeague.Count + 1;
		// seed[rank] is the team ranked there, for ranks 1 to 6.
		int[] seed = Enumerable.Repeat(-1, 7).ToArray();
		for (int team = 0; team < teamCount; team++) {
			int rank = leagueRank(team);
			if (rank >= 1 && rank <= 6) {
				seed[rank] = team;
			}
		}

		drawFinalsRound(finals[0], saveRounds, seed[3], seed[6], seed[4], seed[5]);
		Fixture quarterFinalA = fixtureWithTeam(finals[0], seed[3]);
		Fixture quarterFinalB = fixtureWithTeam(finals[0], seed[4]);
		drawFinalsRound(finals[1], saveRounds, quarterFinalA.loser, quarterFinalB.loser);
		drawFinalsRound(finals[2], saveRounds, seed[1], quarterFinalB.winner, seed[2], quarterFinalA.winner);
		Fixture semiFinalA = fixtureWithTeam(finals[2], seed[1]);
		Fixture semiFinalB = fixtureWithTeam(finals[2], seed[2]);
		drawFinalsRound(finals[3], saveRounds, semiFinalA.loser, semiFinalB.loser);
		drawFinalsRound(finals[4], saveRounds, semiFinalA.winner, semiFinalB.winner);
		Fixture upperFinal = finals[4].fixturesInRound[0];
		drawFinalsRound(finals[5], saveRounds, upperFinal.loser, finals[3].fixturesInRound[0].winner);
		drawFinalsRound(finals[6], saveRounds, upperFinal.winner, finals[5].fixturesInRound[0].winner);
	}

	/// <summary>
	/// The teams come in pairs, one fixture each. Nothing is drawn while a team is unknown (-1).
	/// </summary>
	void drawFinalsRound(FixtureRound round, bool saveRounds, params int[] teams) {
		if (round.isFullyAssigned() || teams.Contains(-1)) {
			return;
		}
		round.fixturesInRound.Clear();
		for (int i = 0; i < teams.Length; i += 2) {
			round.addFixture(new Fixture(teams[i], teams[i + 1]), saveRounds);
		}
		MDebug.Log("[FixtureController] Drew finals " + round.description());
	}

	/// <summary>
	/// The fixture of the round that holds the team, or an unplayed placeholder when none does yet.
	/// </summary>
	static Fixture fixtureWithTeam(FixtureRound round, int teamIndex) {
		return round.fixturesInRound.FirstOrDefault(fixture => teamIndex != -1 && (fixture.teamA == teamIndex || fixture.teamB == teamIndex)) ?? new Fixture(-1, -1);
	}

	static bool playerHasPlayed(FixtureRound round, bool andLost) {
		return round.fixturesInRound.Any(fixture => fixture.isPlayerFixture() && fixture.isReconciled() && (!andLost || fixture.winner != 0));
	}

	public bool didPlayerWinGrandFinal() {
		return finals.Count == fixturesPerFinalsRound.Length && finals[6].fixturesInRound.Any(fixture => fixture.isPlayerFixture() && fixture.winner == 0);
	}

	/// <summary>
	/// The player is out when the league ends with them below sixth, once they have played the
	/// fifth-place match, or when they lose the lower match, the lower final or the grand final.
	/// </summary>
	public bool didPlayerLoseFinal() {
		if (!leagueIsComplete() || finals.Count < fixturesPerFinalsRound.Length) {
			return false;
		}
		return leagueRank(0) > 6 || playerHasPlayed(finals[1], false) || playerHasPlayed(finals[3], true)
			|| playerHasPlayed(finals[5], true) || playerHasPlayed(finals[6], true);
	}
}
