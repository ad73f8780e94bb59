/*
 * Holds one named stat with a baseline and current value, built either from an ID and baseline or
 * from a delimited text record.
 */
using UnityEngine;

public class AthleteStat {

    public string statID = "none";
    public float statBaseline;
    public float statValue;

    public AthleteStat(string theID, float baseline) {
        statID = theID;
        statBaseline = baseline;
        statValue = baseline;
    }
    
    public AthleteStat(string raw, char delimiter) {
        if (raw == null) { return; }
        string[] split = raw.Split(delimiter);
        // A null input or a record without exactly three fields leaves the defaults: ID "none" and
        // both values 0.
        if (split.Length != 3) { return; }

        statID = split[0];
        statBaseline = MathfExtensions.parseFloat(split[1], 0);
        statValue = MathfExtensions.parseFloat(split[2], 0);
    }

    public int getBaselineAsInt() {
        return (int)statBaseline;
    }

    public int getValueAsInt() {
        return (int)statValue;
    }
}
