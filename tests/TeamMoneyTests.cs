/*
 * Drives hiring and firing, gym training, the upgrade shop, pay day and running out of money
 * through panels and room drags, as a player would. The helpers click by path, read a Text,
 * confirm the are-you-sure dialog, simulate a mouse drag of an athlete's figure, and read an
 * athlete's relation slots from saved player ints. payDayAfterTheMatches plays matches from the
 * Next match button, goes through pay day, and returns the cash held before pay day. The tests
 * then compare cash, roster IDs, relation slots, tier and week records against values captured at
 * the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Recruiting and firing, the upgrade shop, pay day and running out of money: driven from the home base
/// through their panels as a player drives them.</summary>
public class TeamMoneyTests : ErrorCollectingTests
{
    static TeamController team => TeamController.instance;

    static void click(string path) => GameHarness.Click(path);

    /// <summary>
    /// Returns the text of the Text component on the object found at the given path.
    /// </summary>
    static string text(string path) => GameObject.Find(path).GetComponent<Text>().text;

    /// <summary>
    /// Confirms the are-you-sure dialog that the write-up, the hire and the bin each open.
    /// </summary>
    static void yes() => click("MenuController/AreYouSurePanel/Frame/Yes");

    /// <summary>The player drags the athlete's figure from their seat onto the room's section.</summary>
    static void drag(Athlete athlete, string section)
    {
        var camera = GameObject.FindGameObjectWithTag("RoomCamera").GetComponent<Camera>();
        // The drag starts at the screen point of the athlete's figure, as projected by the room
        // camera.
        Input.mousePosition = camera.WorldToScreenPoint(RoomController.instance.getAthleteFigure(athlete.stateID).transform.position);
        Input.SetMouseButton(0, true);
        // One frame runs with the button held over the figure, and a second over the section,
        // before the button is released.
        PlayerLoop.RunFrame();
        Input.mousePosition = camera.WorldToScreenPoint(GameObject.Find(section).transform.position);
        PlayerLoop.RunFrame();
        Input.SetMouseButton(0, false);
        // After the release, one second of play lets the drop take effect before the caller checks
        // the result.
        PlayerLoop.RunFor(1f);
    }

    /// <summary>The athletes an athlete holds in their relation slots.</summary>
    static List<int> relationSlots(Athlete athlete) =>
        Enumerable.Range(1, 7).Select(n => GameStateController.playerIntForKey(athlete.stateID + "_athlete_" + n, -1)).Where(id => id != -1).ToList();

    [Fact]
    public void AHireAfterTheReportJoinsTheTeamOnceInEachRelationKeepsTheSuperstarLastAndTheBinFiresThem()
    {
        GameHarness.StartAtHome();
        List<Athlete> recruits = AthleteRoster.instance.getTodaysRecruits();
        Athlete recruit = recruits[0];
        // The write-up cost comes from the environment data, so the expected cash follows the data
        // rather than a fixed number.
        int cash = team.cash, writeUp = EnvironmentController.intForKey("costForRecruitWriteUp");

        click("Recruit");
        click("MenuController/RecruitPanel/Sidebar/WriteUp");
        yes();
        Assert.Equal(cash - writeUp, team.cash);
        // After the write-up, the sidebar stats show the recruit's lane skill.
        Assert.Contains("Lane skill: " + recruit.valueForStat("lane skill"), text("MenuController/RecruitPanel/Sidebar/Stats"));
        click("MenuController/RecruitPanel/Sidebar/Hire");
        yes();

        // Cash drops by the write-up cost plus the recruit's salary; the hire itself costs nothing
        // more.
        Assert.Equal(cash - writeUp - recruit.salary, team.cash);
        Assert.Contains(recruit.stateID, team.currentRosterIds());
        Assert.True(RoomController.instance.isAthleteAlreadySomewhere(recruit.stateID));
        // Each remaining teammate must hold the recruit exactly once and hold no athlete twice in
        // its relation slots.
        foreach (Athlete teammate in team.currentRoster().Where(athlete => athlete != recruit))
        {
            var slots = relationSlots(teammate);
            Assert.Equal(slots.Distinct(), slots);
            Assert.Single(slots, recruit.stateID);
        }
        List<Athlete> offered = AthleteRoster.instance.getTodaysRecruits();
        // After the hire, the offer keeps its last entry and refills the first place with a
        // different athlete for the same lane.
        Assert.Equal(recruits.Last(), offered.Last());
        Assert.Equal(recruit.lanePosition, offered[0].lanePosition);
        Assert.NotEqual(recruit, offered[0]);

        drag(recruit, "RoomController/bin");
        yes();
        Assert.DoesNotContain(recruit.stateID, team.currentRosterIds());
        Assert.False(RoomController.instance.isAthleteAlreadySomewhere(recruit.stateID));
        Assert.Null(RoomController.instance.getAthleteFigure(recruit.stateID));
        // Firing must also remove the recruit from every teammate's relation slots.
        Assert.DoesNotContain(team.currentRoster(), teammate => relationSlots(teammate).Contains(recruit.stateID));
        Assert.Empty(errors);
    }

    [Fact]
    public void TrainingLaneSkillInTheGymMovesTheAthletesClout()
    {
        // The seed is set before the boot, so the roster and the gym's gains repeat on every run.
        UnityEngine.Random.InitState(7);
        GameHarness.StartAtHome();
        // Clout is taken as the mean of the two highest of wit, friendliness and lane skill; for
        // example, wit 4, friendliness 6 and lane skill 8 give (8 + 6) / 2 = 7.
        float clout(Athlete athlete) => new[] { "wit", "friendliness", "lane skill" }.Select(athlete.valueForStat).OrderDescending().Take(2).Average();
        // An athlete whose lane skill is one of the two stats their clout stands on.
        Athlete trainee = team.currentRoster().First(athlete => athlete.valueForStat("lane skill") > Mathf.Min(athlete.valueForStat("wit"), athlete.valueForStat("friendliness")));
        float laneSkill = trainee.valueForStat("lane skill");
        Assert.Equal(clout(trainee), trainee.valueForStat("clout"));

        drag(trainee, "RoomController/gym");
        // Twenty seconds in the gym must raise lane skill, and clout must still match the same
        // formula afterwards.
        PlayerLoop.RunFor(20f);
        Assert.True(trainee.valueForStat("lane skill") > laneSkill, "no lane skill gained");
        Assert.Equal(clout(trainee), trainee.valueForStat("clout"));
        Assert.Empty(errors);
    }

    [Fact]
    public void AnAffordableTierCostsItsPriceAndTheShopOffersTheNextAlsoAfterALoadButAnUnaffordableOneBuysNothing()
    {
        GameHarness.StartAtHome();
        MenuController.hideUI("MainMenuPanel"); // as a new game leaves it: a quit away from the main menu saves
        UpgradeMeta gym2 = FacilityController.instance.getUpgradeMetaForTier("gym", 2);
        UpgradeMeta gym3 = FacilityController.instance.getUpgradeMetaForTier("gym", 3);
        int cash = team.cash;
        // This guard checks that cash covers tier 2 but that what is left does not cover tier 3;
        // for example, cash 500 with tiers at 300 and 400 leaves 200, which is less than 400.
        Assert.True(cash >= gym2.cost && cash - gym2.cost < gym3.cost, "the data no longer fits this test");

        click("Facilities");
        Assert.Equal(gym2.localizedDescription(), text("MenuController/UpgradeShopPanel/Rows/Row/Description"));
        click("MenuController/UpgradeShopPanel/Rows/Row/Buy");
        Assert.Equal(cash - gym2.cost, team.cash);
        Assert.Equal(gym3.localizedDescription(), text("MenuController/UpgradeShopPanel/Rows/Row/Description"));

        // With tier 3 unaffordable, the Buy button is disabled, so the press below is sent to the
        // shop row directly.
        Assert.False(GameObject.Find("MenuController/UpgradeShopPanel/Rows/Row/Buy").GetComponent<Button>().interactable);
        GameObject.Find("MenuController/UpgradeShopPanel/Rows/Row").GetComponent<FacilityShopButton>().shopButtonWasPressed();
        PlayerLoop.RunFor(1f);
        // The unaffordable press opens the error panel, which is dismissed here; cash and the
        // reached tier must not change.
        click("MenuController/ErrorPanel/Frame/ErrorOk");
        Assert.Equal(cash - gym2.cost, team.cash);
        // The tier is read with a default of 1, so 2 means exactly one purchase was recorded.
        Assert.Equal(2, GameStateController.playerIntForKey("gym_tierReached", 1));
        click("MenuController/UpgradeShopPanel/Back");
        Assert.Empty(errors);

        PlayerLoop.Shutdown();
        // The same data directory is booted again and slot 1 is loaded, to check that both the
        // cash and the shop's next tier were saved.
        GameHarness.BootGame(Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
        GameSaveController.instance.loadGame(1);
        PlayerLoop.RunFor(1f);
        MenuController.showUI("UpgradeShopPanel");
        PlayerLoop.RunFor(1f);
        Assert.Equal(cash - gym2.cost, team.cash);
        Assert.Equal(gym3.localizedDescription(), text("MenuController/UpgradeShopPanel/Rows/Row/Description"));
    }

    /// <summary>The player plays that many matches from the home base's Next match button (the tutorial's first round
    /// does not count towards salaries); the last one's results lead to pay day, and the player goes through it.
    /// Returns the cash before pay day.</summary>
    static int payDayAfterTheMatches(int matches)
    {
        int cash = team.cash;
        for (int match = 0; match < matches; match++)
        {
            // Each pass starts from the home base, opens the pre-match report and starts the
            // match.
            click("NextMatch");
            click("StartMatch");
            // The match gets up to 600 seconds of play to reach its results, and any tutorial that
            // comes up is closed on the way.
            for (int second = 0; second < 600 && !GameObject.Find("tournament_post_continue"); second++)
            {
                PlayerLoop.RunFor(1f);
                if (GameObject.Find("NarrativeOption1")) click("NarrativeOption1");
            }
            // Cash is read after each match's results, so the returned value includes the last
            // prize but not pay day.
            cash = team.cash;
            click("tournament_post_continue");
            while (GameObject.Find("NarrativeOption1")) click("NarrativeOption1");
        }
        // The last match's results must lead to the pay day summary, whose two screens are then
        // confirmed in order.
        Assert.Equal("PayDaySummaryPanel", MenuController.instance.topPanel().panelName);
        click("MenuController/PayDaySummaryPanel/WeekSummary/Continue");
        click("MenuController/PayDaySummaryPanel/PayDay/Confirm");
        return cash;
    }

    [Fact]
    public void PayDayStartsTheNextWeekWithTheLeaguesIncomeLessTheSalariesRecordedForIt()
    {
        GameHarness.StartAtHome();
        int week = team.currentWeek;
        int income = EnvironmentController.intForKey("salaryFromLeague");
        // Salaries are summed before the matches, so they describe the roster that pay day
        // charges.
        int salaries = team.currentRoster().Sum(athlete => athlete.salary);

        int cash = payDayAfterTheMatches(3);
        Assert.Equal(week + 1, team.currentWeek);
        // Pay day adds the league income and takes the salaries from the cash held after the last
        // match.
        Assert.Equal(cash + income - salaries, team.cash);
        // Both the income and the salaries are recorded under the new week, not the week just
        // played.
        Assert.Equal(income, FinanceRecords.RecordsForWeek(week + 1).leagueIncome);
        Assert.Equal(-salaries, FinanceRecords.SalariesForWeek(week + 1).Sum(record => record.moneyChange));
        Assert.Equal("HomeBase", MenuController.instance.topPanel().panelName);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheFirstNegativeBalanceWarnsAndTheSecondEndsTheGame()
    {
        GameHarness.StartAtHome();
        // More than the prizes of five matches and the league's income can make up.
        team.spend(team.cash + 6000, "Debts");

        // The first pay day leaves the balance negative, and two seconds of play bring up the
        // warning narrative.
        payDayAfterTheMatches(3);
        PlayerLoop.RunFor(2f);
        Assert.True(team.isOutOfMoney());
        Assert.True(TeamController.hasReceivedNegativeMoneyWarning());
        Assert.False(GameSaveController.instance.isGameCompleted());
        // Closing the warning lets play continue, and the next negative pay day is expected to end
        // the game.
        click("NarrativeOption1");

        payDayAfterTheMatches(2);
        PlayerLoop.RunFor(2f);
        click("NarrativeOption1");
        Assert.True(GameSaveController.instance.isGameCompleted());
    }
}
