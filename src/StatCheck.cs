using System.Collections.Generic;

/// <summary>
/// statsAffectedBy lists the stat ids that feed into this stat.
/// </summary>
public class StatCheck {
    public string statID;
    public List<string> statsAffectedBy;
    public string actionGrouping; // the actionGroup this attribute belongs to, used in calcuting various sub amounts in gameactionmenu
    public string action; // the type of action this attribute handles. used to calculate the amount of wantsstats / affectns
    public float affectValue; // baseline amount an athlete must have of a stat to have it affect other stats.
}
