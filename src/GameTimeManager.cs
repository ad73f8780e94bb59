/*
 * Runs the in-game clock. LateUpdate adds unpaused frame time to one stored total, and every clock
 * reading (hour, minute, meridiem, days) is worked out from that total, the config value
 * minutesPerGameDay and the "startingtime" definition. Time definitions arrive through
 * "defineTime" commands and must exist before bootstrapDidComplete looks up the start, end and
 * tutorial times. LoadGame restores the total and starts a per-frame coroutine. That coroutine
 * posts display and hour-change notifications and runs the end-of-day sequence, which jumps the
 * clock 12 game hours and counts a day toward the next tournament.
 */
using System;
using System.Collections;

public class GameTimeManager : SingletonMono<GameTimeManager>, IBootable {
    #region Constants and Variables 
    const string GameTimePassedKey = "gtp"; // Total time passed since starting a new game
    const float MinutesInHour = 60f;

    const float MinutesInGameDay = 12f * MinutesInHour;


    /// <summary>
    /// Holds Unity frame seconds of unpaused play, not game minutes. minutesPerGameDay * 60 of them
    /// make one game day, so with minutesPerGameDay 24 a game hour is 60 units.
    /// </summary>
    public double totalElapsedInGameTime;
	public bool halfSpeed; // We will use this to slow down time at some points, like when Jim is talking
    public bool pauseTimeEvents; // block time from continuing to tick during a pause

    // Keeps track of the time of day
    MappedList<GameTime> timeDefinitions = new MappedList<GameTime>();

    GameTime startOfNewDay;
    GameTime endOfDay;

    float minutesPerGameDay;
    int lastHour;
    /// <summary>
    /// Set by loadState and cleared by unloadState. It gates ticking and saving, so a default 0
    /// total is never written over a save before one is loaded.
    /// </summary>
    bool hasLoaded;
    [UnityEngine.HideInInspector]
    public GameTime scoutTutorialTime;
    [UnityEngine.HideInInspector]
    public int gameDayToShowScoutTutorial;

    #endregion

    #region Boot
    public void bootstrap(Action completion) {
        CommandDispatch.dispatcher.registerFunction("defineTime", defineTime);
        NotificationServer.instance.addObserver(gameObject, "LoadGame", loadState);
        NotificationServer.instance.addObserver(gameObject, "SaveState", saveState);
        NotificationServer.instance.addObserver(gameObject, "UnloadState", unloadState);
        completion();
    }

    public bool shouldCallBootstrapDidComplete() {
        return true;
    }

    public void bootstrapDidComplete(Action completion) {
        // The lookups below need the defineTime commands to have run. currentHour also needs
        // minutesPerGameDay already set, which is why this line comes first.
        minutesPerGameDay = EnvironmentController.intForKey("minutesPerGameDay");
        startOfNewDay = getTimeForKey("startOfDay");
        endOfDay = getTimeForKey("endOfDay");

        lastHour = currentHour();
        setupTutorialTimeTriggers();
        completion();
	}
	#endregion

	#region Alpha30: Time Manager
	/// <summary>
	/// Adds this frame's seconds, halved while halfSpeed is set, and only when shouldTimeBeUpdating
	/// allows it.
	/// </summary>
	void LateUpdate() {
        if (shouldTimeBeUpdating()) {
            if (halfSpeed)
                totalElapsedInGameTime += UnityEngine.Time.deltaTime / 2f;
            else
                totalElapsedInGameTime += UnityEngine.Time.deltaTime;
        }
    }

    bool shouldTimeBeUpdating() {
        if (!hasLoaded) 
            return false;

        if (TimeController.instance.gamePaused)
            return false;

        if (TournamentMatch.isPlayerMatchInProgress)
            return false;
        
        return true;
    }

    void loadState() {
        // A game with no stored value starts from 0, which is the starting time.
        totalElapsedInGameTime = GameStateController.playerDoubleForKey(GameTimePassedKey, 0);
        lastHour = currentHour();

        StopAllCoroutines();
        StartCoroutine(updateTimeDisplays());
        hasLoaded = true;
    }

