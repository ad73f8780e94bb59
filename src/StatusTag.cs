using System.Collections.Generic;

public class StatusTag {
    public string tagId;
    public List<AffectedStatCommand> affectedStats;
    /// <summary>
    /// Initialised to empty so an exclusion check works even when config leaves it out.
    /// </summary>
    public List<string> tagExclusions = new List<string>();
    public string showInColumn = string.Empty;
    /// <summary>
    /// affectCommand with affectValue describe one effect, and affectedStats can list more of them.
    /// </summary>
    public string affectCommand;
    public float affectValue;
    public bool isHiddenTag; // type of status tag which would be things like the athletes are injured. Not visible on the same card on screen, but tells our systems to not do certain things (like play a certain number of games), etc...
    public int expires; // number of weeks remaining for this status to persist. -1 means it stays forever.
    public string statusIconKey;
}

// for use with parsing status tags from config
public class AffectedStatCommand {
    public string target;
    public string statAffected;
    public float incrementAmount;
}
