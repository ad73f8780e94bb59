using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The league, a match and the end of a season, from a new game started in the main menu.</summary>
public class SeasonTests
{
    static void click(string button) => GameHarness.Click(button);

    /// <summary>Every league fixture and the first finals rounds won by the lower team index (the player's is 0), then
    /// the finals after them drawn.</summary>
    static FixtureController lowerIndexWinsUpToFinal(int finalsPlayed)
    {
        FixtureController fixtures = FixtureController.instance;
        foreach (Fixture fixture in fixtures.rounds.SelectMany(round => round.fixturesInRound)) fixture.reconcile(Mathf.Min(fixture.teamA, fixture.teamB));
        for (int i = 0; i < finalsPlayed; i++)
        {
            fixtures.calculateFinals(false);
            foreach (Fixture fixture in fixtures.finals[i].fixturesInRound) fixture.reconcile(Mathf.Min(fixture.teamA, fixture.teamB));
        }
        fixtures.calculateFinals(false);
        return fixtures;
    }

    static string teamName(int fixtureIndex) => LeagueManager.instance.teamWithFixtureIndex(fixtureIndex).teamName.ToUpper();

    [Fact]
    public void TheFirstMatchEndsWithABaseDestroyedAndPaysThePrizeOfItsRow()
    {
        GameHarness.BootGame();
        MainMenuTests.startNewGame();
        var results = new List<bool>();
        NotificationServer.instance.addObserver(new GameObject("Probe"), "EndOfTournament", (object won) => results.Add((bool)won));
        int cash = TeamController.instance.cash;
        UnityEngine.Random.InitState(7);
        click("NarrativeOption1");
        TournamentMatch match = TournamentMatch.current;

        // The match runs on the game's loop; the player closes each tutorial as it comes up.
        for (int second = 0; second < 600 && !MenuController.panelIsShowing("tournamentPostGamePanel"); second++)
        {
            PlayerLoop.RunFor(1f);
            if (GameObject.Find("NarrativeOption1")) click("NarrativeOption1");
        }

        bool won = match.towers[5].currentHP == 0;
        Assert.NotEqual(won, match.towers[0].currentHP == 0);
        Assert.Equal(new[] { won }, results);
        string[] row = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Resources", "Data", "04_league.txt"))
            .First(line => line.StartsWith("defineTournament\t" + match.meta.key + "\t")).Split('\t');
        Assert.Equal(cash + int.Parse(row[won ? 3 : 4]), TeamController.instance.cash);
        // The commentary reached the match screen, each line leaving its place below the feed for its place in it,
        // and the best highlights' lines reached the results.
        RectTransform[] feed = GameObject.Find("MenuController/tournamentsPanel/feed/messages").GetComponentsInChildren<Text>().Select(line => (RectTransform)line.transform.parent).ToArray();
        Assert.NotEmpty(feed);
        Assert.All(feed, bubble => Assert.NotEqual(-200f, bubble.anchoredPosition.y));
        Assert.NotEmpty(GameObject.Find("MenuController/tournamentPostGamePanel/highlights").GetComponentsInChildren<HighlightTextBubble>());
    }

    [Fact]
    public void AtTournamentTimeTheHomeBaseOpensThePreMatchReportAndItsStartLeavesTheMatchOnTop()
    {
        GameHarness.StartAtHome();
        GameStateController.setPlayerIntForKey("daysSinceLastTournament", 2);
        // The player closes the tournament-day tutorial, which comes once (none over the report), then starts the match.
        for (int second = 0; second < 120 && MenuController.instance.topPanel().panelName != "PreMatchReportPanel"; second++)
        {
            PlayerLoop.RunFor(1f);
            if (GameObject.Find("NarrativeOption1")) click("NarrativeOption1");
            Assert.False(GameObject.Find("NarrativeOption1") && MenuController.panelIsShowing("PreMatchReportPanel"));
        }
        click("StartMatch");
        PlayerLoop.RunFor(2f);
        Assert.Equal("tournamentsPanel", MenuController.instance.topPanel().panelName);
        Assert.False(MenuController.panelIsShowing("PreMatchReportPanel"));
    }

