using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game as the host does: a fresh world, a data folder of its own, the boot object, frames.</summary>
public static class GameHarness
{
    public static string NewDataDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        return dir;
    }

    /// <summary>A copy of the shipped Resources in the data folder, for the game to read instead (GAME_RESOURCES_DIR).</summary>
    public static string CopyShippedResources(string dataDir)
    {
        var shipped = Path.Combine(AppContext.BaseDirectory, "Resources");
        var copy = Path.Combine(dataDir, "Resources");
        foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(copy, Path.GetRelativePath(shipped, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", copy);
        return copy;
    }

    public static Boot BootGame(string dataDir = null)
    {
        if (dataDir == null) NewDataDir(); else Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        PlayerLoop.ResetWorld();
        // As in a fresh run: no options panel left open by an earlier test holds the matches.
        OptionsPanel.pauseForTournament = false;
        // A new run reads the settings afresh when the boot first asks (the analytics boot asks before the boot reads them).
        EnvironmentController.load();
        var boot = new GameObject("Boot").AddComponent<Boot>();
        for (int i = 0; i < 3000 && !boot.isComplete; i++) PlayerLoop.RunFrame();
        Assert.True(boot.isComplete, "the boot did not complete");
        PlayerLoop.RunFor(0.5f);
        return boot;
    }

    /// <summary>A booted game with a new team, made as the new-game path makes it (the save, the athletes, the team),
    /// shown at the home base with its first tutorial answered: the clock runs.</summary>
    public static void StartAtHome()
    {
        BootGame();
        bool made = false;
        GameSaveController.instance.createNewSave(() => {
            AthleteRoster.instance.generateNewGameData();
            TeamController.instance.configurePlayerTeam("TEST TEAM", "PlayerLogo01");
            made = true;
        });
        PlayerLoop.RunFor(0.5f);
        Assert.True(made, "no new game was made");
        MenuController.showUI("HomeBase");
        PlayerLoop.RunFor(3f);
        Click("NarrativeOption1");
    }

    /// <summary>A player's click on the active button of that name (or path), then the game runs on a little.</summary>
    public static void Click(string button)
    {
        GameObject.Find(button).GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
        PlayerLoop.RunFor(1f);
    }
}

/// <summary>A test class that gathers the errors and exceptions the game logs, and gives the log its sink back when done.</summary>
public abstract class ErrorCollectingTests : IDisposable
{
    protected readonly List<string> errors = new List<string>();
    readonly Action<LogType, string> sink = Debug.Sink;

    protected ErrorCollectingTests() => Debug.Sink = (type, text) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };

    public virtual void Dispose() => Debug.Sink = sink;
}
