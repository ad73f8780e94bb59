/*
 * Serializable data for stats: a colour per metric tag, a metric's band with an inclusive range
 * test and a value mapper, and a modifier that applies over an inclusive range of differences.
 */
using UnityEngine;
using System;

[System.Serializable]
public class TagColouring
{
    public StatMetric metricTag;
    public Color colouring;
}

[System.Serializable]
public class StatMetricRange
{
    public StatMetric statMetric;
    public float lowerRangeLimit;
    public float upperRangeLimit;
    public string statId;
    // this is mapped to the range of a stat
    public bool metricIsInRange(float normalisedValue)
    {
        // Both limits are inclusive, so a value equal to either limit is in range.
        if (normalisedValue >= lowerRangeLimit && normalisedValue <= upperRangeLimit)
            return true;

        return false;
    }

    public float mapValueToMetric(AthleteStatMeta statMeta, float roll)
    {
        // Three remaps: the roll from the stat's range onto 0 to 100, from 0 to 100 onto this
        // metric's limits, then from 0 to 100 back onto the stat's range.
        var normalisedValue = MathfExtensions.Map(roll, statMeta.lowerRangeValue, statMeta.upperRangeValue, 0, 100);
        var mappedMetricValue = MathfExtensions.Map(normalisedValue, 0, 100, this.lowerRangeLimit, this.upperRangeLimit);
        var mappedBackBeforePassingAlongToConvertToStat = MathfExtensions.Map(mappedMetricValue, 0, 100, statMeta.lowerRangeValue, statMeta.upperRangeValue);
        return mappedBackBeforePassingAlongToConvertToStat;
    }
}

public class RelationshipModifier
{
    public float modifier;
    public float differenceLowerRange;
    public float differenceUpperRange;
    public bool isInRange(float value)
    {
        // Inclusive at both ends, like metricIsInRange.
        if(value >= differenceLowerRange && value <= differenceUpperRange)
            return true;

        return false;
    }
}