    void saveState() {
        if (!hasLoaded) return;
        GameStateController.setPlayerDoubleForKey(GameTimePassedKey, totalElapsedInGameTime);
    }

    void unloadState() {
        StopAllCoroutines();
        hasLoaded = false;
    }
    #endregion

    #region Game Time
    /// <summary>
    /// Reads key, hour and meridiem from arguments 1 to 3.
    /// </summary>
    void defineTime(Command theCommand) {
        GameTime newTime = new GameTime();
        int argIndex = 1;
        string key = theCommand[argIndex++];

        newTime.hour = theCommand.intForArg(argIndex++);
        newTime.meridiem = theCommand[argIndex++];

        timeDefinitions.Add(newTime, key);
    }

    /// <summary> hours to add to the game time </summary>
	public void addSimulatedTimeMinutes(double minutes) {
        // With minutesPerGameDay 24, one game hour is 24*60/24 = 60 units, so one game minute
        // adds 1.
        int minutesPerDaySetting = EnvironmentController.intForKey("minutesPerGameDay");
        // game minutes to real minutes
        double realMinutesPerGameHour = ((double)minutesPerDaySetting * MinutesInHour) / 24; // 24 Hours in a Day
        // one game minute is this number of real minutes
        double gameMinutesToRealMinutes = realMinutesPerGameHour / MinutesInHour;
        double realMinutesToAdd = gameMinutesToRealMinutes * minutes;
        totalElapsedInGameTime += realMinutesToAdd;
    }

    /// <summary> hours to add to the game time </summary>
    public void addSimulatedTimeHours(double hours) {
        // With a setting of 24, one game hour is 24*60/24 = 60 units, so 12 hours adds 720 to the
        // total.
        int minutesPerDaySetting = EnvironmentController.intForKey("minutesPerGameDay");

        // game minutes to real minutes
        double realMinutesPerGameHour = (double)(minutesPerDaySetting * MinutesInHour) / 24f;

        // one game hour is this number of real minutes
        totalElapsedInGameTime += realMinutesPerGameHour * hours;
    }

    public void addSimulatedTimeDays(double days) {
        double hours = days * 24.0;
        addSimulatedTimeHours(hours);
    }

    public void lastTournamentEnded() {
        GameStateController.setPlayerIntForKey("daysSinceLastTournament", 0);

    }

    public int daysSinceLastTournament() {
        int daysSinceLastTournament = GameStateController.playerIntForKey("daysSinceLastTournament", 0);
        return daysSinceLastTournament;
    }

    /// <summary>
    /// The result is clamped at zero. With 7 days between tournaments and 9 days since the last
    /// one, 7 - 9 = -2 is reported as 0.
    /// </summary>
    public int daysLeftUntilNextTournament() {
        int daysSince = daysSinceLastTournament();
        int daysBetween = TournamentController.instance.daysBetweenTournaments ();
        int daysLeft = daysBetween - daysSince;
        if (daysLeft < 0)
            daysLeft = 0;

        return daysLeft;
    }

    public bool isTournamentTime() {
        return daysLeftUntilNextTournament () < 1;
    }

    /// <summary>
    /// Both the current hour and the anchor are turned into 24-hour values. When it is am and the
    /// anchor is pm, the anchor goes back to its 12-hour value. Only an upper limit on hours past
    /// the anchor is checked, so a current hour before the anchor also gives true. Example: now 3
    /// pm (15), anchor 2 pm (14), offset 1, window 2 returns true.
    /// </summary>
    public bool timeIsInWindow(int hour, string meridiem, int window) {
        int hourNow = currentHour();
        if (getMeridiem() == "pm") {
            hourNow += 12;
            hourNow %= 24;
        }
        int anchorHour = hour;
        if (meridiem == "pm") {
            anchorHour += 12;
            anchorHour %= 24;
        }

        if (getMeridiem() == "am" && meridiem == "pm") {
            anchorHour -= 12;
        }
        int offset = hourNow - anchorHour;
        if (offset <= window)
            return true;
        else
            return false;

    }