    [Fact]
    public void AfterTheLeagueEveryFixtureHasOneWinnerTheStandingsCountThemAndTheFinalsTakeTheTable()
    {
        GameHarness.BootGame();
        MainMenuTests.startNewGame();
        // The player's results in every league round, then the other fixtures as background matches.
        foreach (FixtureRound round in FixtureController.instance.rounds) round.playerDidWinRound(round.roundIndex % 3 != 0);
        TournamentController.instance.runTheNonPlayerMatches(false);
        for (int i = 0; i < 20000 && (i == 0 || TournamentController.instance.runningBackgroundMatches); i++) PlayerLoop.RunFrame();

        foreach (Fixture fixture in FixtureController.instance.rounds.SelectMany(round => round.fixturesInRound))
            Assert.Equal(new[] { fixture.teamA, fixture.teamB }.OrderBy(team => team), new[] { fixture.winner, fixture.loser }.OrderBy(team => team));
        MenuController.showUI("FixturesPanel");
        PlayerLoop.RunFor(1f);
        FixtureTeamDisplay[] table = GameObject.Find("MenuController/FixturesPanel/standings").GetComponentsInChildren<FixtureTeamDisplay>();
        Assert.Equal(10, table.Length);
        Assert.All(table, row => Assert.Equal(18, int.Parse(row.wins.text) + int.Parse(row.losses.text)));
        Assert.Equal(90, table.Sum(row => int.Parse(row.wins.text)));
        // Previous shows the pair of rounds before.
        Text title = GameObject.Find("MenuController/FixturesPanel/upcoming/first/FixtureRoundDisplay/title").GetComponent<Text>();
        string shown = title.text;
        click("prevRound");
        Assert.NotEqual(shown, title.text);
        // Third plays sixth and fourth plays fifth; first and second wait for the winners.
        Assert.Equal(new[] { table[2].teamName.text + " v " + table[5].teamName.text, table[3].teamName.text + " v " + table[4].teamName.text },
            FixtureController.instance.finals[0].fixturesInRound.Select(f => teamName(f.teamA) + " v " + teamName(f.teamB)));
    }

    [Fact]
    public void AWonUpperFinalLetsTheBackgroundPlayTheLowerFinalSoTheGrandFinalAwaitsThePlayer()
    {
        GameHarness.BootGame();
        MainMenuTests.startNewGame();
        // The league and the finals before the upper final, the lower team index winning each.
        FixtureController fixtures = lowerIndexWinsUpToFinal(4);
        Assert.Equal(0, fixtures.finals[4].fixturesInRound[0].teamA);
        // The fixtures panel opens at the upper final, beside the lower final that waits for its loser.
        MenuController.showUI("FixturesPanel");
        PlayerLoop.RunFor(1f);
        Assert.Equal(new[] { "UPPER FINAL", "LOWER FINAL" }, new[] { "first", "second" }.Select(display => GameObject.Find("MenuController/FixturesPanel/upcoming/" + display + "/FixtureRoundDisplay/title").GetComponent<Text>().text));

        // The upper final's result as the results screen reports it, then the background matches it starts.
        TournamentController.instance.finishedTournamentRound(true);
        TournamentController.instance.runTheNonPlayerMatches(true);
        for (int i = 0; i < 3000 && (i == 0 || TournamentController.instance.runningBackgroundMatches); i++) PlayerLoop.RunFrame();
        Assert.True(fixtures.finals[5].hasBeenReconciled);
        Assert.Equal(new[] { 0, fixtures.finals[5].fixturesInRound[0].winner }, new[] { fixtures.finals[6].fixturesInRound[0].teamA, fixtures.finals[6].fixturesInRound[0].teamB });
        Assert.Equal("round_25", TournamentController.instance.getNextPlayerTournament().key);
    }

    [Fact]
    public void AWonGrandFinalShowsTheVictoryThenTheEndOfTheGameAndCompletesTheSlot()
    {
        GameHarness.StartAtHome();
        // Every league and finals fixture before the grand final won by the lower team index: the player's.
        FixtureController fixtures = lowerIndexWinsUpToFinal(6);
        TournamentController.instance.hasPlayedFirstTournament = true;

        // The grand final from the pre-match report, the player's towers holding.
        MenuController.showUI("PreMatchReportPanel");
        PlayerLoop.RunFor(1f);
        click("StartMatch");
        foreach (string button in new[] { "tournament_post_continue", "ContinueToTheEnd", "EndOfGameContinue" })
        {
            for (int second = 0; second < 900 && !GameObject.Find(button); second++)
            {
                if (TournamentMatch.current != null) foreach (var tower in TournamentMatch.current.towers.Take(3)) tower.currentHP = tower.totalHP;
                PlayerLoop.RunFor(1f);
                if (GameObject.Find("NarrativeOption1")) click("NarrativeOption1");
            }
            // The victory holds the game's clock, so no day's events come up over it.
            if (button == "ContinueToTheEnd") Assert.True(TimeController.instance.gamePaused);
            if (button == "EndOfGameContinue") Assert.Equal(LocalizationController.stringForKey("tournament_victory"), GameObject.Find("MenuController/EndOfGamePanel/Reason").GetComponent<Text>().text);
            click(button);
        }
        Assert.True(GameSaveController.instance.isGameCompleted());
        Assert.Equal("MainMenuPanel", MenuController.instance.topPanel().panelName);
    }

