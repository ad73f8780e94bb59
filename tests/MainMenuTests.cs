using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu, a new game and the save slots, driven through the panels as a player drives them.</summary>
public class MainMenuTests : IDisposable
{
    readonly List<string> errors = new List<string>();
    readonly Action<LogType, string> sink = Debug.Sink;

    public MainMenuTests() => Debug.Sink = (type, text) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };

    public void Dispose() => Debug.Sink = sink;

    static Button loadButton() => GameObject.Find("MenuController/MainMenuPanel/Buttons/LoadGame").GetComponent<Button>();

    [Fact]
    public void BootEndsOnTheMainMenuWithLoadOffWhenNoGameIsSaved()
    {
        GameHarness.BootGame();
        Assert.Equal("MainMenuPanel", MenuController.instance.topPanel().panelName);
        Assert.False(loadButton().interactable);
        Assert.False(GameObject.Find("BootLoadingPanel"));
        Assert.Empty(errors);
    }
}
