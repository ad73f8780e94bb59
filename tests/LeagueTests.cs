using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LeagueTests : System.IDisposable
{
    /// <summary>Test-only views for what the shipped data does not hold yet: the room's camera.</summary>
    static readonly Dictionary<string, string> missingViews = new Dictionary<string, string>
    {
        ["RoomController"] = "RoomController\n  + RoomController\n  RoomCamera\n    .tag = RoomCamera\n    + Camera\n",
    };

    public void Dispose() => System.Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", null);

    /// <summary>Boots with the shipped data and starts a new game in a fresh slot.</summary>
    static void StartNewGame()
    {
        string dataDir = GameHarness.NewDataDir();
        string views = System.IO.Path.Combine(GameHarness.CopyShippedResources(dataDir), "Views");
        foreach (var view in missingViews)
            if (!System.IO.File.Exists(System.IO.Path.Combine(views, view.Key + ".view")))
                System.IO.File.WriteAllText(System.IO.Path.Combine(views, view.Key + ".view"), view.Value);
        GameHarness.BootGame(dataDir);
        UnityEngine.Random.InitState(7);
        bool created = false;
        GameSaveController.instance.findFreeSaveSlot(() => GameSaveController.instance.createNewSave(() => created = true));
        for (int i = 0; i < 100 && !created; i++) PlayerLoop.RunFrame();
        Assert.True(created, "the new game was not created");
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
            fixture.reconcile(Mathf.Min(fixture.teamA, fixture.teamB) == 0 && other <= 2 ? other : Mathf.Min(fixture.teamA, fixture.teamB));
        }
        FixtureController.instance.calculateFinals(false);
        List<FixtureRound> finals = FixtureController.instance.finals;
        Assert.Equal(new[] { "0 v 5", "3 v 4" }, finals[0].fixturesInRound.Select(f => f.teamA + " v " + f.teamB));
        Assert.False(finals[2].isFullyAssigned());
        Assert.False(FixtureController.instance.didPlayerLoseFinal());

        finals[0].playerDidWinRound(false);
        finals[0].fixturesInRound[1].reconcile(3);
        FixtureController.instance.calculateFinals(false);
        Assert.Equal(new[] { "0 v 4" }, finals[1].fixturesInRound.Select(f => f.teamA + " v " + f.teamB));
        Assert.Equal(new[] { "1 v 3", "2 v 5" }, finals[2].fixturesInRound.Select(f => f.teamA + " v " + f.teamB));
        Assert.False(FixtureController.instance.didPlayerLoseFinal());

        finals[1].playerDidWinRound(true);
        Assert.True(FixtureController.instance.didPlayerLoseFinal());
        Assert.False(FixtureController.instance.didPlayerWinGrandFinal());
    }
}
