using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Handles the events used for tracking an LAS score
/// </summary>
public class LASModifier 
{
    public string label;
    public int score;
    public string grouping;
}

/// <summary>
///  The modifiers used when calculating the headspace modifier
/// </summary>
public class HeadspaceModifiers 
{
    public float upperRange;
    public float lowerRange;
    public string modifierLabel;

    /// <summary>
    /// Both bounds are inclusive, so a value on a shared edge matches whichever range was defined
    /// first.
    /// </summary>
    public bool isInRange(float value)
    {
       if(value <= upperRange && value >= lowerRange)
        {
            return true;
        }

        return false;
    }
}

/// <summary>
/// A class that holds on to the current scores that are being held
/// </summary>
public class ScoreHolder
{
    public string label;
    public string eventType;
    public int currentWeek;
    public float gameHoursPassed;
    private GameStateList statelist;
    public int stateId;
    public bool loggedInAnalytics;

    public ScoreHolder(int scoreIndex)
    {
        stateId = scoreIndex;
        loadState();
    }

    /// <summary>
    /// Field order must match saveState.
    /// </summary>
    public void loadState()
    {
        statelist = new GameStateList("ScoreHolder_" + stateId);

        label = statelist.nextString();
        eventType = statelist.nextString();
        currentWeek = statelist.nextInt(0);
        gameHoursPassed = statelist.nextFloat(0);
        loggedInAnalytics = statelist.nextBool();

    }

    public void saveState()
    {
        if (statelist == null) return;

        statelist.reset();

        statelist.pushState(label);
        statelist.pushState(eventType);
        statelist.pushState(currentWeek);
        statelist.pushState(gameHoursPassed);
        statelist.pushState(loggedInAnalytics);

        statelist.save();
    }
}

/// <summary>
/// Records inclusion-related score events and totals them. Each modifier's score is looked up by
/// label when the total is computed, so stored events keep only the label.
/// </summary>
public class LASManager : SingletonMono<LASManager>, IBootable {

    GameStateList statelist;
    private List<LASModifier> modifiers = new List<LASModifier>();
    private List<HeadspaceModifiers> headspaceModifiers = new List<HeadspaceModifiers>();
    private List<ScoreHolder> currentScores = new List<ScoreHolder>();


    public void bootstrap(Action completion) {
        CommandDispatch.dispatcher.registerFunction("defineLASModifier", defineLASModifier);
        CommandDispatch.dispatcher.registerFunction("defineHeadspaceModifiers", defineHeadspaceModifiers);

        NotificationServer.instance.addObserver(gameObject, "LoadGame", loadState);
        NotificationServer.instance.addObserver(gameObject, "SaveState", saveState);


        NotificationServer.instance.addObserver(gameObject, "WeekHasChanged", calculateHeadspaceScore);
        completion();
    }

    public bool shouldCallBootstrapDidComplete() {
        return false;
    }

    public void bootstrapDidComplete(Action completion) {

       

        completion();
    }

    /// <summary>
    /// Loading and saving run as coroutines that yield every 100 entries to spread the work over
    /// frames. Stopping by name first keeps only one of each running.
    /// </summary>
    void loadState() {
        StopCoroutine("slowLoad");
        StartCoroutine("slowLoad");
    }

    void saveState() {
        StopCoroutine("slowSave");
        StartCoroutine("slowSave");
    }

    IEnumerator slowLoad()
    {
        int entriesDone = 0;
        currentScores.Clear();
        statelist = new GameStateList("LASManager");
        int scoreCount = statelist.nextInt(0);
        for (int i = 0; i < scoreCount; i++)
        {
            int id = statelist.nextInt(0);
            currentScores.Add(new ScoreHolder(id));
            entriesDone++;
            if (entriesDone % 100 ==0) yield return null;
        }
        
        MDebug.LogCarnation("[LAS Manager] the score count we are loading is " + scoreCount);
    }

    IEnumerator slowSave()
    {
        // Before any load has happened, statelist is null and nothing is saved.
        if (statelist != null)
        {
            statelist.reset();
            int entriesDone = 0;
            int scoreCount = currentScores.Count;
            statelist.pushState(scoreCount);
            for (int i = 0; i < scoreCount; i++)
            {
                statelist.pushState(currentScores[i].stateId);
                currentScores[i].saveState();
                entriesDone++;
                if (entriesDone % 100 == 0) yield return null;
            }

            statelist.save();
        }
    }

    #region Creating Score Trackers
    /// <summary>
    /// Expects arguments: label, score, grouping. Lookups return the first match, so a duplicate
    /// label is never used.
    /// </summary>
    void defineLASModifier(Command theCommand)
    {
        int argIndex = 1;
        LASModifier newModifier = new LASModifier();

        newModifier.label = theCommand[argIndex++];
        newModifier.score = theCommand.intForArg(argIndex++);
        newModifier.grouping = theCommand[argIndex++];

        modifiers.Add(newModifier);
    }

    /// <summary>
    /// Expects arguments: upper bound first, then lower.
    /// </summary>
    void defineHeadspaceModifiers(Command theCommand)
    {
        int argIndex = 1;
        HeadspaceModifiers newHeadspaceModifier = new HeadspaceModifiers();

        newHeadspaceModifier.upperRange = theCommand.floatForArg(argIndex++);
        newHeadspaceModifier.lowerRange = theCommand.floatForArg(argIndex++);
        newHeadspaceModifier.modifierLabel = theCommand[argIndex++];

        headspaceModifiers.Add(newHeadspaceModifier);
    }
    #endregion

