/*
 * Manages one facility section's athlete slots, its saved state, and a repeating coroutine that
 * trains the athletes seated in it. loadState reads the tier and slot athlete ids from a
 * GameStateList keyed by upgradeKey, fetches the section's UpgradeSlotMeta, starts the stat loop
 * and registers observers once; saveState writes the same sequence back. Seating, removing or
 * emptying athletes restarts or stops the coroutine and refreshes the optional monitor depending
 * on whether every slot holds a figure. On each tick the coroutine rolls stat gains for every
 * seated athlete who is not too tired, schedules delayed icon and stat changes, and posts
 * wellbeing notifications. Section-wide flags stop the status icons from being re-shown on every
 * tick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeSection : MonoBehaviour
{
    #region references and variables
    /// <summary>
    /// Stays null until loadState creates it; saveState does nothing while it is null.
    /// </summary>
    GameStateList stateList;

    public string upgradeKey;
    public int currentTier;
    /// <summary>
    /// Set in loadState and read by updateStats and tooTiredToTrain. Those need it assigned first,
    /// so loadState must run before seatAthlete starts the loop.
    /// </summary>
    public UpgradeSlotMeta currentMeta;
    public List<AthleteSlot> athleteSlots;

    public List<Athlete> currentAthletes;
    /// <summary>
    /// Keeps repeated loadState calls from registering the same observers more than once.
    /// </summary>
    bool notificationsHaveBeenSet;

    public GameObject toolTipObject;

    //so these don't play constantly
    public bool tooTiredToTrainNotificationSent;
    public bool egoHighNotificationSent;
    public bool egoLowNotificationSent;

    /// <summary>
    /// Optional. Callers check it for null before calling activateScrimWallMonitor, which does not
    /// check it itself.
    /// </summary>
    public MonitorActivation monitorActivation;

    #endregion


    #region save/load state
    public void loadState()
    {
        // An upgradeKey of "gym" reads and writes the list stored under "Section_gym".
        stateList = new GameStateList("Section_" + upgradeKey);
        // The read order must mirror saveState's push order: tier, slot count, then one athlete id
        // per slot.
        currentTier = stateList.nextInt();

        // Saved ids beyond the current slot count are skipped by the break. If fewer ids were
        // saved than there are slots, the extra slots keep their existing id. For example, 4 saved
        // ids and 3 slots assigns the first 3.
        int savedSlotCount = stateList.nextInt();
        for (int i = 0; i < savedSlotCount; i++)
        {
            if (i >= athleteSlots.Count)
            {
                break;
            }
            AthleteSlot theSlot = athleteSlots[i];
            theSlot.currentAthleteId = stateList.nextInt(-1);
        }
        currentMeta = FacilityController.instance.GetUpgradeSlotMeta(upgradeKey);

        // Started only after currentMeta is set, because updateStats reads currentMeta as soon as
        // it begins.
        startupStatUpdate();

        if (notificationsHaveBeenSet == false)
        {
            // FreeSlotTriggered refreshes the monitor, and StartStatTick and StopStatTick start
            // and stop the training loop for this section.
            NotificationServer.instance.addObserver(gameObject, "FreeSlotTriggered", checkMonitorActivation);
            NotificationServer.instance.addObserver(gameObject, "StartStatTick", startupStatUpdate);
            NotificationServer.instance.addObserver(gameObject, "StopStatTick", stopStatUpdate);

            notificationsHaveBeenSet = true;
        }
    }

    public void saveState()
    {
        if (stateList == null)
        {
            return;
        }
        // Cleared first so the saved list holds only this snapshot, in the order loadState reads
        // it.
        stateList.reset();
        stateList.pushState(currentTier);
        stateList.pushState(athleteSlots.Count);
        for (int i = 0; i < athleteSlots.Count; i++)
        {
            AthleteSlot theSlot = athleteSlots[i];
            stateList.pushState(theSlot.currentAthleteId);
        }
        stateList.save();
    }
    #endregion

    #region athlete slot stuff
    public bool isAthleteInThisSection(int athleteId)
    {
        for (int i = 0; i < athleteSlots.Count; i++)
        {
            AthleteSlot theSlot = athleteSlots[i];
            if (theSlot.isAthleteHere(athleteId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The loop keeps going after a match, so every slot holding the id is cleared. It stops the
    /// stat loop for the whole section, which only resumes when startupStatUpdate runs again, for
    /// example from seatAthlete or a StartStatTick notification.
    /// </summary>
    public void removeAthleteFromSection(int athleteId)
    {
        MDebug.LogDarkRed("removeAthleteFromSection happened!", null);
        for (int i = 0; i < athleteSlots.Count; i++)
        {
            AthleteSlot theSlot = athleteSlots[i];
            if (theSlot.isAthleteHere(athleteId))
            {
                theSlot.clearSelf();
                stopStatUpdate();

                if (monitorActivation != null)
                {
                    activateScrimWallMonitor(allSlotsOccupied());                    
                }
            }
        }
    }

    public bool shouldLoadAthleteIntoSection(int athleteId)
    {
        for (int i = 0; i < athleteSlots.Count; i++)
        {
            AthleteSlot theSlot = athleteSlots[i];
            if (theSlot.shouldLoadAthleteHere(athleteId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// If no slot accepts the athlete, the figure is disabled and destroyed rather than left
    /// unseated. Otherwise the figure is seated, the monitor is refreshed and the stat loop is
    /// restarted.
    /// </summary>
    public virtual void seatAthlete(AthleteFigure athleteFigure, bool isResetting = false)
    {
        AthleteSlot nextSlot = nextAvailableSlot(athleteFigure.currentAthlete);
        if (nextSlot == null)
        {
            MDebug.LogError("We have no spare slots to assign to, we really should not get this far!", null);
            athleteFigure.gameObject.SetActive(false);
            GameObject.Destroy(athleteFigure.gameObject);
            return;
        }

        nextSlot.assignAthlete(athleteFigure, isResetting);

        if (monitorActivation != null)
        {
            activateScrimWallMonitor(allSlotsOccupied());
        }
        startupStatUpdate();
    }

    public bool slotAvailable(Athlete athlete)
    {
        if (nextAvailableSlot(athlete) != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Needs a free slot, because nextSlot is used without a null check; call slotAvailable first.
    /// </summary>
    public void highlightNextAvailableSlot(Athlete athlete)
    {
        AthleteSlot nextSlot = nextAvailableSlot(athlete);
        nextSlot.showHighlight();
        if (toolTipObject != null)
        {
            toolTipObject.SetActive(true);
        }
    }

    public void turnOffHighlights()
    {
        for (int i = 0; i < athleteSlots.Count; i++)
        {
            AthleteSlot theSlot = athleteSlots[i];
            theSlot.hideHighlight();
        }

        if (toolTipObject != null)
        {
            toolTipObject.SetActive(false);
        }
    }
    #endregion

    #region finding a slot
    /// <summary>
    /// Returns the first slot in list order that accepts the athlete, so the order of athleteSlots
    /// decides which slot fills first. Returns null when none accepts.
    /// </summary>
    public virtual AthleteSlot nextAvailableSlot(Athlete athlete)
    {
        for (int i = 0; i < athleteSlots.Count; i++)
        {
            AthleteSlot slot = athleteSlots[i];
            if (slot.isAvailable(athlete) == false)
            {
                continue;
            }
            return slot;
        }
        return null;
    }

    #endregion
    #region reset

    /// <summary>
    /// Clears every slot, stops training and refreshes the monitor, which then sees at least one
    /// empty slot unless the list is empty.
    /// </summary>
    public void emptyAthleteSlots()
    {
        for (int i = 0; i < athleteSlots.Count; i++)
        {
            athleteSlots[i].clearSelf();
        }
        stopStatUpdate();

        if (monitorActivation != null)
        {
            activateScrimWallMonitor(allSlotsOccupied());
        }
    }

    /// <summary>
    /// Calls freeSlot on each slot instead of clearSelf and, unlike emptyAthleteSlots, leaves the
    /// monitor as it is.
    /// </summary>
    public void freeUpSlots()
    {
        for (int i = 0; i < athleteSlots.Count; i++)
        {
            athleteSlots[i].freeSlot();
        }
        stopStatUpdate();
    }
    #endregion

    #region monitor events
    void checkMonitorActivation()
    {
        if (monitorActivation != null)
        {
            activateScrimWallMonitor(allSlotsOccupied());
        }
    }

    /// <summary>
    /// A slot counts as occupied when it has a figure. An empty slot list counts as fully occupied.
    /// </summary>
    public bool allSlotsOccupied()
    {
        for (int i = 0; i < athleteSlots.Count; i++)
        {
            AthleteSlot theSlot = athleteSlots[i];
            if (theSlot.athleteFigure == null)
            {
                return false;
            }
        }
        return true;
    }

    public void activateScrimWallMonitor(bool activate)
    {
        monitorActivation.activateMonitor(activate);
    }

    #endregion

    #region stat update
    Coroutine updateStatsRoutine;
    public float timeDelayBetweenStatVisuals = 0.3f;

    /// <summary>
    /// Stops any running loop first, so at most one updateStats coroutine runs per section.
    /// </summary>
    void startupStatUpdate()
    {
        stopStatUpdate();
        updateStatsRoutine = StartCoroutine(updateStats());
    }

    void stopStatUpdate()
    {
        if (updateStatsRoutine != null)
        {
            StopCoroutine(updateStatsRoutine);
            updateStatsRoutine = null;
        }
    }

    /// <summary>
    /// The two lists are read once from currentMeta, so assigning a new meta later does not change
    /// a loop that is already running. If both lists are empty, the loop body never runs and the
    /// coroutine logs and ends at once.
    /// </summary>
    public virtual IEnumerator updateStats()
    {
        List<UpgradeStatEffectMeta> statIncreases = currentMeta.statIncreases;
        List<UpgradeStatEffectMeta> statDecreases = currentMeta.statDecreases;

        while (statIncreases.Count > 0 || statDecreases.Count > 0)
        {
            for (int i = 0; i < athleteSlots.Count; i++)
            {
                // While the game is paused, every slot is skipped but the coroutine still waits a
                // full tick.
                if (TimeController.instance.gamePaused)
                {
                    continue;
                }

                Athlete currentAthlete = athleteSlots[i].currentAthlete();
                if (currentMeta == null || currentAthlete == null)
                {
                    continue;
                }

                // Besides skipping tired athletes, this call also shows or clears the "zzz" icon.
                if (tooTiredToTrain(currentAthlete))
                {
                    continue;
                }

                //show the training point early
                float randomMaxVal = EnvironmentController.floatForKey("randomShowGainValue");
                float randomDelayForShow = UnityEngine.Random.Range(0f, randomMaxVal);
                float delayToShowStat = FacilityController.instance.secondsPerTrainingTick * randomDelayForShow;

                //increasing stat gains
                Transform showStatParent = athleteSlots[i].athleteFigure.statDisplayParent;

                if(TimeController.instance.gamePaused == false)
                {
                    for (int s = 0; s < statIncreases.Count; s++)
                    {
                        // Negative rest scales the chance by 1 + rest/200. With rest -50 the
                        // factor is 0.75, so a chance of 0.8 becomes 0.6. At rest -200 or lower
                        // the chance is 0 or below and the roll almost never succeeds.
                        float changeChance = FacilityController.instance.getStatChangeChance(statIncreases[s].statAffected, currentAthlete);
                        //if the stat driven by resting is negative it should also alter the chance of things improving
                        if (statIncreases[s].statAffected != "rest")
                        {
                            float restValue = currentAthlete.valueForStat("rest");
                            if (restValue < 0)
                            {
                                changeChance *= (1 + restValue / 200);
                            }
                        }

                        float randomNumber = UnityEngine.Random.Range(0f, 1);
                        // The roll passes when it is at or below the chance, so a chance of 1
                        // always passes.
                        if (randomNumber > changeChance)
                        {
                            continue;
                        }
                        string theStat = statIncreases[s].statAffected;

                        // The amount is fixed now but only applied when the delayed action runs.
                        float amount = statIncreases[s].rateAffected;
                        //if its teamplay, we need to make sure the amount of points gained is static no matter how many athletes are in the facility
                        if (statIncreases[s].statAffected == "teamplay")
                        {
                            //count who is in the slots and who is training
                            int athletesTraining = 0;
                            // Counts seated athletes who are not too tired, the current one
                            // included, to choose the teamplay modifier. These tooTiredToTrain
                            // calls can also toggle icons and the section flag.
                            for (int x = 0; x < athleteSlots.Count; x++)
                            {
                                if (athleteSlots[x].athleteFigure != null && !tooTiredToTrain(athleteSlots[x].athleteFigure.currentAthlete))
                                {
                                    athletesTraining++;
                                }
                            }

                            float teamplayModifier = FacilityController.instance.getTeamplayGainsModifier(athletesTraining);
                            amount *= teamplayModifier;
                        }

                        // A C# for-loop has one shared variable, so a delayed lambda capturing s
                        // would see its final value; copying it gives each action its own index.
                        int statIndex = s; //this was needed to make sure we are calling the right stat
                        AnimationHelper.playAfterDelay(this, delayToShowStat, () =>
                        {
                            // Whether the stat is maxed is checked when the delayed action runs,
                            // not at roll time.
                            if (currentAthlete.hasMaxedStat(theStat))
                            {
                                FeedbackManager.instance.showStatIcon(showStatParent, theStat, maxed: true);
                            }
                            else
                            {
                                FeedbackManager.instance.showStatIcon(showStatParent, theStat, maxed: false);
                                currentAthlete.incrementStat(statIncreases[statIndex].statAffected, amount);
                            }
                        }
                        );
                        delayToShowStat += timeDelayBetweenStatVisuals;
                        // Runs at roll time, before the delayed increment lands, so checkEgo sees
                        // the value from before this gain.
                        checkForHeadspaceEvents(theStat, true, currentAthlete);
                    }

                    //decreasing stats
                    for (int s = 0; s < statDecreases.Count; s++)
                    {
                        string theStat = statDecreases[s].statAffected;

                        int statIndex = s; //this was needed to make sure we are calling the right stat

                        AnimationHelper.playAfterDelay(this, delayToShowStat, () =>
                        {
                            if(theStat == "distress")
                            {
                                FeedbackManager.instance.showDecreasedStatIcon(showStatParent, theStat, false);
                            }
                            // Subtracts the rate by passing its negative to incrementStat.
                            currentAthlete.incrementStat(statDecreases[statIndex].statAffected, -statDecreases[statIndex].rateAffected);
                        }
                        );
                        delayToShowStat += timeDelayBetweenStatVisuals;

                        checkForHeadspaceEvents(theStat, false, currentAthlete);
                    }
                }
            }
            // Waits one training tick after all slots are handled, then re-checks the lists.
            yield return new WaitForSeconds(FacilityController.instance.secondsPerTrainingTick);
        }
        MDebug.LogCarnation("[Stats Updating] We have broken out of our loop", null);
    }

    /// <summary>
    /// Only ego, form, teamplay, fame and rest post a WellbeingEvent, with "gain" or "lose" plus
    /// the stat name; other stats do nothing. Ego also updates the status icons first.
    /// </summary>
    public void checkForHeadspaceEvents(string stat, bool increasing, Athlete athlete)
    {
        if (stat == "ego")
        {
            HeadspaceNotification headspaceNotification = new HeadspaceNotification
            {
                athletesAffected = new List<Athlete>()
            };
            headspaceNotification.athletesAffected.Add(athlete);

            if (increasing)
            {
                headspaceNotification.theEvent = "gain ego";
            }
            else
            {
                headspaceNotification.theEvent = "lose ego";

            }

            checkEgo(athlete);

            NotificationServer.instance.postNotification("WellbeingEvent", headspaceNotification);
        }
        else if (stat == "form")
        {
            HeadspaceNotification headspaceNotification = new HeadspaceNotification
            {
                athletesAffected = new List<Athlete>()
            };
            headspaceNotification.athletesAffected.Add(athlete);

            if (increasing)
            {
                headspaceNotification.theEvent = "gain form";
            }
            else
            {
                headspaceNotification.theEvent = "lose form";

            }

            NotificationServer.instance.postNotification("WellbeingEvent", headspaceNotification);
        }
        else if (stat == "teamplay")
        {
            HeadspaceNotification headspaceNotification = new HeadspaceNotification
            {
                athletesAffected = new List<Athlete>()
            };
            headspaceNotification.athletesAffected.Add(athlete);

            if (increasing)
            {
                headspaceNotification.theEvent = "gain teamplay";
            }
            else
            {
                headspaceNotification.theEvent = "lose teamplay";

            }

            NotificationServer.instance.postNotification("WellbeingEvent", headspaceNotification);
        }
        else if (stat == "fame")
        {
            HeadspaceNotification headspaceNotification = new HeadspaceNotification
            {
                athletesAffected = new List<Athlete>()
            };
            headspaceNotification.athletesAffected.Add(athlete);

            if (increasing)
            {
                headspaceNotification.theEvent = "gain fame";
            }
            else
            {
                headspaceNotification.theEvent = "lose fame";

            }

            NotificationServer.instance.postNotification("WellbeingEvent", headspaceNotification);
        }
        else if (stat == "rest")
        {
            HeadspaceNotification headspaceNotification = new HeadspaceNotification
            {
                athletesAffected = new List<Athlete>()
            };
            headspaceNotification.athletesAffected.Add(athlete);

            if (increasing)
            {
                headspaceNotification.theEvent = "gain rest";
            }
            else
            {
                headspaceNotification.theEvent = "lose rest";

            }

            NotificationServer.instance.postNotification("WellbeingEvent", headspaceNotification);
        }
    }

    /// <summary>
    /// On a "sofa" slot, rest never blocks training and the "zzz" icon is cleared once rest rises
    /// above the lower bound. Elsewhere, rest at or below the lower bound blocks training: with a
    /// bound of 20, a rest of exactly 20 counts as too tired.
    /// </summary>
    public bool tooTiredToTrain(Athlete athlete)
    {
        float restValue = athlete.valueForStat("rest");
        AthleteStatMeta restMeta = StatManager.getStatMeta("rest");

        //sofa should ignore being tired
        if(currentMeta.slotKey == "sofa")
        {
            if(restValue > restMeta.lowerRangeValue)
            {
                FeedbackManager.instance.killStatusIcon(athlete.stateID, "zzz");
            }
            return false;
        }

        //other training rooms should mind being tired
        if (restValue <= restMeta.lowerRangeValue)
        {
            // The flag is per section, so one athlete's icon stops other tired athletes in the
            // section from getting theirs until it resets.
            if (tooTiredToTrainNotificationSent == false)
            {
                FeedbackManager.instance.showStatusIcon("zzz", RoomController.instance.getAthleteFigure(athlete.stateID));
                tooTiredToTrainNotificationSent = true;
            }         
            return true;
        }

        //reset to play again if they change to sofa and back
        if(tooTiredToTrainNotificationSent == true)
        {
            // Once rest recovers, the icon is cleared and the flag reset, so the icon can appear
            // again the next time rest drops.
            FeedbackManager.instance.killStatusIcon(athlete.stateID, "zzz");
            tooTiredToTrainNotificationSent = false;
        }
        
        return false;
    }

    /// <summary>
    /// Compares ego against a band of greenzone ± egoBuffer. With greenzone 50 and buffer 10, 61
    /// shows high, 39 shows low, and anything from 40 to 60 clears both icons. Each flag stops its
    /// icon from being shown again until the state changes.
    /// </summary>
    public void checkEgo(Athlete athlete)
    {
        float currentEgo = athlete.valueForStat("ego");
        float greenZoneEgoTarget = athlete.valueForStat("ego greenzone");
        float egoBuffer = EnvironmentController.floatForKey("egoBuffer");

        if (currentEgo > greenZoneEgoTarget + egoBuffer)
        {
            if (egoHighNotificationSent == true)
            {
                return;
            }
            
            FeedbackManager.instance.killStatusIcon(athlete.stateID, "lowego");
            FeedbackManager.instance.showStatusIcon("highego", RoomController.instance.getAthleteFigure(athlete.stateID));
            egoHighNotificationSent = true;
            egoLowNotificationSent = false;
        }
        else if (currentEgo < greenZoneEgoTarget - egoBuffer)
        {
            if (egoLowNotificationSent == true)
            {
                return;
            }
            
            FeedbackManager.instance.killStatusIcon(athlete.stateID, "highego");
            FeedbackManager.instance.showStatusIcon("lowego", RoomController.instance.getAthleteFigure(athlete.stateID));
            egoLowNotificationSent = true;
            egoHighNotificationSent = false;
        }
        else
        {
            egoLowNotificationSent = false;
            egoHighNotificationSent = false;
            FeedbackManager.instance.killStatusIcon(athlete.stateID, "highego");
            FeedbackManager.instance.killStatusIcon(athlete.stateID, "lowego");
        }
    }
    #endregion
}
