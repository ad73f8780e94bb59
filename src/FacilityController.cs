/*
 * Holds facility data defined by script commands: upgrades, upgrade slots and stat-change chances.
 * The handlers are registered in bootstrap and add entries to lists in the order the commands
 * arrive. bootstrapDidComplete then reads the training tick length and the comma-separated upgrade
 * types from environment values. Every lookup scans its list in order and returns the first match.
 * The load, save and unload notifications are passed on to RoomController, which handles room
 * persistence.
 */
using System.Collections.Generic;

public class FacilityController : SingletonMono<FacilityController>, IBootable
{
    public int secondsPerTrainingTick;
    string[] upgradeTypes;
    List<UpgradeSlotMeta> upgradeSlotMetas = new List<UpgradeSlotMeta>();
    List<UpgradeMeta> upgradeMetas = new List<UpgradeMeta>();
    List<StatChangeChance> statChangeChances = new List<StatChangeChance>();

    /// <summary>
    /// The handlers must be registered before completion() runs, because any define command
    /// dispatched before that point has no function to receive it and adds nothing to the lists.
    /// </summary>
    public void bootstrap(System.Action completion)
    {
        CommandDispatch.dispatcher.registerFunction("defineUpgrade", defineUpgrade);
        CommandDispatch.dispatcher.registerFunction("defineUpgradeSlot", defineUpgradeSlot);
        CommandDispatch.dispatcher.registerFunction("defineStatChangeChance", defineStatChangeChance);
        NotificationServer.instance.addObserver(gameObject, "LoadGame", loadState);
        NotificationServer.instance.addObserver(gameObject, "SaveState", saveState);
        NotificationServer.instance.addObserver(gameObject, "UnloadState", unloadState);

        completion();
    }

    public bool shouldCallBootstrapDidComplete()
    {
        return true;
    }

    void loadState()
    {
        RoomController.instance.loadRoom();
    }

    void saveState()
    {
        RoomController.instance.saveRoom();
    }

    void unloadState()
    {
        RoomController.instance.unloadRoom();
    }

    /// <summary>
    /// upgradeTypes stays null until this runs, so getUpgradeTypes returns null before then.
    /// Split(',') does not trim, so "gym, pool" yields "gym" and " pool".
    /// </summary>
    public void bootstrapDidComplete(System.Action completion)
    {
        secondsPerTrainingTick = EnvironmentController.intForKey("gameStatTickTraining");
        string theTypes = EnvironmentController.stringForKey("upgradeTypes");
        upgradeTypes = theTypes.Split(',');

        completion();
    }

    /// <summary>
    /// UpgradeMeta reads its own fields from the command. Duplicates are not checked, so a repeated
    /// key and tier is stored twice, and the tier lookups always return the earlier one.
    /// </summary>
    void defineUpgrade(Command theCommand)
    {
        UpgradeMeta newMeta = new UpgradeMeta(theCommand);
        upgradeMetas.Add(newMeta);
    }

    void defineUpgradeSlot(Command theCommand)
    {
        UpgradeSlotMeta newMeta = new UpgradeSlotMeta(theCommand);
        upgradeSlotMetas.Add(newMeta);
    }

    void defineStatChangeChance(Command theCommand)
    {
        // Arguments are read from index 1 in a fixed order: stat id, base chance, affecting trait,
        // upper modifier, lower modifier. The upper modifier comes before the lower one in the
        // command.
        int argIndex = 1;
        StatChangeChance statChange = new StatChangeChance();
        statChange.statId = theCommand[argIndex++];
        statChange.baseChance = theCommand.floatForArg(argIndex++);
        statChange.traitAffectedBy = theCommand[argIndex++];
        statChange.upperChanceModifier = theCommand.floatForArg(argIndex++);
        statChange.lowerChanceModifier = theCommand.floatForArg(argIndex++);
        statChangeChances.Add(statChange);
    }

