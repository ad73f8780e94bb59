using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    /// <summary>A bootable as the game's own are: it registers a data command in bootstrap.</summary>
    public class ProbeBootable : MonoBehaviour, IBootable
    {
        public static List<string> calls = new List<string>();
        public void bootstrap(Action completion)
        {
            calls.Add("bootstrap");
            CommandDispatch.dispatcher.registerFunction("probeLine", c => calls.Add("line " + c[1] + "|" + c[2]));
            NotificationServer.instance.addObserver(gameObject, "BootstrapDidCompleteNotification", () => calls.Add("posted"));
            completion();
        }
        public bool shouldCallBootstrapDidComplete() => true;
        public void bootstrapDidComplete(Action completion) { calls.Add("didComplete"); completion(); }
    }

    [Fact]
    public void BootRunsEveryPhaseAndDispatchesDataLines()
    {
        var resources = GameHarness.CopyShippedResources(GameHarness.NewDataDir());
        File.AppendAllText(Path.Combine(resources, "settings.txt"), "\nbundleversion = 1.2\n");
        File.WriteAllText(Path.Combine(resources, "Data", "probe.txt"), "# a comment\nprobeLine\tfirst field\tsecond, with commas\n");
        try
        {
            ProbeBootable.calls.Clear();
            GameHarness.BootGame(Path.GetDirectoryName(resources));
            Assert.Equal(new[] { "bootstrap", "line first field|second, with commas", "didComplete", "posted" }, ProbeBootable.calls);
            Assert.Equal("1.2", EnvironmentController.fullVersionString());
        }
        finally { Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", null); }
    }
}