    public int timeToDisplay() {
        int time = currentHour();
        if (time == 0)
            time = 12;
        return time;
    }

	/// <summary>
	/// Adds whole elapsed game hours to the starting hour and wraps at 12; the starting meridiem is
	/// not used. Example: start 8 with 5 hours elapsed gives 13 % 12 = 1.
	/// </summary>
	public int currentHour() {
		GameTime startTime = startingTime();
		int runningHours = (startTime.hour + hoursElapsedSinceStart()) % 12;

		return runningHours;
	}

	public int minutesToDisplay() {
		// Takes total game minutes modulo 60, so the result is 0 to 59. With 150 game minutes this
		// gives 30.
		int minutesElapsed = minutesElapsedSinceStart() % (int)MinutesInHour;
        if (minutesElapsed == 60)
            minutesElapsed = 0;

		return minutesElapsed;
	}

	/// <summary>
	/// Wraps the same sum at 24 instead of 12. Start 8 plus 5 hours is 13, which is pm.
	/// </summary>
	public string getMeridiem() {
		GameTime startTime = startingTime();
		int accumHours = hoursElapsedSinceStart() + startTime.hour;
		int hourOfDay = accumHours % 24;

		return hourOfDay < 12 ? "am" : "pm";
	}

    /// <summary>
    /// Returns the fraction of the day used up, from 0 to 1. At 13:30 there are 30 + (22 - 13 - 1)
    /// * 60 = 510 minutes left of the 720 in MinutesInGameDay, giving about 0.29.
    /// </summary>
    public float getTodayProgressAlpha() {
        float minutesLeftInHour = MinutesInHour - minutesToDisplay();
        float minutesInLaterHours = (22f - currentHour24() - 1) * MinutesInHour;
        float minutesLeftToday = minutesLeftInHour + minutesInLaterHours;

        return 1f - UnityEngine.Mathf.Clamp01(minutesLeftToday / MinutesInGameDay);
    }

    public int currentHour24() {
        int currentHour = this.currentHour();
        if (getMeridiem() == "pm") {
            currentHour += 12;
            currentHour %= 24;
        }
        return currentHour;
    }

    public int daysElapsedSinceStart() {
        int hoursElapsed = hoursElapsedSinceStart();
        // hoursElapsed / 24 is integer division, so the result is already floored: 50 hours give 2
        // days.
        int daysElapsed = UnityEngine.Mathf.FloorToInt(hoursElapsed / 24);
        return daysElapsed;
    }

    /// <summary>
    /// Truncates, so a partly passed hour does not count. With 60 units per hour, 150 units give 2
    /// hours.
    /// </summary>
    public int hoursElapsedSinceStart() {
        double gameHoursElapsed = 0;

        double realMinutesElapsed = totalElapsedInGameTime;
        float realMinutesPerGameHour = (minutesPerGameDay * MinutesInHour)/24f; // divided by 24, for 24 game hours in a game day

        gameHoursElapsed = realMinutesElapsed / realMinutesPerGameHour;
        return (int)gameHoursElapsed;
    }

    int minutesElapsedSinceStart() {
        double gameMinutesElapsed = 0;

        double realMinutesElapsed = totalElapsedInGameTime;
        float realMinutesPerGameHour = (minutesPerGameDay * MinutesInHour)/24f; // divided by 24, for 24 game hours in a game day
        float realMinutesPerGameMinute = realMinutesPerGameHour / MinutesInHour;


        gameMinutesElapsed = realMinutesElapsed / realMinutesPerGameMinute;
        return (int)gameMinutesElapsed;
    }

    /// <summary>
    /// Needs a defineTime command with key startingtime, since every clock reading goes through it.
    /// </summary>
    public GameTime startingTime() {
		return timeDefinitions.itemWithKey("startingtime");
	}

    public GameTime getTimeForKey(string key) {
        return timeDefinitions.itemWithKey(key);
    }

