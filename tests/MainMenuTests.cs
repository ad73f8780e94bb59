using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu, a new game and the save slots, driven through the panels as a player drives them, and the home base's
/// cards a new game shows.</summary>
public class MainMenuTests : ErrorCollectingTests
{
    public override void Dispose()
    {
        base.Dispose();
        Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", null);
    }

    static Button loadButton() => GameObject.Find("MenuController/MainMenuPanel/Buttons/LoadGame").GetComponent<Button>();

    /// <summary>A player's click on the button, then the game runs on a little.</summary>
    static void click(string button) => GameHarness.Click(button);

    static void click(Button button)
    {
        button.OnPointerClick(null);
        PlayerLoop.RunFor(1f);
    }

    /// <summary>The load or overwrite list's row for a slot.</summary>
    static GameSaveSlot row(string panel, int slot) => GameObject.Find("MenuController/" + panel + "/Slots").GetComponentsInChildren<GameSaveSlot>()[slot - 1];

    /// <summary>What a save must bring back: the team, its cash and week, the roster with its stats, today's recruits.</summary>
    static string snapshot()
    {
        var team = TeamController.instance;
        var text = team.teamName() + " " + team.logoAssetName + " $" + team.cash + " week " + team.currentWeek + "\n";
        foreach (var athlete in team.currentRoster())
        {
            text += athlete.stateID + " " + athlete.conjurerName + ":";
            var stats = athlete.getStats();
            // A load adds the stats a save lacks: toxicity is derived, and a new team's athletes don't roll it.
            for (int i = 0; i < stats.Count; i++) if (stats[i].statID != "toxicity") text += " " + stats[i].statID + "=" + stats[i].statValue;
            text += "\n";
        }
        foreach (var recruit in AthleteRoster.instance.getTodaysRecruits()) text += " recruit " + recruit.stateID;
        return text;
    }

    static string gameWide(int slot, string key) => GameStateController.gameWideStringForKey("GameSave_" + slot + "_" + key);

    /// <summary>From the main menu through the intro story, a name reroll, the third logo picked, and Next.</summary>
    internal static (string name, string logo) startNewGame()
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

    [Fact]
    public void AGameSavedOnQuittingLoadsInANewRunAsItWasAndAgainAfterGoingBackToTheMenu()
    {
        string dataDir = GameHarness.NewDataDir();
        GameHarness.BootGame(dataDir);
        startNewGame();
        // Past the tutorial tournament (as its end marks it), a load goes on at the home base.
        GameStateController.setPlayerBoolForKey("HasFinishedFirstTournament", true);
        TeamController.instance.spend(250, "test");
        // Saved in a later hour than a new run's clock starts at (10 am).
        GameTimeManager.instance.addSimulatedTimeHours(2);
        string saved = snapshot();
        PlayerLoop.Shutdown();

        GameHarness.BootGame(dataDir);
        click("LoadGame");
        click(row("LoadGamePanel", 1).selectButton);
        Assert.True(MenuController.panelIsShowing("HomeBase"));
        Assert.Equal(saved, snapshot());
        // The clock runs on from the saved hour once the home base's tutorial is answered: a game hour (15 s) later it shows the next.
        PlayerLoop.RunFor(2f);
        click("NarrativeOption1");
        var clock = GameObject.Find("MenuController/TopBar/container/matchAndTime/clock").GetComponent<Text>();
        Assert.Matches(@"^12:\d\d pm$", clock.text);
        PlayerLoop.RunFor(15f);
        Assert.Matches(@"^1:\d\d pm$", clock.text);

        // Back to the menu through the top bar's options, which saves and unloads the game, and the game loaded a second time in this run.
        TeamController.instance.spend(250, "test");
        saved = snapshot();
        click("MenuController/TopBar/buttons/Options");
        click("options_exitgame");
        click("Yes");
        Assert.False(GameSaveController.instance.isGameSaveLoaded);
        Assert.False(GameObject.Find("MenuController/TopBar/container"));
        click("LoadGame");
        click(row("LoadGamePanel", 1).selectButton);
        Assert.Equal(saved, snapshot());
        Assert.Empty(errors);
    }

