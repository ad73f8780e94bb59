/*
 * Drives the narrative features through the running game, starting from the home base or a fresh
 * boot. It covers a two-athlete chat event and its chosen option, jumps and includes across files
 * of parsed narrative text, helpful and harmful event rolls, a narrative with nothing to show, and
 * a tutorial asked for again after being stopped. Each test advances the game with PlayerLoop and
 * then checks panels, athlete tags, cash or the score total. Most tests end by asserting that the
 * inherited errors collection is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Narrative events in the team chat, their outcomes, and the narrative command language.</summary>
public class NarrativeTests : ErrorCollectingTests
{
    [Fact]
    public void AnEventOnTwoAthletesShowsTheirNamesAndTheChosenOptionAppliesItsTagsCashAndInclusionScore()
    {
        GameHarness.StartAtHome();
        Athlete instigator = TeamController.instance.currentRoster()[0], recipient = TeamController.instance.currentRoster()[1];
        NarrativeEventManager.instance.preprocessEvents();
        // Cash and score total are read before the event runs, so the checks after the click
        // measure only what the chosen option changed.
        int cash = TeamController.instance.cash, score = LASManager.instance.scoreTotal();

        // The first roster athlete is passed as the instigator and the second as the recipient,
        // and the asserted texts follow that order.
        NarrativeEventManager.instance.events.First(e => e.narrativeId == "pep_talk").runEvent(instigator, recipient);
        // One second of play gives the team chat panel time to build its Text children before they
        // are read.
        PlayerLoop.RunFor(1f);
        var texts = GameObject.Find("MenuController/teamChatPanel").GetComponentsInChildren<Text>().Select(t => t.text).ToList();
        Assert.Contains(instigator.conjurerName.ToUpper(), texts);
        // The recipient's name appears title-cased inside the message line, while the instigator's
        // name appears on its own line in upper case.
        Assert.Contains("Hey " + NarrativeController.toTitleCase(recipient.conjurerName) + ", you played really well out there.", texts);

        GameHarness.Click("ChatOption1");
        Assert.False(MenuController.panelIsShowing("teamChatPanel"));
        Assert.True(instigator.hasTag("teamplayer") && recipient.hasTag("teamplayer"));
        Assert.Equal(cash - 100, TeamController.instance.cash);
        // The score total is expected to rise by exactly 1 + 4 = 5 over the value read before the
        // event.
        Assert.Equal(score + 1 + 4, LASManager.instance.scoreTotal());
        Assert.Empty(errors);
    }

    [Fact]
    public void AFileSectionJumpAndIncludeReachTheOtherFilesSection()
    {
        GameHarness.BootGame();
        // File "first" has a start section that jumps to section middle of file "second", and that
        // section includes the tail section of file "first" back again.
        NarrativeController.instance.parseFlatNarrativeFile("file: first\n:: start\n{jump:second:middle}\n:: tail\nthe end.\nfile: second\n:: middle\nReached {include:first:tail}\n");

        NarrativeSection shown = NarrativeController.processNarrative(NarrativeController.instance.sectionWithIDs("start", "first"));
        // The key joins the file ID and the section ID with an underscore, so the jump from start
        // ends on "second_middle".
        Assert.Equal("second_middle", shown.sectionKey);
        // The include tag is replaced by the tail's text "the end.", which yields "Reached the
        // end." once Trim drops the surrounding whitespace.
        Assert.Equal("Reached the end.", shown.contentAsString().Trim());
    }

    [Fact]
    public void ARollOnTheTopOfAnAthletesBandRunsThatAthletesEvent()
    {
        GameHarness.StartAtHome();
        TimeController.instance.gamePaused = true;
        // Each athlete's helpful band is one point wide (wellbeing 1, no positive attitude), so a roll that lands on an athlete lands on its band's top.
        foreach (Athlete athlete in TeamController.instance.currentRoster()) athlete.setStat("wellbeing", 1);

        // The loop makes at most ten rolls and stops as soon as a roll brings up the team chat
        // panel.
        for (int roll = 0; roll < 10 && !MenuController.panelIsShowing("teamChatPanel"); roll++)
        {
            NarrativeEventManager.instance.setupEventRoll();
            NarrativeEventManager.instance.rollHelpfulEvent(true);
            PlayerLoop.RunFor(1f);
        }
        Assert.True(MenuController.panelIsShowing("teamChatPanel"));
        Assert.Empty(errors);
    }

    [Fact]
    public void AnEventWithSeveralRecipientsFindsOneWhenTheInstigatorsRelationsAreAllAtTheEnd()
    {
        GameHarness.StartAtHome();
        TimeController.instance.gamePaused = true;
        var manager = NarrativeEventManager.instance;
        var roster = TeamController.instance.currentRoster();
        // The first athlete alone has points, so it is the instigator of every roll; every other athlete can receive.
        foreach (Athlete athlete in roster) { athlete.setStat("wellbeing", 0); athlete.setStat("distress", 0); }
        roster[0].setStat("wellbeing", 5);
        roster[0].setStat("distress", 5);
        // This event is made to require a recipient, so it too must find one among the tied
        // relations.
        manager.events.First(e => e.narrativeId == "locker_room_blowup").requiresRecipient = true;
        // A fixed seed makes the 120 rolls come out the same on every run.
        UnityEngine.Random.InitState(40);

        // A helpful event goes to the athlete liked most, a harmful one to the athlete liked least: with every relation
        // at -100 or at 100, each recipient is a tie.
        foreach (float relation in new[] { -100f, 100f })
        {
            var stats = roster[0].getStats();
            // Only the first athlete's stats whose ID starts with "athlete_" are overwritten,
            // which leaves its wellbeing and distress points untouched.
            for (int i = 0; i < stats.Count; i++) if (stats[i].statID.StartsWith("athlete_")) stats[i].statValue = relation;
            for (int roll = 0; roll < 60; roll++)
            {
                // The week's narratives are cleared before every roll, so events already run in
                // earlier rolls still take part.
                manager.clearNarrativesThisWeek();
                manager.setupEventRoll();
                // With all relations at -100, helpful rolls are made, and with all at 100, harmful
                // ones, so each roll picks its recipient from an all-way tie.
                if (relation < 0) manager.rollHelpfulEvent(true); else manager.rollHarmfulEvent(true);
            }
        }
        // The test fails only if picking a recipient logs an error; it does not check which
        // athlete was chosen.
        Assert.Empty(errors);
    }

    [Fact]
    public void ANarrativeWhoseEntryHasNothingToShowCompletesAtOnceAndLeavesTheClockRunning()
    {
        GameHarness.StartAtHome();
        NarrativeController.instance.parseFlatNarrativeFile("file: quiet\n:: notice\nentry: true\nstyle: narrative\nThe house is quiet today.\n");
        bool completed = false;

        // The callback records completion; the assertions then check that no panel took over and
        // that the clock was not paused.
        NarrativeController.showNarrative("notice", "quiet", () => completed = true);
        PlayerLoop.RunFor(1f);
        Assert.True(completed);
        Assert.False(TimeController.instance.gamePaused);
        Assert.Equal("HomeBase", MenuController.instance.topPanel().panelName);
        Assert.Empty(errors);
    }

    [Fact]
    public void ATutorialStoppedWhileItWaitsShowsWhenItIsAskedForAgain()
    {
        GameHarness.StartAtHome();
        var tutorials = TutorialNarrativeController.instance;
        // The tutorial is scheduled five seconds ahead and stopped at once, before it can show.
        tutorials.kickOffNarrativeInTime(5f, "tute_intro_other_screens", "intro_other_screens_upgrades");
        // What quitting to the menu does.
        tutorials.killTutorialEvents();

        // A 0.1-second delay followed by one second of play is enough for this second request to
        // show the narrative panel.
        tutorials.kickOffNarrativeInTime(0.1f, "tute_intro_other_screens", "intro_other_screens_upgrades");
        PlayerLoop.RunFor(1f);
        Assert.True(MenuController.panelIsShowing("narrativePanel"));
        Assert.Empty(errors);
    }
}