    /// <summary>
    /// Builds a new list on each call, holding every tier defined for the key in definition order.
    /// It is empty when the key has no match.
    /// </summary>
    public List<UpgradeMeta> upgradeMetasWithUpgradeKey(string upgradeKey)
    {
        List<UpgradeMeta> theMetas = new List<UpgradeMeta>();
        for(int i = 0; i < upgradeMetas.Count; i++)
        {
            if (upgradeKey == upgradeMetas[i].upgradeKey)
            {
                theMetas.Add(upgradeMetas[i]);
            }
        }
        return theMetas;
    }

    /// <summary>
    /// Matches on both key and tier and returns null when neither matches. upgradeExists uses the
    /// same test but returns a bool.
    /// </summary>
    public UpgradeMeta getUpgradeMetaForTier(string upgradeKey, int tier)
    {
        for (int i = 0; i < upgradeMetas.Count; i++)
        {
            if (upgradeKey == upgradeMetas[i].upgradeKey && tier == upgradeMetas[i].tier)
            {
                return upgradeMetas[i];
            }
        }
        return null;
    }

    public UpgradeSlotMeta GetUpgradeSlotMeta(string slotKey)
    {
        for (int i = 0; i < upgradeSlotMetas.Count; i++)
        {
            if (slotKey == upgradeSlotMetas[i].slotKey)
            {
                return upgradeSlotMetas[i];
            }
        }
        return null;
    }

    public bool upgradeExists(string upgradeKey, int tier)
    {
        for (int i = 0; i < upgradeMetas.Count; i++)
        {
            if (upgradeKey == upgradeMetas[i].upgradeKey && tier == upgradeMetas[i].tier)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the stored array itself, so a caller that changes its elements changes what later
    /// callers see.
    /// </summary>
    public string[] getUpgradeTypes()
    {
        return upgradeTypes;
    }

    /// <summary>
    /// Only the first entry whose statId matches is used. The athlete's rating in the affecting
    /// trait is passed to Map together with that trait's lower and upper range values and the
    /// entry's lower and upper chance modifiers. The result is added to baseChance. When no entry
    /// matches, an error is logged and 0 is returned.
    /// </summary>
    public float getStatChangeChance(string stat, Athlete athlete)
    {
        for (int i = 0; i < statChangeChances.Count; i++)
        {
            if(stat == statChangeChances[i].statId)
            {
                float chance = statChangeChances[i].baseChance;

                float athleteStatRating = athlete.valueForStat(statChangeChances[i].traitAffectedBy);
                AthleteStatMeta athleteStatMeta = StatManager.getStatMeta(statChangeChances[i].traitAffectedBy);
                float traitBonus = athleteStatRating.Map(athleteStatMeta.lowerRangeValue, athleteStatMeta.upperRangeValue, statChangeChances[i].lowerChanceModifier, statChangeChances[i].upperChanceModifier);

                chance += traitBonus;
                return chance;
            }
        }
        MDebug.LogError("Can't find a stat chance for the stat " + stat);
        return 0;
    }

    /// <summary>
    /// 0 athletes gives 0. Counts from 1 to 5 read the environment keys teamplayGains_01 to
    /// teamplayGains_05; for example, 3 reads "teamplayGains_03". Any other count, including 6 or
    /// more and negative numbers, falls to the else branch and returns 1.0.
    /// </summary>
    public float getTeamplayGainsModifier(int numberOfAthletes)
    {
        float modifier = 0;

        if(numberOfAthletes == 0)
        {
            modifier = 0f;
        }
        else if (numberOfAthletes == 1)
        {
            modifier = EnvironmentController.floatForKey("teamplayGains_01");
        }
        else if(numberOfAthletes == 2)
        {
            modifier = EnvironmentController.floatForKey("teamplayGains_02");
        }
        else if (numberOfAthletes == 3)
        {
            modifier = EnvironmentController.floatForKey("teamplayGains_03");
        }
        else if (numberOfAthletes == 4)
        {
            modifier = EnvironmentController.floatForKey("teamplayGains_04");
        }
        else if (numberOfAthletes == 5)
        {
            modifier = EnvironmentController.floatForKey("teamplayGains_05");
        }
        else
        {
            modifier = 1.0f;
        }

        return modifier;
    }
}
