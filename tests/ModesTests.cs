/*
 * Each test switches a mode on by copying the shipped Resources into a fresh data folder and then
 * appending to settings.txt or rewriting a view file. It boots with that folder and compares the
 * result with a run on the shipped Resources. Analytics.sentEvents keeps growing across boots in
 * the same process, so the analytics test counts only the events after its starting index. The
 * auto-testing test replaces the log sink so it can also record panel names. Dispose restores the
 * sink and clears the resources folder override.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

/// <summary>The analytics and demo modes, switched on in a copy of the shipped Resources as a build would ship them, and views made
/// with fewer parts in such a copy.</summary>
public class ModesTests : ErrorCollectingTests
{
	public override void Dispose()
	{
		base.Dispose();
		Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", null);
	}

	/// <summary>
	/// Appends the settings text to the copy's settings.txt and, when a demo view is given,
	/// replaces DemoController.view entirely.
	/// </summary>
	static string resourcesWith(string dataDir, string settings, string demoView = null)
	{
		string resources = GameHarness.CopyShippedResources(dataDir);
		File.AppendAllText(Path.Combine(resources, "settings.txt"), settings);
		if (demoView != null) File.WriteAllText(Path.Combine(resources, "Views", "DemoController.view"), demoView);
		return resources;
	}

	[Fact]
	public void WithAnalyticsOnTheInclusionScoreEventsReachTheProviderAndWithItOffNoneDo()
	{
		// Events from earlier tests stay in the list, so only the events after this count belong
		// to this test.
		int before = Analytics.sentEvents.Count;
		GameHarness.BootGame();
		MainMenuTests.startNewGame();
		// With the shipped settings, a whole new game sends no events.
		Assert.Equal(before, Analytics.sentEvents.Count);

		string dataDir = GameHarness.NewDataDir();
		// Turns on all three analytics switches in the copied settings.
		resourcesWith(dataDir, "\nsendAnalytics = true\nenable analytics = true\nenable analytics unity = true\n");
		GameHarness.BootGame(dataDir);
		MainMenuTests.startNewGame();
		// Keeps only the inclusion score events sent during the second new game.
		var scores = Analytics.sentEvents.Skip(before).Where(e => e.Key == "LAS").Select(e => e.Value).ToList();
		Assert.NotEmpty(scores);
		Assert.All(scores, data => Assert.False(string.IsNullOrEmpty((string)data["modifier_label"])));
		Assert.All(scores, data => Assert.Equal(TeamController.instance.currentWeek, data["current_week"]));
		// The reported modifier scores must add up to the manager's total, so no score change goes
		// unreported.
		Assert.Equal(LASManager.instance.scoreTotal(), scores.Sum(data => (int)data["modifier_score"]));
		// The starters' hiring bias by their own traits: sexuality, then cis or out, then gender and style (05_athletes.txt).
		string micro = "micro negative", direct = "direct positive", forceful = "forceful positive";
		Assert.Equal(new[] { micro, micro, micro, direct, direct, forceful, direct, direct, forceful, direct, micro, forceful, micro, micro, forceful },
			scores.Where(data => (string)data["event_type"] == "Hiring Bias").Select(data => (string)data["modifier_label"]));
		Assert.Empty(errors);
	}

	[Fact]
	public void ADemoRunHidesLoadOptionsAndTheEditorAndSavesNothing()
	{
		string dataDir = GameHarness.NewDataDir();
		// The replacement view switches the demo version on.
		resourcesWith(dataDir, "", "DemoController\n  + DemoController\n    isDemoVersion = true\n");
		GameHarness.BootGame(dataDir);
		Assert.Null(GameObject.Find("MenuController/MainMenuPanel/Buttons/LoadGame"));
		Assert.Null(GameObject.Find("MenuController/MainMenuPanel/Buttons/Options"));
		MainMenuTests.startNewGame();
		MenuController.showUI("SystemPanel");
		PlayerLoop.RunFor(0.5f);
		Assert.Null(GameObject.Find("MenuController/SystemPanel/EditorButton"));
		// Ends the run; the next boot shows whether anything was saved.
		PlayerLoop.Shutdown();

		GameHarness.BootGame(dataDir);
		Assert.False(GameSaveController.instance.areThereSavesToLoad());
		Assert.Empty(errors);
	}

	[Fact]
	public void WithAutoTestingOnTheGamePlaysItselfFromTheMenuToTheHomeBaseAndBackFromItsPanelsWithoutAnError()
	{
		GameHarness.BootGame();
		// Set after the boot completes, so the game starts playing itself from the main menu.
		EnvironmentController.addEnvironmentValueForKey("autoTestingMode", "true");
		UnityEngine.Random.InitState(1);
		var shown = new List<string>();
		var backFrom = new List<string>();
		// Replaces the base class's sink for this test while still collecting errors; Dispose
		// later restores the original sink.
		Debug.Sink = (type, text) => {
			if (type == LogType.Error || type == LogType.Exception) errors.Add(text);
			// Substring(25) drops the 25-character prefix "[MenuController] Showing ", leaving the
			// panel name.
			if (text.StartsWith("[MenuController] Showing ")) shown.Add(text.Substring(25));
			// Records which panel was on top at the moment the autotester pressed Back.
			if (text == "[AutotestTask] Pressing Back") backFrom.Add(MenuController.instance.topPanel().panelName);
		};
		// Gives the autotester up to 240 s of play to reach the home base.
		for (int i = 0; i < 240 && !MenuController.panelIsShowing("HomeBase"); i++) PlayerLoop.RunFor(1f);
		Assert.Contains("LogoPanel", shown);
		Assert.True(MenuController.panelIsShowing("HomeBase"));

		// From the home base it opens Team or Fixtures and leaves it by the top bar's Back.
		for (int i = 0; i < 18000 && !backFrom.Contains("TeamSummaryPanel") && !backFrom.Contains("FixturesPanel"); i++) PlayerLoop.RunFrame();
		// The last Back must have come from Team or Fixtures, and the home base must be on top
		// again.
		Assert.Contains(backFrom.LastOrDefault(), new[] { "TeamSummaryPanel", "FixturesPanel" });
		Assert.Equal("HomeBase", MenuController.instance.topPanel().panelName);
		Assert.Empty(errors);
	}

	[Fact]
	public void TeamCardsMadeWithoutTheirOptionalPortraitPartsShowTheSquadAndTheEmptySlots()
	{
		// Rewrites the team summary view in a fresh copy so that three optional card parts are set
		// to none.
		string view = Path.Combine(GameHarness.CopyShippedResources(GameHarness.NewDataDir()), "Views", "TeamSummaryPanel.view");
		// The team summary's cards without the image above the mask, the lane background and the name label.
		File.WriteAllText(view, File.ReadAllText(view).Replace("avatarAboveMask = @squad/card/portrait/avatar", "avatarAboveMask = none")
			.Replace("cardBackground = @squad/card/portrait/background", "cardBackground = none").Replace("nameLabel = @squad/card/portrait/name", "nameLabel = none"));
		GameHarness.StartAtHome();
		GameHarness.Click("Team");
		var lanes = GameObject.Find("MenuController/TeamSummaryPanel").GetComponentsInChildren<AthletePortraitCardDisplay>().Select(card => card.laneLabel.text);
		// The cards still label the five lanes and the two alternates in order.
		Assert.Equal(new[] { "TOP", "MID", "BOTTOM", "SUPPORT", "ROAM", "ALTERNATE 1", "ALTERNATE 2" }, lanes);
		Assert.Empty(errors);
	}
}