    [Fact]
    public void ASeasonLostInTheLeagueEndsWithItsScoreInTheHighscoresInOrderAndItsSlotLocked()
    {
        string dataDir = GameHarness.NewDataDir();
        GameHarness.BootGame(dataDir);
        MainMenuTests.startNewGame();
        // Every league fixture settled, the player losing each; the last one's result comes as the results screen
        // reports it.
        string name = TeamController.instance.teamName();
        Fixture last = FixtureController.instance.rounds.Last().fixturesInRound[0];
        foreach (Fixture fixture in FixtureController.instance.rounds.SelectMany(round => round.fixturesInRound).Where(fixture => fixture != last))
            fixture.reconcile(fixture.isPlayerFixture() ? Mathf.Max(fixture.teamA, fixture.teamB) : Mathf.Min(fixture.teamA, fixture.teamB));
        TournamentController.instance.finishedTournamentRound(false);
        Assert.True(GameSaveController.instance.isGameCompleted());

        // The next match asked for from the home base: the season's end instead.
        MenuController.showUI("PreMatchReportPanel");
        PlayerLoop.RunFor(1f);
        click("NarrativeOption1");
        int score = int.Parse(GameObject.Find("MenuController/EndOfGamePanel/TotalScore").GetComponent<Text>().text);
        click("EndOfGameContinue");

        GameHarness.BootGame(dataDir);
        click("Highscores");
        var rows = GameObject.Find("MenuController/HighscorePanel/Scores").GetComponentsInChildren<HighscoreElement>().Where(row => row.score.text != "").ToList();
        Assert.Contains(rows, row => row.teamName.text == name && row.score.text == score.ToString());
        Assert.Equal(rows.Select(row => int.Parse(row.score.text)).OrderByDescending(s => s), rows.Select(row => int.Parse(row.score.text)));
        click("MenuController/HighscorePanel/Buttons/Back");
        click("LoadGame");
        GameSaveSlot slot = GameObject.Find("MenuController/LoadGamePanel/Slots").GetComponentsInChildren<GameSaveSlot>()[0];
        Assert.False(slot.selectButton.gameObject.activeSelf);
        Assert.True(slot.completedTextObject.activeSelf);
    }

    /// <summary>The player runs the game until the pre-match report comes up, closing each tutorial, and starts the match.</summary>
    static TournamentMatch startTheNextMatchFromHome()
    {
        GameStateController.setPlayerIntForKey("daysSinceLastTournament", 2);
        for (int second = 0; second < 120 && MenuController.instance.topPanel().panelName != "PreMatchReportPanel"; second++)
        {
            PlayerLoop.RunFor(1f);
            if (GameObject.Find("NarrativeOption1")) click("NarrativeOption1");
        }
        click("StartMatch");
        return TournamentMatch.current;
    }

    [Fact]
    public void AtAMatchsStartTheChampionsGroupUpAndPickUniqueTargetsAndTheNextMatchsBarsStartAsTheFirstsDid()
    {
        GameHarness.StartAtHome();
        TournamentMatch match = startTheNextMatchFromHome();
        Image[] bars = TournamentTeamWorldUI.playerInstance.toughnessBars;
        Color[] firstMatchBars = bars.Select(bar => bar.color).ToArray();

        // Every champion travels from its base and the team groups up at its first tower; one just over its best ego
        // waits there for the others.
        ChampionInstance champion = match.playerTeam.champions[0];
        champion.ego = champion.optimalEgo + 1;
        for (int phase = 0; phase < 60 && champion.championState == ChampionState.travelling; phase++) champion.InterPhaseUpdate();
        Assert.Equal(ChampionState.waiting, champion.championState);
        Assert.Equal(match.playerTeam.groupingPosition, champion.travelPosition);
        // A roll pushed to the end of the pool by the highlight champion's skill still picks no one twice in a unique mode.
        int pool = match.cpuTeam.champions.Sum(target => target.targetSelectionValue);
        List<ChampionInstance> targets = match.cpuTeam.SelectTargets(2, pool, TargetSelectMode.UniqueInactive);
        Assert.Equal(targets.Distinct(), targets);

        // The opponent's base falls; after the results the next match's bars start from the same colours.
        match.towers[5].currentHP = 0;
        for (int second = 0; second < 60 && !GameObject.Find("tournament_post_continue"); second++) PlayerLoop.RunFor(1f);
        click("tournament_post_continue");
        if (GameObject.Find("NarrativeOption1")) click("NarrativeOption1");
        Assert.NotSame(match, startTheNextMatchFromHome());
        Assert.Equal(firstMatchBars, bars.Select(bar => bar.color));
    }
}
