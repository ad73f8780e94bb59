using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Recruiting and firing, the upgrade shop, pay day: driven through their panels as a player drives them.</summary>
public class TeamMoneyTests : IDisposable
{
    /// <summary>Test-only views for what the shipped data does not hold yet: the dialogs.</summary>
    static readonly Dictionary<string, string> missingViews = new Dictionary<string, string>
    {
        ["AreYouSurePanel"] = "AreYouSurePanel\n  + AreYouSurePanel\n",
        ["ErrorPanel"] = "ErrorPanel\n  + AreYouSurePanel\n",
    };

    public void Dispose() => Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", null);

    /// <summary>Boots with the shipped data and starts a new game in a fresh slot as the new-game path does.</summary>
    static string startGameAtHomeBase(string dataDir = null)
    {
        dataDir = dataDir ?? GameHarness.NewDataDir();
        string views = Path.Combine(GameHarness.CopyShippedResources(dataDir), "Views");
        foreach (var view in missingViews)
            if (!File.Exists(Path.Combine(views, view.Key + ".view")))
                File.WriteAllText(Path.Combine(views, view.Key + ".view"), view.Value);
        GameHarness.BootGame(dataDir);
        UnityEngine.Random.InitState(7);
        bool created = false;
        GameSaveController.instance.findFreeSaveSlot(() => GameSaveController.instance.createNewSave(() =>
        {
            AthleteRoster.instance.generateNewGameData();
            TeamController.instance.configurePlayerTeam("TEST TEAM", LeagueManager.instance.randomPlayerLogo().name);
            created = true;
        }));
        for (int i = 0; i < 100 && !created; i++) PlayerLoop.RunFrame();
        Assert.True(created, "the new game was not created");
        MenuController.clearToHomeBase();
        PlayerLoop.RunFor(1f);
        return dataDir;
    }

    static void click(string path)
    {
        GameObject.Find(path).GetComponent<Button>().OnPointerClick(null);
        PlayerLoop.RunFor(1f);
    }

    /// <summary>The player answers the dialog on top.</summary>
    static void answer(bool yes)
    {
        var dialog = MenuController.instance.topPanel().GetComponent<AreYouSurePanel>();
        if (yes) dialog.yesButtonWasPressed(); else dialog.noButtonWasPressed();
        PlayerLoop.RunFor(1f);
    }

    static TeamController team => TeamController.instance;

    [Fact]
    public void HiringARecruitAfterTheirReportPutsThemOnTheTeamAndOneRelationSlotEachAndKeepsTheSuperstarLast()
    {
        startGameAtHomeBase();
        List<Athlete> recruits = AthleteRoster.instance.getTodaysRecruits();
        int cash = team.cash;

        MenuController.showUI("RecruitPanel");
        PlayerLoop.RunFor(1f);
        Athlete recruit = recruits[0];
        click("MenuController/RecruitPanel/Sidebar/WriteUp");
        answer(true);
        Assert.Equal(cash - EnvironmentController.intForKey("costForRecruitWriteUp"), team.cash);
        Assert.Contains("Lane skill: " + recruit.valueForStat("lane skill"), GameObject.Find("MenuController/RecruitPanel/Sidebar/Stats").GetComponent<Text>().text);

        click("MenuController/RecruitPanel/Sidebar/Hire");
        answer(true);
        Assert.Equal(cash - EnvironmentController.intForKey("costForRecruitWriteUp") - recruit.salary, team.cash);
        Assert.Contains(recruit.stateID, team.currentRosterIds());
        Assert.True(RoomController.instance.isAthleteAlreadySomewhere(recruit.stateID));
        foreach (Athlete teammate in team.currentRoster().Where(athlete => athlete != recruit))
        {
            var slots = Enumerable.Range(1, 7).Select(n => GameStateController.playerIntForKey(teammate.stateID + "_athlete_" + n, -1)).Where(id => id != -1).ToList();
            Assert.Equal(slots.Distinct(), slots);
            Assert.Single(slots, recruit.stateID);
        }

        List<Athlete> offered = AthleteRoster.instance.getTodaysRecruits();
        Assert.Equal(recruits.Last(), offered.Last());
        Assert.Equal(recruit.lanePosition, offered[0].lanePosition);
        Assert.NotEqual(recruit, offered[0]);
    }

