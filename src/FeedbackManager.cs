/*
 * Spawns floating feedback on athletes: stat-change icons, money amounts and lasting status icons.
 * Icon art and colours come from the serialized statusIcons and statIcons lists. The value bands
 * that choose distress and wellbeing icon keys come from script commands registered in bootstrap.
 * Spawned status icons are tracked in statusIconsSpawned, which blocks a second icon with the same
 * key on the same athlete. killStatusIcon tells matching icons to shrink, and
 * removeStatusIconFromList takes them out of tracking. Stat and money feedback posts
 * UpdateTeamTrainingStatsUINotification after spawning.
 */
using System.Collections.Generic;
using UnityEngine;
using SVGImporter;

/// <summary>
/// Set up in the inspector and matched by key. replaceColor is passed to the status UI along with
/// the rest of the entry through setup.
/// </summary>
[System.Serializable]
public class StatusIcon
{
    public string key;
    public SVGAsset icon;
    public Color color;
    public bool replaceColor;
}

[System.Serializable]
public class StatIcon
{
    public string key;
    public SVGAsset icon;
    public Color color;
}

/// <summary>
/// A band whose bounds are both inclusive, built from a define command and mapped to an icon key.
/// </summary>
public class StatusIconParameters
{
    public string iconKey;
    public float lowerChangeValue;
    public float upperChangeValue;
}

public class FeedbackManager : SingletonMono<FeedbackManager>, IBootable
{
    public List<StatusIcon> statusIcons;
    public List<StatIcon> statIcons;

    public Color moneyFeedbackColor;
    public StatFeedbackUI statObjectToSpawn;
    public StatusIconFeedbackUI statusObjectToSpawn;

    /// <summary>
    /// An icon stays in this list until removeStatusIconFromList is called for it. While it is
    /// listed, another icon with the same athlete and key cannot be spawned.
    /// </summary>
    List<StatusIconFeedbackUI> statusIconsSpawned = new List<StatusIconFeedbackUI>();

    List<StatusIconParameters> distressStatusIconParameters = new List<StatusIconParameters>();
    List<StatusIconParameters> wellbeingStatusIconParameters = new List<StatusIconParameters>();

    public void bootstrap(System.Action completion)
    {
        CommandDispatch.dispatcher.registerFunction("defineDistressStatusIcon", defineDistressStatusIcon);
        CommandDispatch.dispatcher.registerFunction("defineWellbeingStatusIcon", defineWellbeingStatusIcon);

        completion();
    }

    /// <summary>
    /// Returns false, so bootstrapDidComplete here does nothing except call completion.
    /// </summary>
    public bool shouldCallBootstrapDidComplete()
    {
        return false;
    }

    public void bootstrapDidComplete(System.Action completion)
    {
        completion();
    }

    /// <summary>
    /// Arguments are read from index 1 in this order: icon key, lower bound, upper bound. The
    /// wellbeing handler below uses the same layout.
    /// </summary>
    void defineDistressStatusIcon(Command theCommand)
    {
        StatusIconParameters statusIcon = new StatusIconParameters();
        int argIndex = 1;
        statusIcon.iconKey = theCommand[argIndex++];
        statusIcon.lowerChangeValue = theCommand.floatForArg(argIndex++);
        statusIcon.upperChangeValue = theCommand.floatForArg(argIndex++);
        distressStatusIconParameters.Add(statusIcon);
    }

    void defineWellbeingStatusIcon(Command theCommand)
    {
        StatusIconParameters statusIcon = new StatusIconParameters();
        int argIndex = 1;
        statusIcon.iconKey = theCommand[argIndex++];
        statusIcon.lowerChangeValue = theCommand.floatForArg(argIndex++);
        statusIcon.upperChangeValue = theCommand.floatForArg(argIndex++);
        wellbeingStatusIconParameters.Add(statusIcon);
    }

    /// <summary>
    /// Returns the first entry with an equal key, or null. showStatusIcon spawns nothing on null.
    /// </summary>
    public StatusIcon getStatusIconForKey(string key)
    {
        for(int i = 0; i < statusIcons.Count; i++)
        {
            if(statusIcons[i].key == key)
            {
                return statusIcons[i];
            }
        }
        return null;
    }

    public StatIcon getStatIconForStatId(string statId)
    {
        for(int i = 0; i < statIcons.Count; i++)
        {
            if(statIcons[i].key == statId)
            {
                return statIcons[i];
            }
        }
        return null;
    }

    /// <summary>
    /// When the stat has no entry, this returns white rather than null, so callers always get a
    /// usable colour.
    /// </summary>
    public Color getColorForStatId(string statId)
    {
        for (int i = 0; i < statIcons.Count; i++)
        {
            if (statIcons[i].key == statId)
            {
                return statIcons[i].color;
            }
        }
        return Color.white;
    }

    /// <summary>
    /// The loop never breaks, so when bands overlap the last matching band defined wins. For
    /// example, with bands A [0,5] and B [5,10], a value of 5 returns B's key. An empty string
    /// means no band matched.
    /// </summary>
    public string getDistressStatusIconKey(float changeValue)
    {
        string toReturn = string.Empty;
        for(int i = 0; i < distressStatusIconParameters.Count; i++)
        {
            if(changeValue >= distressStatusIconParameters[i].lowerChangeValue && changeValue <= distressStatusIconParameters[i].upperChangeValue)
            {
                toReturn = distressStatusIconParameters[i].iconKey;
            }
        }
        return toReturn;
    }