    #region Track Scores
    

    /// <summary>
    /// Track a score event and store it in the list. Call this to indicate a player has done something that changes their LAS score.
    /// </summary>
    /// <param name="label">This is the label of the event that is looked up in the spreadsheet</param>
    /// <param name="eventType">What type of event, like Freeze, Headspace, Dive, etc</param>
    public void trackScore(string label, string eventType)
    {
        if(label == "none")
        {
            return;
        }

        // The id is the list position, so the ids stay unique only while entries are never
        // removed.
        int scoreIndex = currentScores.Count;
        ScoreHolder newScore = new ScoreHolder(scoreIndex);
        LASModifier modifier = getModifierForLabel(label);

        if(modifier == null)
        {
            MDebug.LogError("We can't find a modifier for the label " + label);
            return;
        }

        newScore.label = modifier.label;
        newScore.currentWeek = TeamController.instance.currentWeek;
        newScore.gameHoursPassed = GameTimeManager.instance.hoursElapsedSinceStart();
        newScore.eventType = eventType;

        currentScores.Add(newScore);

        EsportsAnalyticsController.instance.logLASEvent(modifier.label, modifier.score, modifier.grouping, newScore.currentWeek, newScore.gameHoursPassed, newScore.eventType);
        newScore.loggedInAnalytics = true;
        // Saved once the score is marked as logged, as the save may run at once.
        saveState();

    }

    /// <summary>
    /// Calculate the headspace score, based off of the team vs lgbtia scores
    /// </summary>
    public void calculateHeadspaceScore()
    {
        List<Athlete> roster = TeamController.instance.currentRoster();

        float allLGBTIAScores = 0;
        float allNonLGBTIAScores = 0;
        int lgbtiaCount = 0;
        int nonLGBTIACount = 0;
        for (int i = 0; i < roster.Count; i++)
        {
            if (roster[i].isLGBTIA())
            {
                float value = roster[i].valueForStat("headspace");
                // Each athlete in the group at -70 or below records its own extra event.
                if(value <= -70f)
                {
                    trackScore("indirect negative", "Athlete Headspace");
                }
                allLGBTIAScores += value;
                lgbtiaCount++;
            } else
            {
                allNonLGBTIAScores += roster[i].valueForStat("headspace");
                nonLGBTIACount++;
            }

            
        }

        float lgbtiaAverageScore;
        // The zero checks look at the sums rather than the counts, so a group whose scores total
        // exactly 0 averages to 0. An empty group also totals 0, which avoids dividing by zero.
        if (allLGBTIAScores == 0)
        {
            lgbtiaAverageScore = 0;
        }
        else
        {
            lgbtiaAverageScore = allLGBTIAScores / lgbtiaCount;
        }

        float nonLgbtiaAverageScore;
        if (allNonLGBTIAScores == 0)
        {
            nonLgbtiaAverageScore = 0;
        }
        else
        {
            nonLgbtiaAverageScore = allNonLGBTIAScores / nonLGBTIACount;
        }

        // Only one branch runs. If the roster is empty, only "internal positive" is recorded.
        if(nonLGBTIACount == 0)
        {
            trackScore("internal positive", "Athlete Headspace");
            nonLgbtiaAverageScore = 0;
        } else if(lgbtiaCount == 0)
        {
            trackScore("internal negative", "Athlete Headspace");
            lgbtiaAverageScore = 0;
        }

        float headspaceScore = lgbtiaAverageScore - nonLgbtiaAverageScore;
        // If no range matches, the label is empty and trackScore logs a missing modifier instead
        // of recording an event.
        string label = getModifierLabelFromHeadspaceScore(headspaceScore);
        trackScore(label, "Athlete Headspace");
    }

    #endregion

    #region Calculate Score Total
    /// <summary>
    /// This goes through each of the current scores, looks up the neceassary data based off of label and returns the total score
    /// </summary>
    /// <returns></returns>
    public int scoreTotal()
    {
        int total = 0;
        for(int i =0; i < currentScores.Count; i++)
        {
            LASModifier modifier = getModifierForLabel(currentScores[i].label);

            if(modifier == null)
            {
                MDebug.LogError("We can't find a modifier for the label " + currentScores[i].label);
            } else
            {
                total += modifier.score;
            }
        }

        return total;
    }
    #endregion

    #region Helper Functions
    /// <summary>
    /// Gets the LASModifier that matches the label
    /// </summary>
    /// <param name="label">The label of the modifier</param>
    /// <returns>The modifier or null if not found</returns>
    LASModifier getModifierForLabel(string label)
    {
        for(int i =0; i < modifiers.Count; i++)
        {
            if(label == modifiers[i].label)
            {
                return modifiers[i];
            }
        }

        return null;
    }

    /// <summary>
    /// This takes the overall headspace modifer (LGBTIA - non LGBTIA headspace scores) and returns the modifier label associated with the correct bracket
    /// </summary>
    /// <param name="value">The (LGBTIA - non LGBTIA headspace) score</param>
    /// <returns></returns>
    string getModifierLabelFromHeadspaceScore(float value)
    {
        string label = string.Empty;
        for(int i =0; i < headspaceModifiers.Count; i++)
        {
            if (headspaceModifiers[i].isInRange(value))
            {
                label = headspaceModifiers[i].modifierLabel;
                break;
            }
        }

        if (string.IsNullOrEmpty(label))
        {
            MDebug.LogError("Couldn't find a modifier label for the headspace score of " + value);
            return string.Empty;
        } 


        return label;
    }
    #endregion
}
