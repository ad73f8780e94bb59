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

    /// <summary>A player's click on the active button of that name, then the game runs on a little.</summary>
    static void click(string button)
    {
        GameObject.Find(button).GetComponent<Button>().OnPointerClick(null);
        PlayerLoop.RunFor(1f);
    }

    /// <summary>From the main menu through the intro story, a name reroll, the third logo picked, and Next.</summary>
    static (string name, string logo) startNewGame()
    {
        click("NewGame");
        click("NarrativeOption1");
        click("RandomName");
        click("ChooseLogo");
        GameObject.Find("MenuController/LogoPanel/Logos").GetComponentsInChildren<Button>()[2].OnPointerClick(null);
        click("ConfirmLogo");
        var shown = (GameObject.Find("MenuController/TeamNameAndLogo/TeamName").GetComponent<Text>().text,
            GameObject.Find("MenuController/TeamNameAndLogo/TeamLogo").GetComponent<SVGImporter.SVGImage>().vectorGraphics.name);
        click("Next");
        return shown;
    }

    [Fact]
    public void BootEndsOnTheMainMenuWithLoadOffWhenNoGameIsSaved()
    {
        GameHarness.BootGame();
        Assert.Equal("MainMenuPanel", MenuController.instance.topPanel().panelName);
        Assert.False(loadButton().interactable);
        Assert.False(GameObject.Find("BootLoadingPanel"));
        Assert.Empty(errors);
    }

    [Fact]
    public void ANewGameSavesTheTeamShownAndItsAthletesAndOpensTheTutorialSetup()
    {
        string dataDir = GameHarness.NewDataDir();
        GameHarness.BootGame(dataDir);
        var (name, logo) = startNewGame();

        Assert.Equal("PlayerLogo03", logo);
        Assert.True(MenuController.panelIsShowing("TuteTournamentSetup"));
        Assert.Equal(name, TeamController.instance.teamName());
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, TeamController.instance.currentRosterIds());
        Assert.All(TeamController.instance.currentRoster(), athlete => Assert.True(athlete.getStats().itemWithKey("lane skill").statValue >= 45));
        Assert.Equal(name, GameStateController.gameWideStringForKey("GameSave_1_TeamName"));
        Assert.Equal(logo, GameStateController.gameWideStringForKey("GameSave_1_TeamLogo"));

        GameHarness.BootGame(dataDir);
        Assert.True(loadButton().interactable);
        Assert.Empty(errors);
    }
}