    #endregion

    /// <summary>
    /// Loops each frame until loadState or unloadState stops it. While pauseTimeEvents is set it
    /// only waits a frame and posts nothing.
    /// </summary>
    IEnumerator updateTimeDisplays() {
        while (true) {
            if (pauseTimeEvents) {
                yield return null;
                continue;
            }
            
            // The hour is compared on its 12-hour value. lastHour is updated before the end-of-day
            // branch, so that branch runs once per arrival at the end hour.
            if (lastHour != currentHour()) {
                NotificationServer.instance.postNotification("HourHasChanged");

                lastHour = currentHour();

                if (currentHour() == endOfDay.hour && getMeridiem() == endOfDay.meridiem) {
                    bool hasShownEndOfDay = GameStateController.playerBoolForKey("hasShownEndOfDay", false);
                    TransitionPanel.instance.fadeToBlack();
                    // The first end of day plays the tutorial narrative and records
                    // hasShownEndOfDay. Later ones pause the game and wait for the player to
                    // confirm an OK panel.
                    if(!hasShownEndOfDay) {
                        TutorialNarrativeController.instance.kickOffNarrativeInTime( 0.1f, "tute_intro_game_time", "intro_game_time_day1", delegate() {
                            TransitionPanel.instance.fadeToClear(delegate() {
                                // A 12-hour jump leaves the 12-hour value from currentHour the
                                // same, so the loop would see no new hour. HourHasChanged is
                                // therefore posted here once the day has rolled over.
                                addSimulatedTimeHours(12);
                                dayHasPassed();
                                NotificationServer.instance.postNotification("UpdateTimeDisplays");
                                GameStateController.setPlayerBoolForKey("hasShownEndOfDay", true);
                                TeamController.instance.restoreRestToTeam();
                                AthleteRoster.instance.generateTodaysScoutingRoster();
                                NotificationServer.instance.postNotification("HourHasChanged");
                            });
                        }, false);
                    } else {
                        TimeController.instance.gamePaused = true;
                        AreYouSurePanel.showOk(LocalizationController.stringForKey("menu_end_of_day"),
                            delegate {
                                MenuController.hideUI("okPanel");
                                TransitionPanel.instance.fadeToClear(delegate {
                                    addSimulatedTimeHours(12);
                                    dayHasPassed();
                                    NotificationServer.instance.postNotification("UpdateTimeDisplays");
                                    TimeController.instance.gamePaused = false;
                                    TeamController.instance.restoreRestToTeam();
                                    AthleteRoster.instance.generateTodaysScoutingRoster();
                                    AnimationHelper.playOnNextFrame(this, delegate {
                                        NotificationServer.instance.postNotification("HourHasChanged");
                                    });
                                });
                            });
                    }
                }
            }
            

            NotificationServer.instance.postNotification("UpdateTimeDisplays");
            yield return new UnityEngine.WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Counts a day toward the tournament gap and writes a full save, so the jump forward is kept.
    /// </summary>
    void dayHasPassed() {
        GameStateController.incrementPlayerIntForKey("daysSinceLastTournament", 1);
    

        GameSaveController.instance.saveState();
    }

	void setupTutorialTimeTriggers()
    {
        scoutTutorialTime = GameTimeManager.instance.getTimeForKey("scoutTutorialTime");

        if (scoutTutorialTime == null)
        { MDebug.LogError("[GameTimeManager] scoutTutorialTime is not being set up correctly, check the config"); }

        gameDayToShowScoutTutorial = EnvironmentController.intForKey("gameDayForScoutTutorial");
    }

    public bool isAlmostEndOfDay()
    {
        // True from minute 46 to 59 of the hour just before the end-of-day hour, on the same
        // meridiem. With an end of 9 pm, 8:50 pm qualifies.
        return getMeridiem() == endOfDay.meridiem && minutesToDisplay() > 45 && (endOfDay.hour - currentHour() == 1);
    }

    public void skipTillEndOfDay()
    {
    }
}
