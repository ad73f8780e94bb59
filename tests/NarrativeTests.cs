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
        int cash = TeamController.instance.cash, score = LASManager.instance.scoreTotal();

        NarrativeEventManager.instance.events.First(e => e.narrativeId == "pep_talk").runEvent(instigator, recipient);
        PlayerLoop.RunFor(1f);
        var texts = GameObject.Find("MenuController/teamChatPanel").GetComponentsInChildren<Text>().Select(t => t.text).ToList();
        Assert.Contains(instigator.conjurerName.ToUpper(), texts);
        Assert.Contains("Hey " + NarrativeController.toTitleCase(recipient.conjurerName) + ", you played really well out there.", texts);

        GameHarness.Click("ChatOption1");
        Assert.False(MenuController.panelIsShowing("teamChatPanel"));
        Assert.True(instigator.hasTag("teamplayer") && recipient.hasTag("teamplayer"));
        Assert.Equal(cash - 100, TeamController.instance.cash);
        Assert.Equal(score + 1 + 4, LASManager.instance.scoreTotal());
        Assert.Empty(errors);
    }

    [Fact]
    public void AFileSectionJumpAndIncludeReachTheOtherFilesSection()
    {
        GameHarness.BootGame();
        NarrativeController.instance.parseFlatNarrativeFile("file: first\n:: start\n{jump:second:middle}\n:: tail\nthe end.\nfile: second\n:: middle\nReached {include:first:tail}\n");

        NarrativeSection shown = NarrativeController.processNarrative(NarrativeController.instance.sectionWithIDs("start", "first"));
        Assert.Equal("second_middle", shown.sectionKey);
        Assert.Equal("Reached the end.", shown.contentAsString().Trim());
    }
}
