/*
 * Checks that the shipped data and the code agree on the keys they name, and that odd data or a
 * comma-decimal culture still loads as expected. Each test boots the game through GameHarness,
 * then asserts directly and also counts log output: the constructor swaps Debug.Sink for a
 * collector that keeps every entry whose type is not LogType.Log, and Dispose restores the saved
 * sink. xUnit builds a fresh instance for each test and disposes it afterwards, so problems always
 * starts empty and the global sink is put back even when a test fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The shipped data: what one part of it, or the code, names by key exists in another.</summary>
public class DataTests : IDisposable
{
    readonly List<string> problems = new List<string>();
    /// <summary>
    /// The sink in place before this test, read at construction so Dispose can restore it.
    /// </summary>
    readonly Action<LogType, string> sink = Debug.Sink;

    public DataTests() => Debug.Sink = (type, text) => { if (type != LogType.Log) problems.Add(text); };

    public void Dispose() => Debug.Sink = sink;

    /// <summary>The narrative files and sections that the code starts by name.</summary>
    static readonly string[] namedSections =
    {
        "tute_intro_story intro_story", "tute_intro_tournament intro_tournament intro_tournament_win intro_tournament_lose",
        "tute_intro_house intro_house intro_house_superstar", "tute_intro_game_time intro_game_time_day1",
        "tute_intro_other_screens intro_other_screens_upgrades intro_other_screens_athlete_info_screen",
        "tute_intro_money intro_moneyRunOut", "game_end_run_out_of_money run_out_of_money",
        "tute_intro_narrative_events intro_narrative_events intro_narrative_events1",
        "tute_tournament_prep tute_tournament_prep1 tute_tournament_prep2_tide tute_tournament_prep3_towers tute_tournament_prep5_skillshots",
        "game_progress_round_10 round_10", "game_progress_round_16 round_16_rank_top_4 round_16_rank_top_6 round_16_rank_top_8 round_16_rank_top_10",
        "game_progress_round_18 round_18_lose", "game_progress_round_19 round_19_rank_top_6", "game_progress_round_20 round_20_relagation round_20_lose",
        "game_progress_round_21 round_21 round_21_already_in_finals", "game_progress_round_22 round_22 round_22_lose", "game_progress_round_23 round_23",
        "game_progress_round_24 round_24 round_24_lose", "game_progress_round_25 round_25 round_25_lose round_25_win",
    };

    [Fact]
    public void TheBootReadsEveryLineAndTheNamedSectionsEventsAndLabelsExist()
    {
        GameHarness.BootGame();

        foreach (string line in namedSections)
        {
            // The first word is the file id and each later word a section in it;
            // "game_progress_round_18 round_18_lose" checks one section, round_18_lose, looked up
            // as sectionWithIDs("round_18_lose", "game_progress_round_18").
            string[] ids = line.Split(' ');
            // Starts at 1 because ids[0] is the file, not a section.
            for (int i = 1; i < ids.Length; i++)
            {
                NarrativeSection section = NarrativeController.instance.sectionWithIDs(ids[i], ids[0]);
                Assert.True(section != null && section.options.Count > 0, ids[0] + " " + ids[i] + " is missing or has no option to show");
            }
        }
        // Every loaded event must point at an existing section; the trackScore calls assert
        // nothing themselves, and only non-Log entries they leave in problems fail the test at the
        // final Assert.Empty.
        foreach (NarrativeEvent theEvent in NarrativeEventManager.instance.events)
        {
            Assert.NotNull(NarrativeController.instance.sectionWithIDs(theEvent.narrativeId, theEvent.fileId));
            LASManager.instance.trackScore(theEvent.LasModifierForOutcomeOne, "test");
            LASManager.instance.trackScore(theEvent.LasModifierForOutcomeTwo, "test");
        }
        // Six labels, each with " positive" and " negative", make twelve trackScore calls.
        foreach (string label in new[] { "direct", "micro", "forceful", "consuming", "indirect", "internal" })
        {
            LASManager.instance.trackScore(label + " positive", "test");
            LASManager.instance.trackScore(label + " negative", "test");
        }
        Assert.Empty(problems);
    }

    [Fact]
    public void AnAthleteRowWithARejectedEnumCellStillRollsTheRoster()
    {
        string dataDir = GameHarness.NewDataDir();
        string athletes = Path.Combine(GameHarness.CopyShippedResources(dataDir), "Data", "05_athletes.txt");
        // Whatever happens, the finally clears the GAME_RESOURCES_DIR environment variable, so it
        // is not left set for later tests in the same process.
        try
        {
            // Flux's gender cell with a stray pair of colons, which the template rejects.
            File.WriteAllLines(athletes, File.ReadAllLines(athletes).Select(line => line.Contains("\tFlux\t") ? line.Replace("\tmale\t", "\tmale::\t") : line));
            GameHarness.BootGame(dataDir);
            GameSaveController.instance.createNewSave(() => AthleteRoster.instance.generateNewGameData());
            PlayerLoop.RunFor(0.5f);

            List<Athlete> roster = AthleteRoster.instance.getAllAthletes();
            // The expected count is taken from the edited file itself, one athlete per line
            // starting with "defineAthlete" and a tab, so the row with the rejected cell must
            // still produce an athlete.
            Assert.Equal(File.ReadAllLines(athletes).Count(line => line.StartsWith("defineAthlete\t")), roster.Count);
            Athlete flux = roster.Single(athlete => athlete.conjurerName == "Flux");
            Assert.Equal(Sexuality.asexual, flux.getSexuality);
            // Flux's team must still list five athlete ids.
            Assert.Equal(5, LeagueManager.instance.teamForAthlete(flux).athletesOnTeamIds.Count);
            // Exactly two non-Log entries are expected, in order: the first quoting the rejected
            // cell text, the second naming the gender field.
            Assert.Equal(2, problems.Count);
            Assert.Contains("male::", problems[0]);
            Assert.Contains("gender", problems[1]);
        }
        finally { Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", null); }
    }

    /// <summary>The data's decimal points on a machine whose decimal separator is a comma.</summary>
    [Fact]
    public void DataDecimalsReadTheSameUnderACommaDecimalCulture()
    {
        // The current culture is saved and restored in the finally; de-DE uses a comma as its
        // decimal separator.
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            GameHarness.BootGame();
            // Exact float equality: passes only if the data's value parses to the same float as
            // the literal 0.1f.
            Assert.Equal(0.1f, StatManager.instance.getStatusTagMeta("hothead").affectValue);
            // Rolls 1 to 100 through the AttackTeamplay table, skipping rolls with no highlight,
            // and gathers every TeamStatMod command of the highlights found.
            var mods = Enumerable.Range(1, 100).Select(roll => HighlightRolls.instance.HighlightForValue(HighlightTable.AttackTeamplay, roll, out _))
                .Where(highlight => highlight != null).SelectMany(highlight => highlight.commands.OfType<TeamStatMod>());
            // At least one of those mods must multiply by exactly 1.2f.
            Assert.Contains(1.2f, mods.Select(mod => mod.statMultiplication));
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }
}