    [Fact]
    public void WithEverySlotFullANewGameReplacesTheChosenSlotAfterYesAndNothingAfterNo()
    {
        string dataDir = GameHarness.NewDataDir();
        System.IO.File.AppendAllText(System.IO.Path.Combine(GameHarness.CopyShippedResources(dataDir), "settings.txt"), "\nmaxSaveSlots = 2\n");
        GameHarness.BootGame(dataDir);
        // The names are drawn at random: a seed of its own, so the earlier tests' draws don't decide them.
        UnityEngine.Random.InitState(1);
        startNewGame();
        GameHarness.BootGame(dataDir);
        startNewGame();
        string firstSlot = System.IO.File.ReadAllText(System.IO.Path.Combine(dataDir, "GameState", "slot_1.json"));
        string firstName = gameWide(1, "TeamName"), secondName = gameWide(2, "TeamName");

        GameHarness.BootGame(dataDir);
        click("NewGame");
        click(row("OverwiteExistingGamePanel", 2).selectButton);
        click("No");
        Assert.Equal("OverwiteExistingGamePanel", MenuController.instance.topPanel().panelName);
        Assert.Equal(secondName, gameWide(2, "TeamName"));

        click(row("OverwiteExistingGamePanel", 2).selectButton);
        click("Yes");
        click("NarrativeOption1");
        click("RandomName");
        click("RandomName");
        string name = GameObject.Find("MenuController/TeamNameAndLogo/TeamName").GetComponent<Text>().text;
        click("Next");
        Assert.NotEqual(secondName, name);
        Assert.Equal(name, gameWide(2, "TeamName"));
        Assert.Equal(firstName, gameWide(1, "TeamName"));
        Assert.Equal(firstSlot, System.IO.File.ReadAllText(System.IO.Path.Combine(dataDir, "GameState", "slot_1.json")));
        Assert.False(MenuController.panelIsShowing("AreYouSurePanel"));
        Assert.Empty(errors);
    }

    [Fact]
    public void AHighscoreRecordedUnderOneCultureIsListedWithItsDateInARunUnderAnother()
    {
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // A culture whose dates read "2026. 1. 5. 오후 8:18:28", which another culture's parse doesn't know.
            CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
            GameHarness.StartAtHome();
            string dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            string name = TeamController.instance.teamName();
            // The game ends as a bankrupt team's does, and its continue records the score.
            EndOfGamePanel.ShowEndOfTheGame("end_of_game_money");
            PlayerLoop.RunFor(1f);
            click("EndOfGameContinue");
            DateTime recorded = HighscoreManager.instance.topTenHighscores().Single(score => score.teamName == name).dateCompleted;

            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            GameHarness.BootGame(dataDir);
            click("Highscores");
            var row = GameObject.Find("MenuController/HighscorePanel/Scores").GetComponentsInChildren<HighscoreElement>().Single(element => element.teamName.text == name);
            Assert.Equal(recorded.ToString("dd MMMM yyyy"), row.date.text);
        }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Empty(errors);
    }

    /// <summary>The layer-0 state of the home base card that shows the athlete.</summary>
    static string cardState(Athlete athlete) => GameObject.Find("MenuController/HomeBase/roster").GetComponentsInChildren<AthleteDisplayAnimator>()
        .Single(card => card.atheleteDisplay.athlete() == athlete).athleteDisplayCardAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name;

    [Fact]
    public void AHomeBaseCardOpenedByTheHeadspaceToggleClosesWithItAndOpensAgainWhenItsAthleteIsPickedUp()
    {
        GameHarness.StartAtHome();
        var athlete = TeamController.instance.currentRoster()[0];
        click("MenuController/HomeBase/buttons/Headspace");
        Assert.Equal("AthleteCard_Expand_Wellbeing", cardState(athlete));
        click("MenuController/HomeBase/buttons/Headspace");
        Assert.Equal("AthleteCard_Retreat_Wellbeing", cardState(athlete));

        // The player picks the athlete's figure up in the training room, and sets it down again.
        var camera = GameObject.FindGameObjectWithTag("RoomCamera").GetComponent<Camera>();
        Input.mousePosition = camera.WorldToScreenPoint(RoomController.instance.getAthleteFigure(athlete.stateID).transform.position);
        Input.SetMouseButton(0, true);
        PlayerLoop.RunFrame();
        Assert.Equal("AthleteCard_Expanded", cardState(athlete));
        Input.SetMouseButton(0, false);
        PlayerLoop.RunFrame();
        Assert.Empty(errors);
    }
}