    public string getWellbeingStatusIconKey(float changeValue)
    {
        string toReturn = string.Empty;
        for (int i = 0; i < wellbeingStatusIconParameters.Count; i++)
        {
            if (changeValue >= wellbeingStatusIconParameters[i].lowerChangeValue && changeValue <= wellbeingStatusIconParameters[i].upperChangeValue)
            {
                toReturn = wellbeingStatusIconParameters[i].iconKey;
            }
        }
        return toReturn;
    }

    /// <summary>
    /// Works like showStatIcon but calls showMinus(true) before activating the object. A stat with
    /// no icon entry spawns nothing and posts no notification.
    /// </summary>
    public void showDecreasedStatIcon(Transform athleteParent, string stat, bool maxed)
    {
        StatIcon icon = getStatIconForStatId(stat);
        if(icon != null)
        {
            StatFeedbackUI toSpawn = Instantiate(statObjectToSpawn, athleteParent);
            // Zeroing the local position and rotation places the feedback at the parent's origin,
            // whatever the prefab's own transform holds.
            toSpawn.transform.localPosition = Vector3.zero;
            toSpawn.transform.localEulerAngles = Vector3.zero;
            toSpawn.showMinus(true);
            toSpawn.gameObject.SetActive(true);
            toSpawn.setup(icon, maxed);

            NotificationServer.instance.postNotification("UpdateTeamTrainingStatsUINotification");
        }

    }

    public void showStatIcon(Transform athleteParent, string stat, bool maxed)
    {
        StatIcon icon = getStatIconForStatId(stat);
        if (icon != null)
        {
            StatFeedbackUI toSpawn = Instantiate(statObjectToSpawn, athleteParent);
            toSpawn.transform.localPosition = Vector3.zero;
            toSpawn.transform.localEulerAngles = Vector3.zero;
            toSpawn.gameObject.SetActive(true);
            toSpawn.setup(icon, maxed);

            NotificationServer.instance.postNotification("UpdateTeamTrainingStatsUINotification");
        }
    }

    /// <summary>
    /// Always spawns, whatever the stat, and shows the amount in moneyFeedbackColor through
    /// setupMoney instead of an icon.
    /// </summary>
    public void showMoneyFeedback(Transform athleteParent, string stat, bool maxed, int amount)
    {
        StatFeedbackUI toSpawn = Instantiate(statObjectToSpawn, athleteParent);
        toSpawn.transform.localPosition = Vector3.zero;
        toSpawn.transform.localEulerAngles = Vector3.zero;
        toSpawn.gameObject.SetActive(true);
        toSpawn.setupMoney(amount, moneyFeedbackColor);

        NotificationServer.instance.postNotification("UpdateTeamTrainingStatsUINotification");
    }

    /// <summary>
    /// Returns without spawning when the figure or its athlete is missing, when that athlete
    /// already shows this key, or when the key has no StatusIcon entry. Only icons that are
    /// actually spawned are added to tracking.
    /// </summary>
    public void showStatusIcon(string statusIconKey, AthleteFigure athleteFigure, bool isTemporaryStatus = false, string tooltipHeaderKey = null, string tooltipMessageKey = null)
    {
        if(athleteFigure == null || athleteFigure.currentAthlete == null)
        {
            return;
        }

        if(doesStatusIconAlreadyExist(athleteFigure.currentAthlete, statusIconKey))
        {
            return;
        }

        StatusIcon theIcon = getStatusIconForKey(statusIconKey);
        if (theIcon != null)
        {
            StatusIconFeedbackUI toSpawn = Instantiate(statusObjectToSpawn, athleteFigure.statusDisplayParent);
            toSpawn.transform.localPosition = Vector3.zero;
            toSpawn.transform.localEulerAngles = Vector3.zero;
            toSpawn.gameObject.SetActive(true);
            toSpawn.setup(theIcon, isTemporaryStatus, athleteFigure.currentAthlete, tooltipHeaderKey, tooltipMessageKey);
            statusIconsSpawned.Add(toSpawn);
        }
    }

    /// <summary>
    /// Matches on the athlete's stateID and on the icon key, then calls shrinkAndKill on each
    /// match. The list is not changed here, so entries stay tracked until removeStatusIconFromList
    /// is called.
    /// </summary>
    public void killStatusIcon(int athleteAttachedToId, string iconKey)
    {
        for(int i = 0; i < statusIconsSpawned.Count; i++)
        {
            if(athleteAttachedToId == statusIconsSpawned[i].associatedAthlete.stateID && statusIconsSpawned[i].iconKey == iconKey)
            {
                statusIconsSpawned[i].shrinkAndKill();
            }
        }
    }

    public void removeStatusIconFromList(StatusIconFeedbackUI iconToRemove)
    {
        statusIconsSpawned.Remove(iconToRemove);
    }

    /// <summary>
    /// Compares athletes by reference, whereas killStatusIcon compares stateID values.
    /// </summary>
    bool doesStatusIconAlreadyExist(Athlete athlete, string iconKey)
    {
        for(int i = 0; i < statusIconsSpawned.Count; i++)
        {
            if(athlete == statusIconsSpawned[i].associatedAthlete && iconKey == statusIconsSpawned[i].iconKey)
            {
                return true;
            }
        }
        return false;
    }
}