    [Fact]
    public void BuyingAnAffordableTierTakesItsCostAndTheShopOffersTheNextAfterALoadButAnUnaffordableOneBuysNothing()
    {
        string dataDir = startGameAtHomeBase();
        UpgradeMeta gym2 = FacilityController.instance.getUpgradeMetaForTier("gym", 2);
        UpgradeMeta gym3 = FacilityController.instance.getUpgradeMetaForTier("gym", 3);
        int cash = team.cash;
        Assert.True(cash >= gym2.cost && cash - gym2.cost < gym3.cost, "the data no longer fits this test");

        MenuController.showUI("UpgradeShopPanel");
        PlayerLoop.RunFor(1f);
        Text gymRow = GameObject.Find("MenuController/UpgradeShopPanel/Rows/Row/Description").GetComponent<Text>();
        Assert.Equal(gym2.localizedDescription(), gymRow.text);
        click("MenuController/UpgradeShopPanel/Rows/Row/Buy");
        Assert.Equal(cash - gym2.cost, team.cash);
        Assert.Equal(gym3.localizedDescription(), gymRow.text);

        Assert.False(GameObject.Find("MenuController/UpgradeShopPanel/Rows/Row/Buy").GetComponent<Button>().interactable);
        GameObject.Find("MenuController/UpgradeShopPanel/Rows/Row").GetComponent<FacilityShopButton>().shopButtonWasPressed();
        PlayerLoop.RunFor(1f);
        Assert.Equal("ErrorPanel", MenuController.instance.topPanel().panelName);
        answer(true);
        Assert.Equal(cash - gym2.cost, team.cash);
        Assert.Equal(2, GameStateController.playerIntForKey("gym_tierReached", 1));

        PlayerLoop.Shutdown();
        GameHarness.BootGame(dataDir);
        GameSaveController.instance.loadGame(1);
        PlayerLoop.RunFor(1f);
        MenuController.showUI("UpgradeShopPanel");
        PlayerLoop.RunFor(1f);
        Assert.Equal(cash - gym2.cost, team.cash);
        Assert.Equal(gym3.localizedDescription(), GameObject.Find("MenuController/UpgradeShopPanel/Rows/Row/Description").GetComponent<Text>().text);
    }

    /// <summary>Two matches after the first round: what makes salaries due.</summary>
    static void playTwoMatches()
    {
        TournamentController.instance.roundIndexJustPlayed = 1;
        NotificationServer.instance.postNotification("EndOfTournament", true);
        NotificationServer.instance.postNotification("EndOfTournament", true);
        Assert.True(team.isSalaryDueNow());
    }

    static void goThroughPayDay()
    {
        MenuController.showUI("PayDaySummaryPanel");
        PlayerLoop.RunFor(1f);
        click("MenuController/PayDaySummaryPanel/WeekSummary/Continue");
        click("MenuController/PayDaySummaryPanel/PayDay/Confirm");
    }

    [Fact]
    public void PayDayStartsTheNextWeekWithTheLeaguesIncomeLessTheSalariesRecordedForIt()
    {
        startGameAtHomeBase();
        int week = team.currentWeek, cash = team.cash;
        int income = EnvironmentController.intForKey("salaryFromLeague");
        int salaries = team.currentRoster().Sum(athlete => athlete.salary);
        playTwoMatches();

        goThroughPayDay();
        Assert.Equal(week + 1, team.currentWeek);
        Assert.Equal(cash + income - salaries, team.cash);
        Assert.Equal(income, FinanceRecords.RecordsForWeek(week + 1).leagueIncome);
        Assert.Equal(-salaries, FinanceRecords.SalariesForWeek(week + 1).Sum(record => record.moneyChange));
        Assert.False(team.isSalaryDueNow());
    }
}
