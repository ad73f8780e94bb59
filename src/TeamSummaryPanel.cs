/*
 * Fills the team summary screen from the player's current roster: averages of named stats, the
 * best and worst athlete for four of them, a count of athletes near their ego target, and cards
 * for the five lanes and two alternates. Stats are looked up by string key, and every average and
 * extreme is recomputed each time panelWillMoveIn runs. The card objects are built once and reused
 * on later runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

public class TeamSummaryPanel : PanelBuilder
{
    public Text teamHeadspace;
    public Text wellbeing;
    public Text distress;
    public Text preparation;
    public Text averageForm;
    public Text averageEgo;
    public Text optimalEgo;
    public Text averageTeamplay;
    public Text averageRest;
    public Text restInfo;

    public SummaryBox headspace;
    public SummaryBox form;
    public SummaryBox ego;
    public SummaryBox teamplay;

    public SquadCard cardTemplate;
    public RectTransform squadParent;
    public RectTransform subParent;
    List<SquadCard> squadCards;
    List<SquadCard> subCards;

    /// <summary>
    /// Serializable so its six text fields can be assigned in the inspector as part of the panel.
    /// </summary>
    [Serializable]
	public class SummaryBox
	{
        public Text highestFigure;
        public Text highestAthlete;
        public Text highestLane;
        public Text lowestFigure;
        public Text lowestAthlete;
        public Text lowestLane;

        public void fill(string statID, List<Athlete> roster) {
            // MaxBy and MinBy keep the first of tied athletes, so when all values are equal both
            // rows name the same athlete; an empty roster throws from First.
            Athlete highest = roster.MaxBy(athlete => athlete.getStats().itemWithKey(statID).statValue);
            highestFigure.text = posNegStatString(highest.getStats().itemWithKey(statID).statValue);
            highestAthlete.text = highest.conjurerName.ToUpper();
            highestLane.text = highest.lanePosition.ToString().ToUpper();

            Athlete lowest = roster.MinBy(athlete => athlete.getStats().itemWithKey(statID).statValue);
            lowestFigure.text = posNegStatString(lowest.getStats().itemWithKey(statID).statValue);
            lowestAthlete.text = lowest.conjurerName.ToUpper();
            lowestLane.text = lowest.lanePosition.ToString().ToUpper();
        }
    }

    /// <summary>
    /// Rounds to the nearest whole number and adds a plus sign only above zero: 2.6 gives "+3", 0.3
    /// gives "0", -3.2 gives "-3".
    /// </summary>
    public static string posNegStatString(float value) {
        return (Mathf.RoundToInt(value) > 0 ? "+" : string.Empty) + Mathf.RoundToInt(value);
    }

    private static float averageStat(string statID, List<MappedList<AthleteStat>> allStats) {
        // Average throws on an empty roster, so every figure needs at least one athlete.
        return allStats.Average(stats => stats.itemWithKey(statID).statValue);
    }

    private static string averageStatString(string statID, List<MappedList<AthleteStat>> allStats) {
        float average = averageStat(statID, allStats);

        return posNegStatString(average);
    }

    private void panelWillMoveIn()
    {
        List<Athlete> roster = TeamController.instance.currentRoster();

        List<MappedList<AthleteStat>> stats = roster.Select(athlete => athlete.getStats())
                                                    .ToList();

        teamHeadspace.text = averageStatString("headspace", stats);
        wellbeing.text = averageStatString("wellbeing", stats);
        distress.text = averageStatString("distress", stats);
        // Preparation is the mean of the three averages, e.g. form 10, ego -2 and teamplay 4 give
        // 4, shown as "+4".
        float averageStanding = (averageStat("form", stats) + averageStat("ego", stats) + averageStat("teamplay", stats)) / 3;
        preparation.text = posNegStatString(averageStanding);
        averageForm.text = averageStatString("form", stats);
        averageEgo.text = averageStatString("ego", stats);
        averageTeamplay.text = averageStatString("teamplay", stats);
        averageRest.text = averageStatString("rest", stats);

        headspace.fill("headspace", roster);
        form.fill("form", roster);
        ego.fill("ego", roster);
        teamplay.fill("teamplay", roster);

        float egoBuffer = EnvironmentController.floatForKey("egoBuffer");
        // An athlete counts when ego lies within egoBuffer of its own ego greenzone, both ends
        // inclusive: greenzone 50 and buffer 5 accept 45 to 55.
        List<Athlete> optimalEgoAthletes = roster.Where(athlete => athlete.valueForStat("ego") <= athlete.valueForStat("ego greenzone") + egoBuffer &&
                                                                   athlete.valueForStat("ego") >= athlete.valueForStat("ego greenzone") - egoBuffer)
                                                 .ToList();
        optimalEgo.text = optimalEgoAthletes.Count + "/" + roster.Count;

        // The template itself serves as the first squad card and four clones join it under
        // squadParent, making the five used below; two more clones go under subParent. subCards is
        // created in the same branch, so both lists exist after the first run.
        if (squadCards == null) {
            squadCards = new List<SquadCard>();
            squadCards.Add(cardTemplate);
            for (int i = 0; i < 4; i++) {
                squadCards.Add(Instantiate(cardTemplate, squadParent));
            }

            subCards = new List<SquadCard>();
            for (int i = 0; i < 2; i++) {
                subCards.Add(Instantiate(cardTemplate, subParent));
            }
        }

        Team playerTeam = TeamController.instance.playersTeam;
        squadCards[0].setup(AthleteRoster.instance.getAthleteByID(playerTeam.topLane), "TOP", false);
        squadCards[1].setup(AthleteRoster.instance.getAthleteByID(playerTeam.midLane), "MID", false);
        squadCards[2].setup(AthleteRoster.instance.getAthleteByID(playerTeam.bottomLane), "BOTTOM", false);
        squadCards[3].setup(AthleteRoster.instance.getAthleteByID(playerTeam.supportLane), "SUPPORT", false);
        squadCards[4].setup(AthleteRoster.instance.getAthleteByID(playerTeam.roamLane), "ROAM", false);

        List<Athlete> alternates = playerTeam.getAlternates();

        // With one alternate the second card is set up empty; beyond two, only the first two are
        // shown.
        if (alternates.Count > 0) {
            if (alternates.Count < 2) {
                subCards[0].setup(alternates[0], "ALT 1", true);
                subCards[1].setup(null, "ALT 2", true);
            } else {
                subCards[0].setup(alternates[0], "ALT 1", true);
                subCards[1].setup(alternates[1], "ALT 2", true);
            }
        } else {
            subCards[0].setup(null, "ALT 1", true);
            subCards[1].setup(null, "ALT 2", true);
        }
    }
}
