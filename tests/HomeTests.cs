/*
 * Each test boots a fresh game through GameHarness, usually all the way to the home base with its
 * first tutorial answered, then drives it the way a player would while PlayerLoop advances frames:
 * simulated clicks, pointer events and mouse drags. It then checks game state and the texts on
 * screen. The ErrorCollectingTests base records every logged error and exception, so each test
 * ends by asserting that none were logged. Dispose gives the log its sink back, clears the
 * resources folder override and restores the culture that some tests change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The home base as a player watches and drives it: the clock and the time bar, the training room, the
/// athlete's page and the tooltips.</summary>
public class HomeTests : ErrorCollectingTests
{
    /// <summary>
    /// Captured when the instance is built, before any test changes it, so Dispose can put back the
    /// culture after the comma-decimal test switches to de-DE.
    /// </summary>
    readonly CultureInfo culture = CultureInfo.CurrentCulture;

    public override void Dispose()
    {
        base.Dispose();
        // The shop test points the game at a copied Resources folder; clearing the variable makes
        // the next test read the shipped Resources again.
        Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", null);
        CultureInfo.CurrentCulture = culture;
    }

    /// <summary>
    /// GameObject.Find returns null when nothing matches, so a wrong path fails here with a
    /// NullReferenceException rather than a failed assertion.
    /// </summary>
    static string text(string path) => GameObject.Find(path).GetComponent<Text>().text;

    /// <summary>A player's drag of the athlete's figure in the room onto the section.</summary>
    static void drag(Athlete athlete, UpgradeSection section)
    {
        // Screen points come from the room camera, so the mouse lands on the figure and then on
        // the section as that camera renders them.
        var camera = GameObject.FindGameObjectWithTag("RoomCamera").GetComponent<Camera>();
        Input.mousePosition = camera.WorldToScreenPoint(RoomController.instance.getAthleteFigure(athlete.stateID).transform.position);
        // Press, move and release each get their own frame, so the game sees the pick-up over the
        // figure, the pointer over the section, and then the drop.
        Input.SetMouseButton(0, true);
        PlayerLoop.RunFrame();
        Input.mousePosition = camera.WorldToScreenPoint(section.transform.position);
        PlayerLoop.RunFrame();
        Input.SetMouseButton(0, false);
        PlayerLoop.RunFrame();
    }

    [Fact]
    public void TheClockTicksHourByHourStopsWhilePausedAndADayMovesTheTimeBar()
    {
        GameHarness.StartAtHome();
        var clock = GameTimeManager.instance;
        int heard = 0;
        // The listener counts HourHasChanged notifications, so the later equality shows that each
        // elapsed game hour posts exactly one.
        NotificationServer.instance.addObserver(new GameObject("listener"), "HourHasChanged", () => heard++);

        int startHour = clock.hoursElapsedSinceStart();
        PlayerLoop.RunFor(50f);
        int hours = clock.hoursElapsedSinceStart() - startHour;
        // At least 3 hours in 50 s means a game hour lasts no more than about 16.7 s of play.
        Assert.True(hours >= 3, "only " + hours + " game hours in 50 s");
        Assert.Equal(hours, heard);

        // The first click pauses the clock; after that, the elapsed time and the notification
        // count must stay fixed through 30 s.
        GameHarness.Click("speed");
        Assert.True(GameObject.Find("MenuController/TopBar/container/matchAndTime/speed/paused"));
        double pausedAt = clock.totalElapsedInGameTime;
        PlayerLoop.RunFor(30f);
        Assert.Equal(pausedAt, clock.totalElapsedInGameTime);
        Assert.Equal(hours, heard);
        // Two more clicks step the speed button through its settings and back to normal speed.
        GameHarness.Click("speed");
        GameHarness.Click("speed");
        Assert.True(GameObject.Find("MenuController/TopBar/container/matchAndTime/speed/normalSpeed"));

        var bar = UnityEngine.Object.FindObjectOfType<TimeProgressDisplay>();
        Assert.Equal(2, clock.daysLeftUntilNextTournament());
        float fillBefore = bar.fillImage.fillAmount;
        Assert.Equal(bar.incompleteColor, bar.towerIcon.color);
        // Jumps the clock to 9 pm. For example, at hour 10 it adds 11 hours. The 20 s that follow
        // carry the clock past the day's end, and the narrative that then appears is answered.
        clock.addSimulatedTimeHours(21 - clock.currentHour24());
        PlayerLoop.RunFor(20f);
        GameHarness.Click("NarrativeOption1");
        PlayerLoop.RunFor(2f);

        Assert.Equal(1, clock.daysLeftUntilNextTournament());
        Assert.Matches(@"^10:\d\d am$", text("MenuController/TopBar/container/matchAndTime/clock"));
        // With two days to go before, one day passed must take the bar from under to at least half
        // full.
        Assert.True(bar.fillImage.fillAmount >= 0.5f && fillBefore < 0.5f);
        Assert.Equal(bar.completeColor, bar.towerIcon.color);
        Assert.Empty(errors);
    }

    [Fact]
    public void ADragFromTheCouchSeatsAnAthleteInTheGymWhereTheTicksTrainThem()
    {
        // On a machine that writes decimals with a comma.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        GameHarness.StartAtHome();
        // A fixed seed makes the random rolls during the training ticks repeat from run to run.
        UnityEngine.Random.InitState(7);
        var athlete = TeamController.instance.currentRoster()[0];
        // Lowering lane skill lets the final check bound its value by the gym's gain alone. For
        // example, with 2 s ticks, 20 s gives at most 20/2 + 1 = 11 ticks, so the bound is 0.5 ×
        // 11 = 5.5.
        athlete.incrementStat("lane skill", -100);
        var couch = GameObject.Find("RoomController/sofa").GetComponent<UpgradeSection>();
        var gym = GameObject.Find("RoomController/gym").GetComponent<UpgradeSection>();
        // A new team's athletes start on the sofa section.
        Assert.True(couch.isAthleteInThisSection(athlete.stateID));

        drag(athlete, gym);

        Assert.True(gym.isAthleteInThisSection(athlete.stateID));
        Assert.False(couch.isAthleteInThisSection(athlete.stateID));
        // Training counts as gained when the sum of the three gym stats rises.
        float trained() => new[] { "form", "teamplay", "lane skill" }.Sum(athlete.valueForStat);
        float trainedBefore = trained(), restBefore = athlete.valueForStat("rest");
        PlayerLoop.RunFor(20f);
        Assert.True(trained() > trainedBefore, "no training gain");
        // Training must also spend rest.
        Assert.True(athlete.valueForStat("rest") < restBefore, "no rest spent");
        // The gym's lane skill rate is 0.5 a tick.
        Assert.True(athlete.valueForStat("lane skill") <= 0.5f * (20f / FacilityController.instance.secondsPerTrainingTick + 1), "lane skill " + athlete.valueForStat("lane skill"));
        Assert.Empty(errors);
    }

    [Fact]
    public void TheCounsellingRoomPassesOverAnAthleteTooTiredToTrainAndRaisesTheNextOne()
    {
        GameHarness.StartAtHome();
        UnityEngine.Random.InitState(7);
        var roster = TeamController.instance.currentRoster();
        var counselling = GameObject.Find("RoomController/counselling").GetComponent<UpgradeSection>();
        // Cutting rest by 200 makes the first athlete too tired to counsel, while it still holds
        // the first seat.
        roster[0].incrementStat("rest", -200);
        drag(roster[0], counselling);
        drag(roster[1], counselling);
        // The second drag must seat the second athlete next to the first.
        Assert.True(counselling.isAthleteInThisSection(roster[1].stateID));

        // Counselling is measured as the summed attitudes and traits stats of the second athlete.
        float counselled() => StatManager.getStatIdsForGrouping("attitudes").Concat(StatManager.getStatIdsForGrouping("traits")).Sum(roster[1].valueForStat);
        float before = counselled();
        PlayerLoop.RunFor(20f);
        Assert.True(counselled() > before, "the second seat was never counselled");
        Assert.Empty(errors);
    }

    [Fact]
    public void WithFewerUpgradeTypesThanRowsTheShopShowsEachTypeOnceAndNextKeepsThem()
    {
        // The settings line goes into a copied Resources folder. StartAtHome then makes a second
        // data folder for the save, but GAME_RESOURCES_DIR still points at this copy.
        System.IO.File.AppendAllText(System.IO.Path.Combine(GameHarness.CopyShippedResources(GameHarness.NewDataDir()), "settings.txt"), "\nupgradeTypes = gym,counselling\n");
        GameHarness.StartAtHome();
        GameHarness.Click("Facilities");
        // The facilities tutorial has to be answered before the shop rows are read.
        GameHarness.Click("NarrativeOption1");
        string[] rows() => GameObject.Find("MenuController/UpgradeShopPanel/Rows").GetComponentsInChildren<FacilityShopButton>().Select(row => row.descriptionText.text).ToArray();
        // Two allowed types give exactly two rows, each type once, even though the shop has more
        // rows.
        Assert.Equal(new[] { "Gym, level 2", "Counselling room, level 2" }, rows());

        // Next must show the same two types again, not drop them or repeat one.
        GameHarness.Click("MenuController/UpgradeShopPanel/Next");
        Assert.Equal(new[] { "Gym, level 2", "Counselling room, level 2" }, rows());
        Assert.Empty(errors);
    }

    /// <summary>
    /// A draggable that always lets a drag begin, hands over a new icon each time, and counts
    /// cancelled drags.
    /// </summary>
    class Piece : MonoBehaviour, IDraggable
    {
        public int cancels;
        public bool canBeginDrag() => true;
        public GameObject dragWillBegin() => new GameObject("icon");
        public void dragDidComplete() { }
        public void dragDidCancel() => cancels++;
    }

    /// <summary>
    /// A drop destination whose acceptance the test switches, counting completed drops.
    /// </summary>
    class DropSite : MonoBehaviour, IDropDestination
    {
        public bool accepts = true;
        public int drops;
        public bool canAccept(IDraggable piece) => accepts;
        public void completeDrag(IDraggable piece) => drops++;
    }

    [Fact]
    public void ADragDropsOnlyOnADestinationUnderThePointerThatAcceptsItNow()
    {
        GameHarness.BootGame();
        var zone = new GameObject("zone");
        zone.AddComponent<Image>();
        var site = zone.AddComponent<DropSite>();
        zone.AddComponent<DragDestination>();
        // Placed at screen point 500,500, where each drag below starts.
        zone.transform.position = new Vector3(500, 500, 0);
        var piece = new GameObject("piece").AddComponent<Piece>();
        var source = piece.gameObject.AddComponent<DragSource>();
        // Drives the source's handlers directly: begin at the first point, a drag event for every
        // point, end at the last point.
        void drag(params Vector2[] path)
        {
            source.OnBeginDrag(new PointerEventData { position = path[0] });
            foreach (var point in path) source.OnDrag(new PointerEventData { position = point });
            source.OnEndDrag(new PointerEventData { position = path[path.Length - 1] });
        }

        // Over the zone, then released off it.
        drag(new Vector2(500, 500), new Vector2(900, 900));
        // Released at 900,900, off the zone: no drop, one cancel.
        Assert.Equal((0, 1), (site.drops, piece.cancels));
        // Dropped on the zone; then the zone refuses the piece, and the next drag over it goes back.
        drag(new Vector2(500, 500));
        site.accepts = false;
        drag(new Vector2(500, 500));
        Assert.Equal((1, 2), (site.drops, piece.cancels));
        Assert.Empty(errors);
    }

    [Fact]
    public void TheAthletePageShowsTheModelAndATooltipItsLocalizedHeaderAndMessage()
    {
        GameHarness.StartAtHome();
        var athlete = TeamController.instance.currentRoster()[0];
        // The tag is added so the mood panel has a wellbeing tag to list.
        athlete.addStatusTag("teamplayer");

        // Hovering the lane icon in the roster card raises its tooltip.
        GameObject.Find("MenuController/HomeBase/roster/card/portrait/lane").GetComponent<TooltipTrigger>().OnPointerEnter(null);
        PlayerLoop.RunFor(1f);
        Assert.Equal("Top lane", Tooltips.instance.topTooltip.header.text);
        Assert.Equal("Holds the top lane alone.", Tooltips.instance.topTooltip.message.text);

        GameHarness.Click("MenuController/HomeBase/roster/card/details");
        Assert.Equal(athlete.conjurerName.ToUpper(), text("MenuController/teamMemberDetailPanel/detail/name"));
        // C0 formats the salary as currency with no decimals in the current culture, matching the
        // panel's text.
        Assert.Contains(athlete.salary.ToString("C0"), text("MenuController/teamMemberDetailPanel/detail/salary"));
        string stats = text("MenuController/teamMemberDetailPanel/detail/statsLeft") + text("MenuController/teamMemberDetailPanel/detail/statsRight");
        // The stat values are compared in float's default formatting.
        Assert.Contains("lane skill: " + athlete.valueForStat("lane skill"), stats);
        Assert.Contains("grit: " + athlete.valueForStat("grit"), stats);
        // The tag is shown by its display name in capitals, followed by a space and a newline.
        Assert.Equal("TEAM PLAYER \n", text("MenuController/teamMemberDetailPanel/mood/wellbeingTags"));
        Assert.Empty(errors);
    }
}
