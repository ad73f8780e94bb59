using System;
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

    public static Boot BootGame(string dataDir = null)
    {
        if (dataDir == null) NewDataDir(); else Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        PlayerLoop.ResetWorld();
        var boot = new GameObject("Boot").AddComponent<Boot>();
        for (int i = 0; i < 3000 && !boot.isComplete; i++) PlayerLoop.RunFrame();
        Assert.True(boot.isComplete, "the boot did not complete");
        PlayerLoop.RunFor(0.5f);
        return boot;
    }
}
