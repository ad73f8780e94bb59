/*
 * Holds the setup for generating one athlete: name, headshot, per-stat roll actions, target team
 * and config flags. reassignLaneClassChampion resolves five personality stats from their roll
 * actions into a throwaway Athlete, then asks StatManager for its lane and champion class. The
 * class is written onto the temporary athlete before the champion is looked up from it.
 */
using UnityEngine;
using System.Globalization;

[System.Serializable]
public class AthleteTemplate {

    public string conjurerName;
    public string headshotName;
    public MappedList<StatRollAction> statsToRoll;
    public string teamToAssignTo;

    public AthleteLane lanePosition;
    public ChampionClass championClass;
    public Champion champion;

    public int configID;
    public bool dontAutofillToTeam;

    public void reassignLaneClassChampion() {
        var professionalismRoll = statsToRoll.itemWithKey("professionalism");
        float professionalism = getValue(professionalismRoll);

        var gritRoll = statsToRoll.itemWithKey("grit");
        float grit = getValue(gritRoll);

        var witRoll = statsToRoll.itemWithKey("wit");
        float wit = getValue(witRoll);

        var friendlinessRoll = statsToRoll.itemWithKey("friendliness");
        float friendliness = getValue(friendlinessRoll);

        var physicalityRoll = statsToRoll.itemWithKey("physicality");
        float physicality = getValue(physicalityRoll);

        // Rolls are resolved afresh on every call and the rolled values are not kept, so rollrange
        // stats can give a different lane, class or champion each time.
        Athlete tempAthlete = new Athlete(0);
        tempAthlete.setStat("professionalism", professionalism);
        tempAthlete.setStat("grit", grit);
        tempAthlete.setStat("wit", wit);
        tempAthlete.setStat("friendliness", friendliness);
        tempAthlete.setStat("physicality", physicality);
        lanePosition = StatManager.instance.getLaneForAthlete(tempAthlete);
        championClass = StatManager.instance.getChampionClassForAthlete(tempAthlete);
        tempAthlete.championClass = championClass;
        champion = StatManager.getChampionForAthlete(tempAthlete);
    }

    /// <summary>
    /// Get some numeric value based on a given set up actions
    /// </summary>
    private float getValue(StatRollAction roll) {
        float returnValue = 0f;
        // "assign" matches case-sensitively, "rollrange" case-insensitively, and any other action
        // yields 0. Example: rollrange "3-7" returns a random float between 3 and 7.
        if (roll.action == "assign") {
            returnValue = float.Parse(roll.actionValue, CultureInfo.InvariantCulture);
        } else if (roll.action.ToLower() == "rollrange") {
            var split = roll.actionValue.Split('-');
            if(split.Length < 2) { return 0f;  }
            returnValue = Random.Range(float.Parse(split[0], CultureInfo.InvariantCulture), float.Parse(split[1], CultureInfo.InvariantCulture));
        }
        return returnValue;
    }
}

public class StatRollAction {
    public string action;
    public string actionValue;
}
