/*
 * Drives the league through the game's own controllers in a booted world. Each fact founds a team
 * with StartNewGame, then either saves and reloads it, clicks buttons on the fixtures panel, runs
 * the background matches frame by frame, or reconciles fixtures by hand to steer the finals.
 * SaveAndLoad shuts the world down and boots again on the same GAME_DATA_DIR, so the second run
 * loads game 1 from the files the first run wrote.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LeagueTests
{
    /// <summary>Boots and founds a team in a fresh slot, as the team name and logo panel does.</summary>
    static void StartNewGame()
    {
        GameHarness.BootGame();
        // Seeding after the boot means nothing the boot draws can shift the random draws for the
        // new team and its athletes.
        UnityEngine.Random.InitState(7);
        bool created = false;
        GameSaveController.instance.findFreeSaveSlot(() => GameSaveController.instance.createNewSave(() => {
            AthleteRoster.instance.generateNewGameData();
            TeamController.instance.configurePlayerTeam("TEST TEAM", "playerlogo01");
            created = true;
        }));
        // The callbacks finish over later frames. Up to 100 frames are run before the assertion
        // gives up.
        for (int i = 0; i < 100 && !created; i++) PlayerLoop.RunFrame();
        Assert.True(created, "the new game was not created");
    }

    /// <summary>The game saved, then loaded again in a fresh run.</summary>
    static void SaveAndLoad()
    {
        GameSaveController.instance.saveState();
        // BootGame is handed the existing folder: with null it would make a new, empty data folder
        // and the save would be lost.
        PlayerLoop.Shutdown();
        GameHarness.BootGame(System.Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
        GameSaveController.instance.loadGame(1);
        PlayerLoop.RunFor(1f);
    }

    /// <summary>A league team cut to four athletes and the stats of a machine whose decimal separator is a comma:
    /// both come back from a save.</summary>
    [Fact]
    public void ASaveBringsBackATeamOfFourAndStatsWrittenWithADecimalComma()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma. The finally block restores the culture for the tests
        // that follow, which run one at a time under the assembly's attribute.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            StartNewGame();
            SaveAndLoad();
            Team owls = LeagueManager.instance.teamsInLeague[0];
            // Removing the athlete at index 4 leaves four, so this step expects the first league
            // team to hold five.
            owls.removeAthleteFromTeam(owls.athletesOnTeamIds[4]);
            List<int> kept = owls.athletesOnTeamIds.ToList();
            Assert.Equal(4, kept.Count);
            // A load adds toxicity, which is derived and a new team's athletes don't roll.
            string stats(Athlete athlete) => string.Join(" ", athlete.allStats().Where(stat => stat != "toxicity").Select(stat => stat + "=" + athlete.valueForStat(stat)));
            Athlete ash = TeamController.instance.currentRoster()[0];
            string saved = stats(ash);
            // At least one stat must contain a comma, which shows the German culture really shaped
            // how the values are written.
            Assert.Contains(",", saved);

            SaveAndLoad();
            Assert.Equal(kept, LeagueManager.instance.teamsInLeague[0].athletesOnTeamIds);
            // The athlete is found again by stateID, since the reload builds new objects.
            Assert.Equal(saved, stats(AthleteRoster.instance.getAthleteByID(ash.stateID)));
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void AMatchupPressedAfterTheRoundsAreBrowsedComparesItsTeamsOnce()
    {
        StartNewGame();
        MenuController.showUI("FixturesPanel");
        PlayerLoop.RunFor(1f);
        GameHarness.Click("nextRound");
        GameHarness.Click("prevRound");

        // Each comparison logs the champions of its two teams.
        var comparisons = new List<string>();
        System.Action<LogType, string> sink = Debug.Sink;
        // Only lines starting with "champions: " are kept. One comparison logs two of them, one
        // per team, so a count of 2 means exactly one comparison.
        Debug.Sink = (type, text) => { if (text.StartsWith("champions: ")) comparisons.Add(text); };
        try { GameHarness.Click("matchup"); }
        finally { Debug.Sink = sink; }
        Assert.Equal(2, comparisons.Count);
    }

    [Fact]
    public void BackgroundMatchesSettleTheRestOfTheRoundThroughTheirHighlightsTargetCommands()
    {
        StartNewGame();
        FixtureRound first = FixtureController.instance.roundAtIndex(0);
        Assert.Equal(5, first.fixturesInRound.Count);
        first.playerDidWinRound(true);

        var matches = new HashSet<TournamentMatch>();
        TournamentController.instance.runTheNonPlayerMatches(false);
        // The i == 0 guard runs at least one frame before runningBackgroundMatches is checked. The
        // loop stops after 3000 frames.
        for (int i = 0; i < 3000 && (i == 0 || TournamentController.instance.runningBackgroundMatches); i++)
        {
            PlayerLoop.RunFrame();
            if (TournamentController.instance.match != null) matches.Add(TournamentController.instance.match);
        }

        Assert.True(first.hasBeenReconciled);
        Assert.False(FixtureController.instance.roundAtIndex(1).hasBeenReconciled);
        Assert.Equal(5, FixtureController.wins(FixtureController.instance.rounds, 10).Sum());
        // The round's five fixtures less the player's own leave four distinct background matches.
        Assert.Equal(4, matches.Count);
        // Kills and assists are credited, and slows laid, only by the target commands of highlights.
        Assert.Contains(matches, match => match.playerTeam.champions.Concat(match.cpuTeam.champions).Sum(c => c.kills + c.assists + c.slowedMobility) > 0);
    }

    [Fact]
    public void TheLeagueTableDrawsTheFinalsAndTheFifthPlaceMatchEndsThePlayersSeason()
    {
        StartNewGame();
        // The lower team index wins, but the player loses to teams 1 and 2: the player ends third,
        // teams 3, 4 and 5 fourth to sixth.
        foreach (Fixture fixture in FixtureController.instance.rounds.SelectMany(round => round.fixturesInRound))
        {
            int other = Mathf.Max(fixture.teamA, fixture.teamB);
            // Worked cases: 0 v 2 gives other = 2, so team 2 wins; 0 v 4 goes to team 0; 3 v 5
            // goes to team 3.
            fixture.reconcile(Mathf.Min(fixture.teamA, fixture.teamB) == 0 && other <= 2 ? other : Mathf.Min(fixture.teamA, fixture.teamB));
        }
        FixtureController.instance.calculateFinals(false);
        List<FixtureRound> finals = FixtureController.instance.finals;
        Assert.Equal(new[] { "0 v 5", "3 v 4" }, finals[0].fixturesInRound.Select(f => f.teamA + " v " + f.teamB));
        Assert.False(finals[2].isFullyAssigned());
        Assert.False(FixtureController.instance.didPlayerLoseFinal());

        finals[0].playerDidWinRound(false);
        // The player loses the first final, and team 3 wins the other fixture.
        finals[0].fixturesInRound[1].reconcile(3);
        FixtureController.instance.calculateFinals(false);
        Assert.Equal(new[] { "0 v 4" }, finals[1].fixturesInRound.Select(f => f.teamA + " v " + f.teamB));
        Assert.Equal(new[] { "1 v 3", "2 v 5" }, finals[2].fixturesInRound.Select(f => f.teamA + " v " + f.teamB));
        Assert.False(FixtureController.instance.didPlayerLoseFinal());

        finals[1].playerDidWinRound(true);
        // Even after a win in this round, the player's season counts as over, and no grand final
        // is won.
        Assert.True(FixtureController.instance.didPlayerLoseFinal());
        Assert.False(FixtureController.instance.didPlayerWinGrandFinal());
    }
}
