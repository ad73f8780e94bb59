using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The panel stack that every screen rests on, with test-only panel views.</summary>
public class MenuControllerTests : IDisposable
{
    /// <summary>A panel that writes down the life-cycle messages it hears; private ones, as the game's panels have.</summary>
    public class ProbePanel : MonoBehaviour
    {
        public static List<string> heard = new List<string>();
        void setPanelContext(object context) { heard.Add(name + " context " + context); }
        void panelWillMoveIn() { heard.Add(name + " willMoveIn"); }
        void panelDidMoveIn() { heard.Add(name + " didMoveIn"); }
        void panelWillReShow() { heard.Add(name + " willReShow"); }
        void panelWillMoveOut() { heard.Add(name + " willMoveOut"); }
        void panelDidMoveOut() { heard.Add(name + " didMoveOut"); }
    }

    public MenuControllerTests()
    {
        var resources = Path.Combine(GameHarness.NewDataDir(), "Resources");
        Directory.CreateDirectory(Path.Combine(resources, "Views"));
        foreach (var panel in new[] { "MainMenuPanel", "HomeBase", "Dialog", "Details" })
            File.WriteAllText(Path.Combine(resources, "Views", panel + ".view"), panel + "\n  + MenuControllerTests+ProbePanel\n");
        Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", resources);
        PlayerLoop.ResetWorld();
        ProbePanel.heard.Clear();
    }

    public void Dispose() => Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", null);

    static GameObject panel(string name) => MenuController.instance.transform.Find(name).gameObject;

    [Fact]
    public void ContextComesBeforeMoveInAndTheClosedPanelsOneGetsReShown()
    {
        MenuController.showUI("HomeBase");
        PlayerLoop.RunFor(0.5f);
        MenuController.showUI("Dialog", "ctx");
        Assert.True(MenuController.instance.panelIsMoving());
        PlayerLoop.RunFor(0.5f);
        Assert.False(MenuController.instance.panelIsMoving());
        Assert.Same(panel("Dialog").GetComponent<PanelMover>(), MenuController.instance.topPanel());

        MenuController.popUI();
        PlayerLoop.RunFor(0.5f);

        Assert.Equal(new[] { "HomeBase willMoveIn", "HomeBase didMoveIn", "Dialog context ctx", "Dialog willMoveIn", "Dialog didMoveIn",
            "Dialog willMoveOut", "HomeBase willReShow", "Dialog didMoveOut" }, ProbePanel.heard);
        Assert.False(panel("Dialog").activeSelf);
        Assert.True(panel("HomeBase").activeSelf);
        Assert.False(MenuController.panelIsShowing("Dialog"));
        Assert.True(MenuController.anyPanelIsShowing(new[] { "Dialog", "HomeBase" }));

        // A second show reuses the panel made by the first.
        MenuController.showUI("Dialog");
        Assert.Single(MenuController.instance.GetComponentsInChildren<ProbePanel>(true), p => p.name == "Dialog");
    }

    [Fact]
    public void ClearToClosesEveryOtherPanelAndReShowsOnlyTheOneClearedTo()
    {
        MenuController.showUI("HomeBase");
        MenuController.showUI("Details");
        MenuController.showUI("Dialog");
        PlayerLoop.RunFor(0.5f);
        ProbePanel.heard.Clear();

        MenuController.clearToHomeBase();
        PlayerLoop.RunFor(0.5f);
        Assert.Equal(new[] { "Dialog willMoveOut", "Details willMoveOut", "HomeBase willReShow", "Dialog didMoveOut", "Details didMoveOut" }, ProbePanel.heard);

        ProbePanel.heard.Clear();
        MenuController.clearToMain();
        PlayerLoop.RunFor(0.5f);
        Assert.Equal(new[] { "HomeBase willMoveOut", "MainMenuPanel willMoveIn", "HomeBase didMoveOut", "MainMenuPanel didMoveIn" }, ProbePanel.heard);
        Assert.Same(panel("MainMenuPanel").GetComponent<PanelMover>(), MenuController.instance.topPanel());
        Assert.False(MenuController.panelIsShowing("HomeBase"));
    }
}
