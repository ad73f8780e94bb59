/*
 * Builds upgrade metadata from config commands. UpgradeSlotMeta reads, after the command name, a
 * slot key, a stat-increase list, a stat-decrease list, a localization key and an upgrade key, in
 * that order. UpgradeMeta reads an upgrade key, tier, cost and localization key the same way. Stat
 * lists are comma-separated stat:rate pairs, or the word none for an empty list.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UpgradeStatEffectMeta
{
    public string statAffected;
    public float rateAffected;
}

public class StatChangeChance
{
    public string statId;
    public float baseChance;
    public string traitAffectedBy;
    public float upperChanceModifier;
    public float lowerChanceModifier;
}

public class UpgradeSlotMeta
{
    public string slotKey;
    public string locKey;
    public string upgradeKey;
    public List<UpgradeStatEffectMeta> statIncreases = new List<UpgradeStatEffectMeta>();
    public List<UpgradeStatEffectMeta> statDecreases = new List<UpgradeStatEffectMeta>();

    /// <summary>
    /// The post-increment reads argument 1 first, so the command name in argument 0 is skipped.
    /// </summary>
    public UpgradeSlotMeta(Command theCommand)
    {
        int index = 1;
        slotKey = theCommand[index++];
        defineStatIncreases(theCommand[index++]);
        defineStatDecreases(theCommand[index++]);
        locKey = theCommand[index++];
        upgradeKey = theCommand[index++];
    }

    /// <summary>
    /// Each entry is trimmed and split at the colon, so "speed:0.5, power:2" gives speed at 0.5 and
    /// power at 2, with rates parsed in the invariant culture.
    /// </summary>
    void defineStatIncreases(string data)
    {
        statIncreases = new List<UpgradeStatEffectMeta>();

        // Only the exact, case-sensitive word none gives an empty list.
        if (data == "none")
        {
            //not modifying positive effects
            return;
        }

        string[] statsAffected = data.Split(',');
        for(int i = 0; i < statsAffected.Length; i++)
        {
            statsAffected[i] = statsAffected[i].Trim();

            string[] metaData = statsAffected[i].Split(':');

            UpgradeStatEffectMeta effectMeta = new UpgradeStatEffectMeta();
            effectMeta.statAffected = metaData[0];
            // An entry without a colon has no second part, so this index throws.
            effectMeta.rateAffected = float.Parse(metaData[1], CultureInfo.InvariantCulture);

            statIncreases.Add(effectMeta);
        }  
    }

    void defineStatDecreases(string data)
    {
        statDecreases = new List<UpgradeStatEffectMeta>();

        if (data == "none")
        {
            //not modifying negative effects
            return;
        }

        string[] statsAffected = data.Split(',');
        for (int i = 0; i < statsAffected.Length; i++)
        {
            statsAffected[i] = statsAffected[i].Trim();

            string[] metaData = statsAffected[i].Split(':');

            UpgradeStatEffectMeta effectMeta = new UpgradeStatEffectMeta();
            effectMeta.statAffected = metaData[0];
            effectMeta.rateAffected = float.Parse(metaData[1], CultureInfo.InvariantCulture);

            statDecreases.Add(effectMeta);
        }
    }

    public string localizedDescription()
    {
        return LocalizationController.stringForKey(locKey);
    }
}

public class UpgradeMeta
{
    public string upgradeKey;
    public int tier;
    public int cost;
    public string locKey;

    public UpgradeMeta(Command theCommand)
    {
        int index = 1;
        upgradeKey = theCommand[index++];
        tier = theCommand.intForArg(index++);
        cost = theCommand.intForArg(index++);
        locKey = theCommand[index++];
    }

    public string localizedDescription()
    {
        return LocalizationController.stringForKey(locKey);
    }
}
