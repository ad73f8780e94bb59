/*
 * Loads champion definitions from defineChampion commands and serves lookups by key, weighted
 * random picks by class, per-level stat gains and tooltip colors. Each champion is given a curve
 * set when it is defined: the custom set whose key matches its own, otherwise its class's default
 * set. ChampionScalingCurves maps a stat to one AnimationCurve and turns the difference between
 * consecutive levels into an integer gain, unless fudgeScaling on the manager replaces the gain
 * with a random value. Tooltip color lookups are built from inspector lists during bootstrap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A curve set for one champion key or one class default. Each curve is read as level in,
/// cumulative stat value out.
/// </summary>
[Serializable]
public class ChampionScalingCurves
{
    [Header("Leave blank for champion class default curves")]
    public string championKey;
    public AnimationCurve damage;
    public AnimationCurve toughness;
    public AnimationCurve mobility;
    public AnimationCurve support;
    public AnimationCurve control;
    public AnimationCurve objectives;

    /// <summary>
    /// Returns null for any stat outside the six listed, which StatGainForLevel turns into a gain
    /// of 0.
    /// </summary>
    public AnimationCurve CurveForStat(ChampionStat stat)
    {
        switch (stat)
        {
            case ChampionStat.Damage:
                return damage;
            case ChampionStat.MaxToughness:
                return toughness;
            case ChampionStat.Mobility:
                return mobility;
            case ChampionStat.Control:
                return control;
            case ChampionStat.Support:
                return support;
            case ChampionStat.Objectives:
                return objectives;
        }

        return null;
    }

    /// <summary>
    /// The gain is the rounded curve value at level minus the rounded value at level - 1, so values
    /// of 10.4 and 8.6 give 10 - 9 = 1. With total set it subtracts 1 instead, so the same curve
    /// gives 9.
    /// </summary>
    public int StatGainForLevel(ChampionStat stat, int level, bool total = false)
    {
        // Int Random.Range excludes the upper bound, so level 6 gives 0 to 2, and levels 0 and 1
        // give 0.
        if (ChampionManager.instance.fudgeScaling)
        {
            return UnityEngine.Random.Range(0, level / 2);
        }

        AnimationCurve curve = CurveForStat(stat);
        if (curve == null) return 0;

        return Mathf.RoundToInt(curve.Evaluate(level)) - Mathf.RoundToInt(total ? 1 : curve.Evaluate(level-1));
    }
}

[Serializable]
public class Champion
{
    public string key;
    public int weight;
    public ChampionClass championClass;
    public int damage;
    public int toughness;
    public int mobility;
    public int support;
    public int control;
    public int objectives;

    public string perk_0;
    public string perk_1;
    public string perk_2;
    public string perk_3;
    public string perk_4;

    /// <summary>
    /// Internal, so Unity doesn't serialize it; defineChampion fills it at runtime.
    /// </summary>
    internal ChampionScalingCurves scaling;

    /// <summary>
    /// perk_0 is always included, and each threshold reached adds the next perk, so a lane skill of
    /// 75 gives perks 0, 1 and 2.
    /// </summary>
    public List<string> availablePerks(int laneSkill)
    {
        List<string> perks = new List<string>();

        perks.Add(perk_0);

        if(laneSkill >= 60)
        {
            perks.Add(perk_1);
        }

        if (laneSkill >= 70)
        {
            perks.Add(perk_2);
        }

        if (laneSkill >= 80)
        {
            perks.Add(perk_3);
        }

        if (laneSkill >= 90)
        {
            perks.Add(perk_4);
        }

        return perks;
    }

    public string getName() { return LocalizationController.stringForKey(key); }
}

[Serializable]
public class ChampionColors
{
    public string championKey;
    public Color championColor;
}

[Serializable]
public class LaneColors
{
    public AthleteLane theLane;
    public Color laneColor;
}

public class ChampionManager : SingletonMono<ChampionManager>, IBootable
{
    public ChampionScalingCurves fighterScaling;
    public ChampionScalingCurves carryScaling;
    public ChampionScalingCurves supportScaling;
    public ChampionScalingCurves tankScaling;

    public List<ChampionScalingCurves> scalingForChampionsByKey;

    public bool fudgeScaling;

    [Header("Tooltips")]
    public Color defaultTooltipColor;
    public List<ChampionColors> championTooltipColors;
    public List<LaneColors> laneTooltipColors;

    /// <summary>
    /// Exact, case-sensitive keys; fastChampionClassParse maps anything else to fighter.
    /// </summary>
    private static Dictionary<string, ChampionClass> championClassParse = new Dictionary<string, ChampionClass>()
    {
        { "fighter", ChampionClass.fighter },
        { "carry", ChampionClass.carry },
        { "support", ChampionClass.support },
        { "tank", ChampionClass.tank }
    };

    /// <summary>
    /// Case-insensitive, so tooltip colors match champion keys written in any case.
    /// </summary>
    private Dictionary<string, Color> championColorMappings = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase);
    private Dictionary<AthleteLane, Color> laneColorMappings = new Dictionary<AthleteLane, Color>();
    private List<Champion> champions = new List<Champion>();

    /// <summary>
    /// The color lookups are cleared and refilled from the inspector lists after completion is
    /// invoked. If a key repeats, the last list entry wins.
    /// </summary>
    public void bootstrap(Action completion)
    {
        // Register commands
        CommandDispatch.dispatcher.registerFunction("defineChampion", defineChampion);

        // tell any listeners we are done
        completion();

        // setup staic lookups
        championColorMappings.Clear();
        for (var i = 0; i < championTooltipColors.Count; i++)
        {
            championColorMappings[championTooltipColors[i].championKey] = championTooltipColors[i].championColor;
        }
        laneColorMappings.Clear();
        for (var i = 0; i < laneTooltipColors.Count; i++)
        {
            laneColorMappings[laneTooltipColors[i].theLane] = laneTooltipColors[i].laneColor;
        }
    }

    public bool shouldCallBootstrapDidComplete()
    {
        return false;
    }

    public void bootstrapDidComplete(Action completion)
    {
        // tell all objecst listening that our bootstrapping is finished
        completion();
    }

    /// <summary>
    /// Reads a fixed-column row in arguments 1 to 14: key, weight, class, the six base stats, then
    /// five perk keys.
    /// </summary>
    void defineChampion(Command theCommand)
    {
        Champion champ = new Champion();
        champ.key = theCommand[1];
        champ.weight = theCommand.intForArg(2);
        champ.championClass = fastChampionClassParse(theCommand[3]);

        champ.damage = theCommand.intForArg(4);
        champ.toughness = theCommand.intForArg(5);
        champ.mobility = theCommand.intForArg(6);

        champ.support = theCommand.intForArg(7);
        champ.control = theCommand.intForArg(8);
        champ.objectives = theCommand.intForArg(9);

        champ.perk_0 = theCommand[10];
        champ.perk_1 = theCommand[11];
        champ.perk_2 = theCommand[12];
        champ.perk_3 = theCommand[13];
        champ.perk_4 = theCommand[14];

        // There is no break, so the last matching custom set wins. The curve key is lowercased but
        // the champion key is not, so only a lower-case champion key can match.
        foreach (ChampionScalingCurves curve in scalingForChampionsByKey)
        {
            if (curve.championKey.ToLower() == champ.key)
            {
                champ.scaling = curve;

                MDebug.LogSeaFoam($"Champion '{champ.key}' using custom curves");
            }
        }

        // Falls back to the class default set when no custom set matched.
        if (champ.scaling == null)
        {
            switch (champ.championClass)
            {
                case ChampionClass.fighter:
                    champ.scaling = fighterScaling;
                    break;
                case ChampionClass.carry:
                    champ.scaling = carryScaling;
                    break;
                case ChampionClass.support:
                    champ.scaling = supportScaling;
                    break;
                case ChampionClass.tank:
                    champ.scaling = tankScaling;
                    break;
            }
        }

        champions.Add(champ);
    }

    public static ChampionClass fastChampionClassParse(string raw)
    {
        ChampionClass cls;

        if (championClassParse.TryGetValue(raw, out cls))
        {
            return cls;
        }

        return ChampionClass.fighter;
    }

    /// <summary>
    /// A weighted draw in which each champion of the class enters the table with its own weight.
    /// </summary>
    public Champion getChampionForClass(ChampionClass champClass)
    {
        GenericLootDropTable dropTable = new GenericLootDropTable();

        for (int i = 0; i < champions.Count; i++)
        {
            if (champions[i].championClass == champClass)
            {
                dropTable.addEntry(champions[i], champions[i].weight);
            }
        }

        return (Champion)dropTable.dropLoot();
    }

    /// <summary>
    /// Exact, case-sensitive key match; logs and returns null if nothing matches.
    /// </summary>
    public Champion championForKey(string key)
    {
        for (int i = 0; i < champions.Count; i++)
        {
            if(key == champions[i].key)
            {
                return champions[i];
            }
        }

        MDebug.LogError("Couldn't find a champion that fits " + key);
        MDebug.LogCarnation("There are this many champions " + champions.Count);
        return null;
    }

    public Color getColorForTooltip(Champion champion)
    {
        if (championColorMappings.ContainsKey(champion.key))
        {
            return championColorMappings[champion.key];
        }
        return defaultTooltipColor;
    }

    public Color getColorForTooltip(AthleteLane lane)
    {
        if (laneColorMappings.ContainsKey(lane))
        {
            return laneColorMappings[lane];
        }
        return defaultTooltipColor;
    }
}
