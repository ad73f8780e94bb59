/*
 * Picks and runs narrative events for athletes on the current roster at configured in-game times.
 * On each hour notification, checkIfEventTime matches the clock against the event times and
 * applies a start-of-game skip count and a one-time tutorial. It then rebuilds per-athlete point
 * bands and rolls dice to choose a helpful or harmful event, and within that a no-event,
 * act-of-god or athlete-topic outcome. findEvent filters the preprocessed event list, picks an
 * event and a recipient, and records the situation so it cannot repeat that week. A coroutine then
 * waits for the HomeBase panel. Situations are persisted through a GameStateList.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Debug = MDebug;
using Random = UnityEngine.Random;

#endregion

public class NarrativeEventManager : SingletonMono<NarrativeEventManager>, IBootable
{
    /// <summary>
    /// One holder per rostered athlete, rebuilt by fillHelpfulEventPointLists; each holds ranges
    /// built from wellbeing and positive attitudes. It is re-sorted in place before every helpful
    /// roll, so its order is not the roster order.
    /// </summary>
    private List<AthleteEventPointsHolder> helpfulEventPoints = new List<AthleteEventPointsHolder>();
    /// <summary>
    /// Counterpart of helpfulEventPoints built from distress and the absolute values of negative
    /// attitudes; sorted in place by rollHarmfulEvent.
    /// </summary>
    private List<AthleteEventPointsHolder> harmfulEventPoints = new List<AthleteEventPointsHolder>();
    /// <summary>
    /// Filled once by setupTimesToCheckForEvents with up to two GameTime values; checkIfEventTime
    /// compares only their hour and meridiem.
    /// </summary>
    private readonly List<GameTime> timesToCheckForEvent = new List<GameTime>();

    /// <summary>
    /// Overwritten in bootstrapDidComplete from the maxRollsToFindEvent environment key. In
    /// findEvent, once numberOfRollAttempts exceeds it, a failed search returns instead of
    /// scheduling another roll.
    /// </summary>
    [Tooltip("Number of time we roll before defaulting to an act of god")]
    public int maxRollAttempts = 5;

    /// <summary>
    /// Filled by the defineNarrativeBreakoutEvent command; read only by checkForBreakoutEvents.
    /// </summary>
    private readonly List<NarrativeBreakoutEvent> narrativeBreakoutEvents = new List<NarrativeBreakoutEvent>();

    /// <summary>
    /// The full catalogue that every search scans. Entries may be null; firstPassOfEvents logs and
    /// skips those.
    /// </summary>
    public List<NarrativeEvent> events;

    /// <summary>
    /// Counts rollForEvent calls since the last setupEventRoll. Only rollForEvent increments it,
    /// and only setupEventRoll resets it to zero.
    /// </summary>
    private int numberOfRollAttempts;

    /// <summary>
    /// Situations already used this week, compared by their raw string. It is cleared by
    /// clearNarrativesThisWeek and unloadState, saved by saveState and restored by loadState.
    /// </summary>
    private readonly List<NarrativeSituation> narrativeSituationsThisWeek = new List<NarrativeSituation>();
    /// <summary>
    /// Distinct narrative ids that have actually been run; waitTillWeCanShowEvent adds to it. It is
    /// persisted only in debug builds and feeds getPercentOfEventsSeen.
    /// </summary>
    private readonly List<string> narrativeEventsViewed = new List<string>();
    /// <summary>
    /// Set after the first preprocessEvents pass, even if some sections were missing, so missing
    /// ones are never retried.
    /// </summary>
    private bool eventsHaveBeenPreprocessed;
    /// <summary>
    /// Consecutive rolls that landed in the no-event buffer. It is reset to zero when an act-of-god
    /// or athlete event is chosen, and once it reaches noEventBufferHitsToAllow the buffer is
    /// switched off.
    /// </summary>
    private int noEventBufferHits;

    #region boot

    /// <summary>
    /// First boot phase: subscribes the hourly check and registers the breakout-definition command,
    /// then signals completion straight away.
    /// </summary>
    public void bootstrap(Action completion)
    {
        NotificationServer.instance.addObserver(base.gameObject, "HourHasChanged",
            checkIfEventTime);
        CommandDispatch.dispatcher.registerFunction("defineNarrativeBreakoutEvent", defineNarrativeBreakoutEvent);
        completion();
    }

    public bool shouldCallBootstrapDidComplete()
    {
        return true;
    }

    /// <summary>
    /// Second boot phase: reads the event times and roll limit from configuration and subscribes to
    /// the save-lifecycle notifications. completion runs only after all of these are in place.
    /// </summary>
    public void bootstrapDidComplete(Action completion)
    {
        setupTimesToCheckForEvents();

        maxRollAttempts = EnvironmentController.intForKey("maxRollsToFindEvent");
        
        NotificationServer.instance.addObserver(gameObject, "LoadGame", loadState);
        NotificationServer.instance.addObserver(gameObject, "SaveState", saveState);
        NotificationServer.instance.addObserver(gameObject, "UnloadState", unloadState);

        completion();
    }

    /// <summary>
    /// Restores state in the exact order saveState wrote it: a situation count and strings, then in
    /// debug builds a viewed-id count and ids, then a section-key count and keys.
    /// </summary>
    private void loadState()
    {
        // A non-null stateList means state is already loaded, so a repeated LoadGame is ignored
        // until unloadState clears it.
        if (stateList != null)
            return;

        clearNarrativesThisWeek();

        // The second argument is false here; its meaning lies in GameStateList.
        stateList = new GameStateList(StateListKey, false);

        // Empty entries are still counted in this total but are skipped, so a count of 3 with one
        // blank string restores two situations.
        var situationCount = stateList.nextInt();
        for (var n = 0; n < situationCount; n++)
        {
            var narrativeSituation = stateList.nextString();
            if (String.IsNullOrEmpty(narrativeSituation))
                continue;

            narrativeSituationsThisWeek.Add(new NarrativeSituation(narrativeSituation));
        }

        // Release builds stop after the situations. Any debug-only values in the stored list are
        // never read.
        if (!UnityEngine.Debug.isDebugBuild)
            return;

        // Ids are appended to whatever the list already holds; the list is not cleared first.
        var viewedCount = stateList.nextInt(); //Stored in debug builds so testers can see full state
        for (var n = 0; n < viewedCount; n++)
        {
            var narrativeId = stateList.nextString();
            if (String.IsNullOrEmpty(narrativeId))
                continue;


            narrativeEventsViewed.Add(narrativeId);
        }

        // Keys go straight into NarrativeController's shared collection, not into a field of this
        // class.
        var sectionKeyCount = stateList.nextInt();

        for (var n = 0; n < sectionKeyCount; n++)
        {
            var sectionKey = stateList.nextString();
            if (String.IsNullOrEmpty(sectionKey))
                continue;

            NarrativeController.instance.processedNarrativeSectionKeys.Add(sectionKey);
        }
    }

    /// <summary>
    /// Writes the week's situations and, in debug builds, the viewed ids and processed section
    /// keys. Each group is written as a count followed by its items, which is the layout loadState
    /// expects.
    /// </summary>
    private void saveState()
    {
        // With no game loaded (stateList null) nothing is written.
        if (stateList == null)
            return;

        // Rebuilds the list from scratch on every save, so values from earlier saves cannot linger
        // after the new ones.
        stateList.reset();

        stateList.pushState(narrativeSituationsThisWeek.Count);
        for (var i = 0; i < narrativeSituationsThisWeek.Count; i++)
            stateList.pushState(narrativeSituationsThisWeek[i].getRaw());
        
        // This condition must match the one in loadState, or the reader would take a count where a
        // string was written.
        if (UnityEngine.Debug.isDebugBuild)
        {
            stateList.pushState(narrativeEventsViewed.Count);
            for (var i = 0; i < narrativeEventsViewed.Count; i++)
                stateList.pushState(narrativeEventsViewed[i]);
            
            var processedSectionKeys =
                NarrativeController.instance.processedNarrativeSectionKeys;

            stateList.pushState(processedSectionKeys.Count);
            foreach (var sectionKey in processedSectionKeys)
                stateList.pushState(sectionKey);
        }


        stateList.save();
    }

    /// <summary>
    /// Dropping stateList lets the next LoadGame read fresh data. The week's situations go with it,
    /// but narrativeEventsViewed is left as it is.
    /// </summary>
    private void unloadState()
    {
        stateList = null;
        clearNarrativesThisWeek();
    }

    #endregion

    #region Narrative Situation Tracking
    /// <summary>
    /// Empties only the weekly situation list, which lets every event, instigator and recipient
    /// combination be chosen again.
    /// </summary>
    public void clearNarrativesThisWeek()
    {
        narrativeSituationsThisWeek.Clear();
    }

    #endregion

    #region Processing

    /// <summary>
    /// Runs preprocessEvent once over the whole catalogue. The search methods call it lazily, so it
    /// happens no later than the first search.
    /// </summary>
    public void preprocessEvents()
    {
        if (eventsHaveBeenPreprocessed)
            return;

        for (var i = 0; i < events.Count; i++)
            preprocessEvent(events[i]);

        eventsHaveBeenPreprocessed = true;
    }


    /// <summary>
    /// Looks up the narrative section for the event's narrativeId and fileId and passes its engine
    /// commands to NarrativeEvent.preprocess. If the section is missing, the error is logged and
    /// that event stays unpreprocessed.
    /// </summary>
    private void preprocessEvent(NarrativeEvent theEvent)
    {
        var section = NarrativeController.instance.sectionWithIDs(theEvent.narrativeId, theEvent.fileId);
        if (section == null)
        {
            Debug.LogError(
                "[Narrative Event Manager] PREPROCESS EVENTS: SECTION CANNOT BE FOUND: " + theEvent.narrativeId + " " +
                              theEvent.fileId, null);
            return;
        }

        theEvent.preprocess(section.engineCommands);
    }

    #endregion

    #region Breakout Events

    /// <summary>
    /// Handles the defineNarrativeBreakoutEvent command. Argument 0 is skipped and arguments 1 to 4
    /// are read in order: stat id, breakout value, drop-under value or "none", and days between
    /// occurrences or "none".
    /// </summary>
    private void defineNarrativeBreakoutEvent(Command theCommand)
    {
        // Each read advances index, so the argument order is fixed. For example, the arguments 50,
        // none, 7 after the stat id give breakoutValue 50, no drop-under constraint, and a time
        // constraint of 7 days.
        var index = 1;

        var breakoutEvent = new NarrativeBreakoutEvent();

        breakoutEvent.statID = theCommand[index++];
        breakoutEvent.breakoutValue = theCommand.floatForArg(index++);

        // The literal "none" turns the constraint off. Any other text is parsed with the invariant
        // culture, so "0.5" works in any locale; text that is not a number throws FormatException.
        var dropUnderValue = theCommand[index++];
        if (dropUnderValue == "none")
            breakoutEvent.dropUnderConstraint = false;
        else
        {
            breakoutEvent.dropUnderConstraint = true;
            breakoutEvent.dropUnderRequirement = float.Parse(dropUnderValue, CultureInfo.InvariantCulture);
        }

       // Same "none" convention, but parsed as an integer day count with Int32.Parse, which throws
       // on non-integer text such as "2.5".
       var daysBetween = theCommand[index++];
       if (daysBetween == "none")
           breakoutEvent.timeConstraint = false;
       else
       {
           breakoutEvent.timeConstraint = true;
           breakoutEvent.dayBetweenOccurences = Int32.Parse(daysBetween);
       }
       
       narrativeBreakoutEvents.Add(breakoutEvent);
    }

    #endregion

    #region Event Running

    /// <summary>
    /// Runs on every HourHasChanged notification. At most one configured time can trigger per call,
    /// because each matching branch returns; checkForBreakoutEvents is reached only when no time
    /// matched.
    /// </summary>
    private void checkIfEventTime()
    {
        for (var i = 0; i < timesToCheckForEvent.Count; i++)
        {
            // Matches on the displayed hour plus AM/PM only. The same pair recurs every in-game
            // day, so each configured time can trigger once per day.
            if (timesToCheckForEvent[i].hour == GameTimeManager.instance.timeToDisplay()
                && timesToCheckForEvent[i].meridiem == GameTimeManager.instance.getMeridiem())
            {

                // The skip count comes from configuration, and the progress toward it is persisted
                // as a player value. For example, with narrativeEventsToSkipAtStart 2, the first
                // two matching hours only move the stored count from 0 to 1 and then to 2, and the
                // third one rolls.
                var eventsToIgnore = EnvironmentController.intForKey("narrativeEventsToSkipAtStart");
                var eventsHaveBeenSkipped = GameStateController.playerIntForKey("numberOfEventsSkipped", 0);
                
                Debug.LogCarnation("[Narrative Event Manager] Number of events we want to skip " + eventsToIgnore);
                Debug.LogCarnation("[Narrative Event Manager] Number of events we have skipped " + eventsHaveBeenSkipped);

                // While the player has skipped fewer matching hours than required, this hour is
                // used up only by bumping the stored counter.
                if (eventsHaveBeenSkipped < eventsToIgnore)
                {
                    eventsHaveBeenSkipped += 1;
                    Debug.LogCarnation("[Narrative Event Manager] Number of events we have skipped is now " + eventsHaveBeenSkipped);
                        GameStateController.setPlayerIntForKey("numberOfEventsSkipped", eventsHaveBeenSkipped);
                        return;
                }

                // The first real event is replaced by a tutorial narrative. Its completion
                // callback rebuilds the point lists and forces a harmful event with story arcs
                // excluded and the type kept.
                bool shownNarrativeEventTute = GameStateController.playerBoolForKey("shownNarrativeEventTute", false);
                
                if (!shownNarrativeEventTute)
                {
                    // The flag is set only inside the callback, after the roll. If the callback
                    // never runs, the tutorial is tried again at the next matching hour.
                    TutorialNarrativeController.instance.kickOffNarrativeInTime(0.1f,"tute_intro_narrative_events", "intro_narrative_events",
                        () =>
                        {
                            setupEventRoll();
                            
                            rollHarmfulEvent(true, true, true);
                            
                            GameStateController.setPlayerBoolForKey("shownNarrativeEventTute", true);
                        });
                    
                   
                    return;
                    
                }
                
                setupEventRoll();

                rollForEvent();
                return;
            }
        }

        // Reached only when none of the configured times matched this hour.
        checkForBreakoutEvents();
    }

    public void checkForBreakoutEvents()
    {
        for (int i = 0; i < narrativeBreakoutEvents.Count; i++)
        {
        }
    }
    
    /// <summary>
    /// Must run before any roll. It resets the attempt counter and rebuilds both point lists from
    /// the roster's current stats, so the rolls always see fresh values.
    /// </summary>
    public void setupEventRoll()
    {
        numberOfRollAttempts = 0;
        
        fillHelpfulEventPointLists();
        
        fillHarmfulEventPointLists();
    }


    /// <summary>
    /// Decides between helpful and harmful by rolling one dice pool for each side, sized from that
    /// side's total points. Retries from findEvent come back here, which is why each call counts as
    /// an attempt.
    /// </summary>
    public void rollForEvent(bool forceNarrativeEvent = false, bool excludeStoryArcs = false )
    {
        numberOfRollAttempts++;

        // Integer division, so every full 5 points adds one d6. For example, helpful totals of 23
        // points give "4d6", and 4 points give "0d6".
        var numberOfHelpfulDiceToRoll = totalHelpfulEventPoints() / 5;
        var numberOfHarmfulDiceToRoll = totalHarmfulEventPoints() / 5;

        var rollStringHelpful = numberOfHelpfulDiceToRoll + "d6";
        var rollStringHarmful = numberOfHarmfulDiceToRoll + "d6";

        var helpfulCheck = NarrativeSectionProcessor.diceRoll(rollStringHelpful);
        var harmfulCheck = NarrativeSectionProcessor.diceRoll(rollStringHarmful);

        Debug.LogCarnation("[NarrativeEventManager] The helpful roll was: " + helpfulCheck);
        
        Debug.LogCarnation("[NarrativeEventManager] The harmful roll was: " + harmfulCheck);
        
        // A tie goes to the harmful side, because only a strictly higher helpful roll picks
        // helpful.
        if (helpfulCheck > harmfulCheck) 
            rollHelpfulEvent(forceNarrativeEvent, excludeStoryArcs);
        else 
            rollHarmfulEvent(forceNarrativeEvent, excludeStoryArcs);
        
    }

    /// <summary>
    /// Sorts the harmful holders by total points, smallest first, before searching. The band order
    /// in findEventType depends on this sort.
    /// </summary>
    public void rollHarmfulEvent(bool forceNarrativeEvent = false, bool excludeStoryArcs = false, bool forceThisType = false)
    {
        orderTheAthletePoints(ref harmfulEventPoints);

        findEventType(harmfulEventPoints, NarrativeEventType.Harmful, forceNarrativeEvent, excludeStoryArcs, forceThisType);
    }

    public void rollHelpfulEvent(bool forceNarrativeEvent = false, bool excludeStoryArcs = false, bool forceThisType = false)
    {
        orderTheAthletePoints(ref helpfulEventPoints);

        findEventType(helpfulEventPoints, NarrativeEventType.Helpful, forceNarrativeEvent, excludeStoryArcs, forceThisType);
    }

    /// <summary>
    /// Ratio of distinct viewed ids to catalogue size. Because the division is in floating point,
    /// an empty catalogue gives NaN or infinity rather than an exception.
    /// </summary>
    public float getPercentOfEventsSeen()
    {
        return narrativeEventsViewed.Count / (float) events.Count;
    }
    
    /// <summary>
    /// Rolls one pool covering the no-event buffer, the act-of-god buffer and every athlete's
    /// points. The score falls into one of these bands in that order, and athlete bands follow the
    /// list's sorted order.
    /// </summary>
    private void findEventType(List<AthleteEventPointsHolder> athletePoints, NarrativeEventType eventType, bool forceNarrativeEvent = false, bool excludeStoryArcs = false, bool forceThisType = false)
    {
        if (!eventsHaveBeenPreprocessed) preprocessEvents();

        var totalPossiblePointsToLand = 0;

        if (athletePoints == null)
        {
            Debug.LogError("[NarrativeEventManager] For some reason our athlete points list is null!");
            return;
        }
        for (var i = 0; i < athletePoints.Count; i++)
        {
            totalPossiblePointsToLand += athletePoints[i].totalPoints();
        }

        var noEventBuffer = EnvironmentController.intForKey("noEventBuffer");
        var noEventBufferHitsToAllow = EnvironmentController.intForKey("noEventBufferHitsToAllow");
        var actOfGodBuffer = EnvironmentController.intForKey("actOfGodBuffer");

        // A persisted flag: it is set when an act-of-god event is chosen here and cleared when an
        // athlete event is chosen.
        var actOfGodLastShown = GameStateController.playerBoolForKey("actOfGodLastShown", false);

        // Forcing removes both buffers, so the roll can only land on an athlete band.
        if (forceNarrativeEvent)
        {
            noEventBuffer = 0;
            actOfGodBuffer = 0;
        }

        // After enough consecutive no-event results, the buffer is removed and the force flag is
        // passed on to findEvent. If noEventBufferHitsToAllow is 0, this is true on every call.
        if (noEventBufferHits >= noEventBufferHitsToAllow)
        {
            noEventBuffer = 0;
            forceNarrativeEvent = true;
        }


        // Removes the act-of-god band right after an act of god was chosen, so this path cannot
        // pick two in a row.
        if (actOfGodLastShown)
            actOfGodBuffer = 0;

        // Example: a buffer of 10, an act-of-god buffer of 5 and athletes totalling 30 give (10 +
        // 5 + 30) / 5 = 9, so the roll is "9d6".
        var totalNumberOfDice = (noEventBuffer + actOfGodBuffer + totalPossiblePointsToLand) / 5;

        var rollString = totalNumberOfDice + "d6";

        var rolledScore = NarrativeSectionProcessor.diceRoll(rollString);

        // With the numbers above, a score of 10 or less is a no-event result. Only the hit counter
        // changes; the point lists and attempt counter stay as they are.
        if (rolledScore <= noEventBuffer)
        {
            Debug.LogCarnation("[Narrative Event] We have hit the no event buffer! " + noEventBuffer + " and we have hit it " + noEventBufferHits + " times!");
            noEventBufferHits++; 
            return;
        }

        // Scores of 11 to 15 in the same example land in the act-of-god band. This search then
        // ends and findActOfGodEvent chooses the event on its own.
        if (rolledScore <= noEventBuffer + actOfGodBuffer)
        {
            eventType = NarrativeEventType.ActOfGod;
            noEventBufferHits = 0; 
            Debug.LogCarnation("[NarrativeEventManager] Act of God event here");
            GameStateController.setPlayerBoolForKey("actOfGodLastShown", true);
            findActOfGodEvent();
        }
        else
        {
            // Running lower bound of the athlete bands. For example, with buffers 10 and 5 and
            // athlete totals 8 and 22, the first band takes scores 16 to 23 and the second 24 to
            // 45.
            var range = noEventBuffer + actOfGodBuffer;

            var theEventIsADone = false;

            for (var i = 0; i < athletePoints.Count; i++)
            {
                // The band runs from above its start up to and including its top, so it holds
                // as many rolls as the athlete has points; a roll above the last band's top finds
                // no athlete and produces no event.
                if (rolledScore > range && rolledScore <= range + athletePoints[i].totalPoints())
                {
                    // Passes the band's bounds and the range 0 to the athlete's total to
                    // MathfExtensions.Map, then truncates the result to an int. That value is
                    // matched against the athlete's attitude ranges to pick a topic.
                    var mappedScore = (int) MathfExtensions.Map(rolledScore, range, range + athletePoints[i].totalPoints(), 0, athletePoints[i].totalPoints());

                    Debug.LogCarnation("[NarrativeEventManager] the event type is: " + eventType);
                    Debug.LogCarnation("[NarrativeEventManager] the rolled score is: " + rolledScore);
                    Debug.LogCarnation("[NarrativeEventManager] the mapped score is: " + mappedScore);
                    Debug.LogCarnation("[NarrativeEventManager] this is for athlete " +
                                       athletePoints[i].athlete.conjurerName);

                    if (theEventIsADone) break;

                    // Attitude ranges are checked in their sorted order, smallest span first, and
                    // the first range whose isInRange accepts the score supplies the topic.
                    for (var j = 0; j < athletePoints[i].attitudePoints.Count; j++)
                    {
                        if (athletePoints[i].attitudePoints[j].isInRange(mappedScore))
                        {
                            Debug.LogCarnation("[NarrativeEventManager] the event topic is " +
                                               athletePoints[i].attitudePoints[j].key);
                            
                            // The range's span, not the raw stat, is passed as the point budget
                            // that event severity is compared against.
                            findEvent(eventType, athletePoints[i].attitudePoints[j].key,
                                athletePoints[i].attitudePoints[j].totalPointsInRange(), athletePoints[i].athlete, forceNarrativeEvent, excludeStoryArcs, forceThisType);
                            
                            theEventIsADone = true;

                            break;
                        }
                    }

                    // Success resets the no-event counter and clears the act-of-god flag, which
                    // allows the act-of-god band again on the next roll.
                    if (theEventIsADone)
                    {
                        noEventBufferHits = 0;
                        GameStateController.setPlayerBoolForKey("actOfGodLastShown", false);
                        break;
                    }

                    // Reached when the score fell in this athlete's band but no attitude range
                    // accepted the mapped score. No event runs and the counters are left alone.
                    Debug.LogError("Somehow we haven't found an event for the number we rolled??");
                    break;
                }

                range += athletePoints[i].totalPoints();
            }
        }
    }

    /// <summary>
    /// Finds an event of the given type and topic for the instigator. It then picks a recipient if
    /// one is needed, refuses combinations already used this week, and starts the display
    /// coroutine. When no event fits, it schedules another roll until the attempt limit is passed.
    /// </summary>
    private void findEvent(NarrativeEventType eventType, string eventTopic, float attitudePoints,
        Athlete instigator = null, bool forceNarrativeEvent = false, bool excludeStoryArcs = false, bool forceThisType = false)
    {
        Debug.LogCarnation("[NarrativeEventManager] We are looking for an event now");
        if (!eventsHaveBeenPreprocessed) preprocessEvents();

        if (eventType == NarrativeEventType.ActOfGod && instigator == null)
        {
            //If the instigator hasn't been set yet sets one here.
            var team = TeamController.instance.currentRoster();
            instigator = team[Random.Range(0, team.Count)];
            Debug.LogCarnation("[NarrativeEventManager] we've chosen the instigator to be: " +
                               instigator.conjurerName);
        }

        // The first pass filters by type, topic, severity, team tags and instigator. The loop
        // below keeps recipient events only if at least one teammate other than the instigator can
        // receive them.
        var firstPassOfEvents = this.firstPassOfEvents(eventType, eventTopic, instigator, attitudePoints, excludeStoryArcs);

        var secondPassOfEvents = new List<NarrativeEvent>();

        for (var i = 0; i < firstPassOfEvents.Count; i++)
        {
            if (firstPassOfEvents[i].requiresRecipient)
            {
                var athletes = TeamController.instance.currentRoster();
                var atLeastOneAthleteWorks = false;
                for (var j = 0; j < athletes.Count; j++)
                {
                    if (athletes[j].stateID == instigator.stateID)
                        continue;

                    if (firstPassOfEvents[i].willWorkWithRecipient(athletes[j]))
                        atLeastOneAthleteWorks = true;
                }

                if (atLeastOneAthleteWorks)
                    secondPassOfEvents.Add(firstPassOfEvents[i]);
            }
            else
                secondPassOfEvents.Add(firstPassOfEvents[i]);
        }

        // With nothing left, the search either gives up for this hour or defers a new roll through
        // AnimationHelper.playOnNextFrame. That deferred roll keeps forceNarrativeEvent but not
        // excludeStoryArcs.
        if (secondPassOfEvents.Count == 0)
        {
            if (numberOfRollAttempts > maxRollAttempts)
            {
                eventType = NarrativeEventType.ActOfGod;
                
                Debug.LogCarnation("[NarrativeEventManager] We've tried to find an event and we can't");
                return;
            }

            // With forceThisType the same side is retried. Those two roll methods do not increment
            // numberOfRollAttempts; only rollForEvent does.
            AnimationHelper.playOnNextFrame(this, () =>
            {
                if (forceThisType)
                {
                    if (eventType == NarrativeEventType.Helpful)
                        rollHelpfulEvent(forceNarrativeEvent, excludeStoryArcs, forceThisType);
                    else if (eventType == NarrativeEventType.Harmful)
                        rollHarmfulEvent(forceNarrativeEvent, excludeStoryArcs, forceThisType);
                    else
                        rollForEvent(forceNarrativeEvent);
                }
                else
                    rollForEvent(forceNarrativeEvent);
            });
           
            return;
        }

        // A new ShuffleBag is built on every call, so its choice does not depend on earlier picks.
        var shuffleBag = new ShuffleBag<NarrativeEvent>();

        shuffleBag.AddRange(secondPassOfEvents);

        var eventToRun = shuffleBag.Next();

        // Candidate recipients must be teammates other than the instigator, must pass
        // willWorkWithRecipient, and must not form a situation already used this week.
        if (eventToRun.requiresRecipient)
        {
            var athletesOnTeam = TeamController.instance.currentRoster();
            var qualifiedAthletes = new List<Athlete>();
            for (var i = 0; i < athletesOnTeam.Count; i++)
            {
                if (athletesOnTeam[i].stateID == instigator.stateID)
                    continue; //Because we don't care if the instigator works with the recipient

                if (eventToRun.willWorkWithRecipient(athletesOnTeam[i]))
                {
                    NarrativeSituation tempSituation = new NarrativeSituation(eventToRun.narrativeId, instigator, athletesOnTeam[i]);

                    if (!narrativeSituationsThisWeek.Exists(situation => situation.isMatching(tempSituation)))
                    {
                        Debug.LogCarnation("[NarrativeEventManager] we're adding to our qualified athletes list: " + athletesOnTeam[i].conjurerName);
                        qualifiedAthletes.Add(athletesOnTeam[i]);
                    }
                    
                }
            }

            Athlete theAthlete;
            
            // With several candidates, a harmful event goes to the teammate the instigator likes
            // least and a helpful one to the teammate it likes most. With exactly one candidate,
            // that teammate is used.
            if (qualifiedAthletes.Count > 1)
            {
                if (eventType == NarrativeEventType.Harmful)
                    theAthlete = findMostDislikedAthlete(qualifiedAthletes, instigator);
                else if (eventType == NarrativeEventType.Helpful)
                    theAthlete = findMostLikedAthlete(qualifiedAthletes, instigator);
                else
                {
                    var dice = Random.Range(0, qualifiedAthletes.Count);
                    theAthlete = qualifiedAthletes[dice];
                }
            }
            else if (qualifiedAthletes.Count > 0) theAthlete = qualifiedAthletes[0];
            else
            {
                // No usable recipient is handled like an empty event list: stop once attempts
                // exceed the limit, otherwise roll again on the next frame.
                theAthlete = null;
                if (numberOfRollAttempts > maxRollAttempts)
                {
                    Debug.LogCarnation("[NarrativeEventManager] We've tried to find an event and we can't");
                    return;
                }

                AnimationHelper.playOnNextFrame(this, () =>
                {
                    Debug.LogCarnation("[NarrativeEventManager] We are rolling for a new event");
                    rollForEvent(forceNarrativeEvent);
                });
                return;
            }

            Debug.LogCarnation("[NarrativeEventManager] the recipient is: " + theAthlete.conjurerName);
            
            NarrativeSituation thisSituation =
                new NarrativeSituation(eventToRun.narrativeId, instigator, theAthlete);

            if (NarrativeEventManager.instance.narrativeSituationsThisWeek.Exists(situation => situation.isMatching(thisSituation)))
            {
                Debug.LogWarning($"[NarrativeController] We are skipping a narrative situation with the data: [{thisSituation.getRaw()}]. We have already shown it this in-game week.");

                if (numberOfRollAttempts > maxRollAttempts)
                {
                    Debug.LogCarnation("[NarrativeEventManager] We've tried to find an event and we can't");
                    return;
                }

                AnimationHelper.playOnNextFrame(this, () =>
                {
                    Debug.LogCarnation("[NarrativeEventManager] We are rolling for a new event");
                    rollForEvent(forceNarrativeEvent);
                });
                return;
            }
            // The situation is recorded before the coroutine runs, so it counts as used this week
            // even if the event is never shown.
            NarrativeEventManager.instance.narrativeSituationsThisWeek.Add(thisSituation);
                
            StartCoroutine(waitTillWeCanShowEvent(eventToRun, instigator, theAthlete));
        }
        else
        {
            // Events without a recipient are keyed with the -992 placeholder, so a given event and
            // instigator pair can run once a week.
            NarrativeSituation thisSituation =
                new NarrativeSituation(eventToRun.narrativeId, instigator, null);
            if (NarrativeEventManager.instance.narrativeSituationsThisWeek.Exists(situation => situation.isMatching(thisSituation)))
            {
                Debug.LogWarning($"[NarrativeController] We are skipping a narrative situation with the data: [{thisSituation.getRaw()}]. We have already shown it this in-game week.");

                if (numberOfRollAttempts > maxRollAttempts)
                {
                    Debug.LogCarnation("[NarrativeEventManager] We've tried to find an event and we can't");
    
                    return;
                }

                AnimationHelper.playOnNextFrame(this, () =>
                {
                    Debug.LogCarnation("[NarrativeEventManager] We are rolling for a new event");
                    rollForEvent(forceNarrativeEvent);
                });
                return;
            }
            NarrativeEventManager.instance.narrativeSituationsThisWeek.Add(thisSituation);
            StartCoroutine(waitTillWeCanShowEvent(eventToRun, instigator, null));
            Debug.LogCarnation("[NarrativeEventManager] we are running the event with no recipient");
        }
    }

    /// <summary>
    /// Chooses an act-of-god event with a random teammate as instigator. It does not use topics,
    /// severity or relationships, and picks the recipient at random.
    /// </summary>
    private void findActOfGodEvent()
    {
        if (!eventsHaveBeenPreprocessed) preprocessEvents();

        var athletesOnTeam = TeamController.instance.currentRoster();

        if (athletesOnTeam.Count == 0)
        {
            Debug.LogWarning("No athletes to pick from for act of god event");
            
            return;
        }
        
        // Random.Range with int arguments excludes the upper bound, so this always yields a valid
        // index on a non-empty roster.
        var aRandomAthlete = athletesOnTeam[Random.Range(0, athletesOnTeam.Count)];

        var avaliableActOfGodEvents = new List<NarrativeEvent>();
        
        // Applies the same tag, instigator and recipient-availability checks as findEvent's first
        // and second passes, but keeps only act-of-god events and ignores topic, severity and
        // story arcs.
        for (var i = 0; i < events.Count; i++)
        {
            if (events[i].eventType != NarrativeEventType.ActOfGod) continue;
            
            var filterOutEvent = false;
            for (var j = 0; j < events[i].teamTagsToFilterOut.Length; j++)
            {
                if (TeamController.instance.athleteOnTeamHasTag(events[i].teamTagsToFilterOut[j]))
                {
                    filterOutEvent = true;
                }
            }

            if (filterOutEvent) continue;

            // The eligibility check uses the athlete picked above; no other instigator is tried if
            // that one fits nothing.
            if (!events[i].willWorkWithInstigator(aRandomAthlete)) continue;

            if (events[i].requiresRecipient)
            {
                var atLeastOneAthleteWorks = false;
                for (var j = 0; j < athletesOnTeam.Count; j++)
                {
                    if (athletesOnTeam[j].stateID == aRandomAthlete.stateID)
                        continue;

                    if (events[i].willWorkWithRecipient(athletesOnTeam[j]))
                        atLeastOneAthleteWorks = true;
                }

                if (!atLeastOneAthleteWorks)
                    continue;
            }

            avaliableActOfGodEvents.Add(events[i]);
        }

        if (avaliableActOfGodEvents.Count == 0)
        {
            Debug.LogWarning("[NarrativeEventManager] No act of god events to show");
            return;
        }
        
        // A local ShuffleBag again, so each act-of-god search picks without memory of earlier
        // ones.
        var eventShuffleBag = new ShuffleBag<NarrativeEvent>();

        eventShuffleBag.AddRange(avaliableActOfGodEvents);

        var eventToRun = eventShuffleBag.Next();
        
        if (eventToRun.requiresRecipient)
        {
            var qualifiedAthletes = new List<Athlete>();
            for (var j = 0; j < athletesOnTeam.Count; j++)
            {
                if (athletesOnTeam[j].stateID == aRandomAthlete.stateID)
                    continue; //Because we don't care if the instigator works with the recipient

                if (eventToRun.willWorkWithRecipient(athletesOnTeam[j]))
                qualifiedAthletes.Add(athletesOnTeam[j]);
            }

            Athlete theAthlete;
            // Unlike findEvent, candidates here are not screened against this week's situations
            // before one is picked. The duplicate check comes afterwards.
            if (qualifiedAthletes.Count > 1)
                theAthlete = qualifiedAthletes[Random.Range(0, qualifiedAthletes.Count)];
            else if (qualifiedAthletes.Count > 0) theAthlete = qualifiedAthletes[0];
            else
            {
                theAthlete = null;
                Debug.LogError("We are trying to find a qualified athlete but have somehow failed");
                return;
            }
            NarrativeSituation tempSituation =
                new NarrativeSituation(eventToRun.narrativeId, aRandomAthlete, theAthlete);

            // A repeat sends the search back to rollForEvent straight away. This path has no
            // attempt-limit check and no deferral.
            if (NarrativeEventManager.instance.narrativeSituationsThisWeek.Exists(situation => situation.isMatching(tempSituation)))
            {
                Debug.LogWarning($"[NarrativeController] We are skipping a narrative situation with the data: [{tempSituation.getRaw()}]. We have already shown it this in-game week.");

                rollForEvent();
                
                return;
            }
            NarrativeEventManager.instance.narrativeSituationsThisWeek.Add(tempSituation);
            
            StartCoroutine(waitTillWeCanShowEvent(eventToRun, aRandomAthlete, theAthlete));
        }
        else
        {
            // Recipient-less act-of-god events are not added to the weekly situations, so they can
            // recur within the same week.
            StartCoroutine(waitTillWeCanShowEvent(eventToRun, aRandomAthlete, null));
        }

    }

    /// <summary>
    /// Returns catalogue events that match the type and topic exactly, have a severity no higher
    /// than attitudePoints, carry no filtered-out team tag, and accept the instigator. For example,
    /// with 4 points an event of severity 5 is dropped.
    /// </summary>
    private List<NarrativeEvent> firstPassOfEvents(NarrativeEventType eventType, string eventTopic, Athlete instigator, float attitudePoints, bool excludeStoryArcs = false)
    {
        var foundEvents = new List<NarrativeEvent>();

        for (var i = 0; i < events.Count; i++)
        {
            if (events[i] == null)
            {
                Debug.LogError("Narrative Event Controller Event List is missing an event!! Oh No!");
                continue;
            }
            
            // String.Contains is an ordinal, case-sensitive check, so only ids containing
            // lowercase "storyarc" are excluded.
            if (events[i].narrativeId.Contains("storyarc") && excludeStoryArcs)
                continue;
                    
            if (events[i].eventType != eventType)
                continue;

            if (events[i].eventTopic != eventTopic)
                continue;

            if (events[i].severity > attitudePoints)
                continue;

            // One matching tag on any teammate is enough to exclude the event.
            var filterOutEvent = false;
            for (var j = 0; j < events[i].teamTagsToFilterOut.Length; j++)
            {
                if (TeamController.instance.athleteOnTeamHasTag(events[i].teamTagsToFilterOut[j]))
                {
                    filterOutEvent = true;
                }
            }

            if (filterOutEvent)
                continue;

            if (!events[i].willWorkWithInstigator(instigator)) 
                continue;
                    
            foundEvents.Add(events[i]);
        }

        return foundEvents;
    }
    
    /// <summary>
    /// Each time key missing from configuration (null) is skipped, so zero, one or two check times
    /// may be active.
    /// </summary>
    private void setupTimesToCheckForEvents()
    {
        var morningEventTime = GameTimeManager.instance.getTimeForKey("morningEventTime");

        if (morningEventTime != null)
        {
            timesToCheckForEvent.Add(morningEventTime);
        }
        
        var eveningEventTime = GameTimeManager.instance.getTimeForKey("eveningEventTime");

        if (eveningEventTime != null)
        {
            timesToCheckForEvent.Add(eveningEventTime);
        }
        
    }

    #endregion

    #region point lists

    /// <summary>
    /// Builds consecutive integer ranges per athlete, starting at 0: wellbeing first, then each
    /// positive attitude. For example, wellbeing 3 and an attitude of 2 give ranges 0 to 3 and 4 to
    /// 6.
    /// </summary>
    private void fillHelpfulEventPointLists()
    {
        helpfulEventPoints.Clear();

        var team = TeamController.instance.currentRoster();
        for (var i = 0; i < team.Count; i++)
        {
            var eventHolder = new AthleteEventPointsHolder();
            eventHolder.athlete = team[i];

            // Starting at -1 makes the first lowerRange 0. Each later range starts one above the
            // previous upperRange.
            var totalPointsSoFar = -1;

            // Stats are rounded to whole points, so a wellbeing of 0.4 rounds to 0 and adds no
            // range.
            var wellbeing = Mathf.RoundToInt(team[i].valueForStat("wellbeing"));

            if (wellbeing > 0)
            {
                var wellbeingHolder = new EventPointsRange();
                wellbeingHolder.key = "wellbeing";
                wellbeingHolder.lowerRange = totalPointsSoFar + 1;
                totalPointsSoFar = wellbeingHolder.lowerRange;
                wellbeingHolder.upperRange = totalPointsSoFar + wellbeing;
                totalPointsSoFar = wellbeingHolder.upperRange;
                eventHolder.attitudePoints.Add(wellbeingHolder);
            }

            // Only attitudes that round above zero add helpful ranges; zero and negative ones are
            // left for the harmful list.
            var attitudes = team[i].getStatsByGrouping("attitudes");
            for (var j = 0; j < attitudes.Count; j++)
            {
                var originalStatValue = Mathf.RoundToInt(attitudes[j].statValue);
                if (originalStatValue > 0)
                {
                    var attitudeHolder = new EventPointsRange();
                    attitudeHolder.key = attitudes[j].statID;
                    attitudeHolder.lowerRange = totalPointsSoFar + 1;
                    totalPointsSoFar = attitudeHolder.lowerRange;
                    attitudeHolder.upperRange = totalPointsSoFar + originalStatValue;
                    totalPointsSoFar = attitudeHolder.upperRange;
                    eventHolder.attitudePoints.Add(attitudeHolder);
                }
            }
            
            // Sorting changes only the list order. Each range keeps the bounds it was given above,
            // so list order and numeric order can differ.
            orderTheAttitudePoints(ref eventHolder.attitudePoints);

            helpfulEventPoints.Add(eventHolder);
        }
    }

    /// <summary>
    /// Mirror of the helpful builder: distress first, then each negative attitude by its absolute
    /// value. For example, distress 2 and an attitude of -3 give ranges 0 to 2 and 3 to 6.
    /// </summary>
    private void fillHarmfulEventPointLists()
    {
        harmfulEventPoints.Clear();

        var team = TeamController.instance.currentRoster();
        for (var i = 0; i < team.Count; i++)
        {
            var eventHolder = new AthleteEventPointsHolder();
            eventHolder.athlete = team[i];

            var totalPointsSoFar = -1;

            // A distress value that rounds to 0 or below adds no range.
            var distress = Mathf.RoundToInt(team[i].valueForStat("distress"));

            if (distress > 0)
            {
                var distressHolder = new EventPointsRange();
                distressHolder.key = "distress";
                distressHolder.lowerRange = totalPointsSoFar + 1;
                totalPointsSoFar = distressHolder.lowerRange;
                distressHolder.upperRange = totalPointsSoFar + distress;
                totalPointsSoFar = distressHolder.upperRange;
                eventHolder.attitudePoints.Add(distressHolder);
            }

            // Attitudes that round to zero or above are skipped, so each attitude can add to at
            // most one of the two lists.
            var attitudes = team[i].getStatsByGrouping("attitudes");
            for (var j = 0; j < attitudes.Count; j++)
            {
                var originalStatValue = Mathf.RoundToInt(attitudes[j].statValue);
                // A value of exactly 0 falls into this skip, and it is also excluded from the
                // helpful list.
                if (originalStatValue >= 0)
                    continue;

                originalStatValue = Mathf.Abs(originalStatValue);


                var attitudeHolder = new EventPointsRange();
                attitudeHolder.key = attitudes[j].statID;
                attitudeHolder.lowerRange = totalPointsSoFar + 1;
                totalPointsSoFar = attitudeHolder.lowerRange;
                attitudeHolder.upperRange = totalPointsSoFar + originalStatValue;
                totalPointsSoFar = attitudeHolder.upperRange;
                eventHolder.attitudePoints.Add(attitudeHolder);
            }

            orderTheAttitudePoints(ref eventHolder.attitudePoints);
            
            harmfulEventPoints.Add(eventHolder);
        }
    }

    /// <summary>
    /// Sorts in place by total points, smallest first. List.Sort is not stable, so athletes with
    /// equal totals may end up in any order.
    /// </summary>
    private void orderTheAthletePoints(ref List<AthleteEventPointsHolder> athletePoints)
    {
        athletePoints.Sort(delegate(AthleteEventPointsHolder athleteA, AthleteEventPointsHolder athleteB) 
                { return athleteA.totalPoints().CompareTo(athleteB.totalPoints()); });
    }

    /// <summary>
    /// Sorts ranges by span, smallest first, which sets the order findEventType checks topics in.
    /// </summary>
    private void orderTheAttitudePoints(ref List<EventPointsRange> attitudePoints)
    {
        attitudePoints.Sort(delegate(EventPointsRange rangeA, EventPointsRange rangeB) 
                { return rangeA.totalPointsInRange().CompareTo(rangeB.totalPointsInRange()); });
    }

    /// <summary>
    /// Sum of every helpful holder's totalPoints. rollForEvent divides it by 5 to size the helpful
    /// dice pool.
    /// </summary>
    private int totalHelpfulEventPoints()
    {
        var totalPointsPossible = 0;
        for (var i = 0; i < helpfulEventPoints.Count; i++)
        {
            totalPointsPossible += helpfulEventPoints[i].totalPoints();
        }

        return totalPointsPossible;
    }

    private int totalHarmfulEventPoints()
    {
        var totalPointsPossible = 0;
        for (var i = 0; i < harmfulEventPoints.Count; i++)
        {
            totalPointsPossible += harmfulEventPoints[i].totalPoints();
        }

        return totalPointsPossible;
    }

    #endregion

    #region helper functions

    /// <summary>
    /// Used for helpful events. It reads the instigator's relationship toward each candidate by
    /// stateID and keeps the highest value.
    /// </summary>
    private Athlete findMostLikedAthlete(List<Athlete> athletesToPickFrom, Athlete instigator)
    {
        Athlete theAthletePicked = null;
        var highestRelationship = -100f;
        for (var i = 0; i < athletesToPickFrom.Count; i++)
        {
            // The first candidate is always picked, even at -100 or lower. A value equal to the
            // current best replaces it half the time, which also means the first candidate can
            // replace itself.
            var relationship = instigator.getAthleteRelationship(athletesToPickFrom[i].stateID);
            if (theAthletePicked == null || relationship > highestRelationship)
            {
                highestRelationship = relationship;
                theAthletePicked = athletesToPickFrom[i];
            }

            if (relationship == highestRelationship)
            {
                var dice = Random.Range(0f, 1f);
                if (dice > 0.5f)
                {
                    highestRelationship = relationship;
                    theAthletePicked = athletesToPickFrom[i];
                }
            }
        }

        return theAthletePicked;
    }
    
    /// <summary>
    /// Used for harmful events. It reads the instigator's relationship toward each candidate by
    /// stateID and keeps the lowest value.
    /// </summary>
    private Athlete findMostDislikedAthlete(List<Athlete> athletesToPickFrom, Athlete instigator)
    {
        Athlete theAthletePicked = null;
        // Mirror of the helper above: picks the first candidate even at 100 or higher and prefers
        // lower relationships, with the same coin flip on ties.
        var lowestRelationship = 100f;
        for (var i = 0; i < athletesToPickFrom.Count; i++)
        {
            var relationship = instigator.getAthleteRelationship(athletesToPickFrom[i].stateID);
            if (theAthletePicked == null || relationship < lowestRelationship)
            {
                lowestRelationship = relationship;
                theAthletePicked = athletesToPickFrom[i];
            }

            if (relationship == lowestRelationship)
            {
                var dice = Random.Range(0f, 1f);
                if (dice > 0.5f)
                {
                    lowestRelationship = relationship;
                    theAthletePicked = athletesToPickFrom[i];
                }
            }
        }

        return theAthletePicked;
    }

    #endregion
    
    #region waiting to show events

    /// <summary>
    /// Pauses the game at once, then checks the UI every frame. The event runs only when no panel
    /// is moving, no blocking panel is open, no athlete is being carried, and HomeBase is showing.
    /// </summary>
    private IEnumerator waitTillWeCanShowEvent(NarrativeEvent eventToRun, Athlete theInstigator, Athlete theRecipient)
    {
        TimeController.instance.gamePaused = true;
        var isWaitingToShow = true;
        while (isWaitingToShow)
        {
            // Checks run in this order, so for example an open teamChatPanel keeps the event
            // waiting even while HomeBase is showing.
            if (MenuController.instance.panelIsMoving())
            {
                yield return null;
            }
            else if (MenuController.anyPanelIsShowing(new[] {"SystemPanel", "teamChatPanel", "PayDaySummaryPanel"}))
            {
                yield return null;
            }
            else if (RoomController.instance.athleteWasPickedUp)
            {
                // While an athlete is being carried, this flag is set again on each frame of
                // waiting.
                RoomController.instance.canFinishPlacingAthlete = true;
                yield return null;
            }
            else if (MenuController.panelIsShowing("HomeBase"))
            {
                // Clearing the flag ends the loop after this frame's yield, so the event runs
                // once.
                isWaitingToShow = false;
                eventToRun.runEvent(theInstigator, theRecipient);

                // Records each id once, however many times its event is shown.
                if (!narrativeEventsViewed.Contains(eventToRun.narrativeId))
                    narrativeEventsViewed.Add(eventToRun.narrativeId);

                yield return null;
            }
            else if (MenuController.panelIsShowing("MainMenuPanel"))
            {
                // On the main menu the coroutine ends without running the event; its situation
                // stays recorded for the week.
                isWaitingToShow = false; 
                //probably not the best place to put this, but let's say we show events that are awaiting on the main menu
                //we don't do anything to them and are just clearing them
            }
            else
                yield return null;
        }
    }

    #endregion
    
    /// <summary>
    /// Identifies one event use by narrative id, instigator and recipient. Equality is based on the
    /// raw string from getRaw, which is also the saved form.
    /// </summary>
    private struct NarrativeSituation
    {
        private int athlete1Id;
        private int athlete2Id;

        private string narrativeID;

        /// <summary>
        /// A missing instigator is stored as -991 and a missing recipient as -992, so null athletes
        /// still produce a comparable key.
        /// </summary>
        public NarrativeSituation(string narrativeID, Athlete player1, Athlete player2)
        {
            this.narrativeID = narrativeID;
            athlete1Id = player1 == null ? -991 : player1.stateID;
            athlete2Id = player2 == null ? -992 : player2.stateID;
        }

        /// <summary>
        /// Rebuilds a situation from a getRaw string, such as "evt%12%-992". Fewer than three '%'
        /// separated parts throw IndexOutOfRangeException, and parseInt is given 0 as its fallback
        /// value.
        /// </summary>
        public NarrativeSituation(string raw)
        {
            string[] parts = raw.Split('%');

            narrativeID = parts[0];
            athlete1Id = MathfExtensions.parseInt(parts[1], 0);
            athlete2Id = MathfExtensions.parseInt(parts[2], 0);
        }

        /// <summary>
        /// Matching ignores case, so ids that differ only in letter case count as the same
        /// situation.
        /// </summary>
        public bool isMatching(NarrativeSituation testSituation)
        {
            return string.Equals(getRaw(), testSituation.getRaw(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Compares only the recipient's stateID with the stored second id.
        /// </summary>
        public bool matchesRecipient(Athlete recipient)
        {
            if (recipient.stateID == athlete2Id) return true;
            return false;
        }

        public bool matchesInstigator(Athlete instigator)
        {
            if (instigator.stateID == athlete1Id) return true;
            return false;
        }

        /// <summary>
        /// Joins the three fields with '%'. The same format is compared by isMatching, saved by
        /// saveState and parsed by the string constructor.
        /// </summary>
        public string getRaw()
        {
            return $"{narrativeID}%{athlete1Id}%{athlete2Id}";
        }
    }

    #region State
    /// <summary>
    /// Key under which the weekly situations and debug state are stored.
    /// </summary>
    private const string StateListKey = "nrtv_sitch";

    /// <summary>
    /// Null whenever no game is loaded. loadState creates it, saveState needs it, and unloadState
    /// clears it.
    /// </summary>
    private GameStateList stateList;
    #endregion
}
