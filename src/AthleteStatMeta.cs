/*
 * Holds one stat's metadata read from a Command: ID, tag flag, five tag strings, value range,
 * increment, roll instruction and grouping. A value is rescaled from that range onto 0 to 100 and
 * matched against the StatMetricRanges that StatManager keeps for the stat. The resulting metric
 * selects one of the five tags.
 */
using System.Collections.Generic;
using UnityEngine;

public class AthleteStatMeta {
    public string statID;
    public bool showsAsTag;
    
    public float lowerRangeValue = 0;
    public float upperRangeValue = 0;
    public float increment = 0;

    public string rollCommand;
    public string rollValue;

    public string grouping;

    List<string> englishTagLoc = new List<string>();

    public AthleteStatMeta(Command theCommand) {
        // Argument 0 is skipped. i advances in a fixed order, so the command layout is args 1 to
        // 12: ID, tag flag, five tags, lower, upper, increment, roll, grouping.
        int i = 1;

        //read stat metadata for given command
        statID = theCommand[i++];
        showsAsTag = theCommand.boolForArg(i++);
        englishTagLoc.Add(theCommand[i++]);
        englishTagLoc.Add(theCommand[i++]);
        englishTagLoc.Add(theCommand[i++]);
        englishTagLoc.Add(theCommand[i++]);
        englishTagLoc.Add(theCommand[i++]);

        lowerRangeValue = theCommand.floatForArg(i++);
        upperRangeValue = theCommand.floatForArg(i++);
        increment = theCommand.floatForArg(i++);

        // Example: "rollrange:1-5" gives command rollrange and value 1-5; with no colon only the
        // command is set, and text after a second colon is dropped.
        string[] rollActionsArray = theCommand[i++].Split(':');
        
        if(rollActionsArray.Length > 1) {
            rollCommand = rollActionsArray[0];
            rollValue = rollActionsArray[1];
        }
        else if(rollActionsArray.Length == 1) {
            rollCommand = rollActionsArray[0];
        }
        grouping = theCommand[i++];
    }

    public string tagForMetric(StatMetric metric) {
        
        // Tags are ordered from very negative to very positive.
        if (englishTagLoc.Count != 5) { return null; }

        switch (metric) {
            case StatMetric.veryNegative:
                return englishTagLoc[0];
            case StatMetric.negative:
                return englishTagLoc[1];
            case StatMetric.average:
                return englishTagLoc[2];
            case StatMetric.positive:
                return englishTagLoc[3];
            case StatMetric.veryPositive:
                return englishTagLoc[4];
        }
        return null;
    }


    public StatMetric metricForValue(float value) {
        float percentageValue = MathfExtensions.Map(value, lowerRangeValue, upperRangeValue, 0, 100);
        List<StatMetricRange> metricRanges = StatManager.instance.getStatMetricRangesForStat(statID);
        for (int i = 0; i < metricRanges.Count; i++) {
            if (metricRanges[i].metricIsInRange(percentageValue)) {
                return metricRanges[i].statMetric;
            }
        }
        // The fallback when no range for this stat contains the rescaled value.
        return StatMetric.average;
    }

    public string tagForValue(float value) {
        StatMetric metric = metricForValue(value);
        return tagForMetric(metric);
    }
}
