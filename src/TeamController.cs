/*
 * Keeps the player's team, cash, follower total and week counter, and runs the salary cycle.
 * bootstrap subscribes handlers for loading, saving and unloading state and for the end of a
 * tournament. configurePlayerTeam builds a new team, and loadState rebuilds one from the
 * "teamControl" state list that saveState writes in the same field order. When the round just
 * played is numbered above 1, tournamentComplete counts down matchesLeftUntilSalaryDue. Once the
 * count reaches zero, endOfWeekSalaryAndUpdates advances the week, adds league income, deducts the
 * roster's salaries and restarts the countdown. Roster changes notify teammates and recompute
 * followers, and random team and member names come from text-asset word lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SVGImporter;
using UnityEngine;

public class TeamController : SingletonMono<TeamController>, IBootable
{
    /// <summary>
    /// State IDs looked up in AthleteRoster and added, without an intermediate save, when a new
    /// team is configured.
    /// </summary>
    public int[] startingAthleteStateIds;
    /// <summary>
    /// Tab-separated lines of adjective, verb and noun columns; the first line is skipped when the
    /// lists are filled.
    /// </summary>
    public TextAsset randomWordList;
    public TextAsset randomNameList;
    /// <summary>
    /// Per-event overrides set through setAthlete1ForEvent/setAthlete2ForEvent; while null,
    /// athlete1()/athlete2() fall back to the roster order.
    /// </summary>
    private Athlete athleteOne;
    private Athlete athleteTwo;

    private GameStateList statelist;
    private List<string> randomVerbs = new List<string>();
    private List<string> randomNouns = new List<string>();
    private List<string> randomAdjectives = new List<string>();
    private List<string> randomMemberNames = new List<string>();
    /// <summary>
    /// Entries are created on first use by both checkForBestValue and bestValueForKey, so a lookup
    /// never yields a missing record.
    /// </summary>
    private Dictionary<string, BestValue> bestValues = new Dictionary<string, BestValue>();
    private ShuffleBag<string> nameBag = new ShuffleBag<string>();

    /// <summary>
    /// Counts down qualifying tournaments; salary is due at zero or below, and payAthletesSalary
    /// resets it to the "salaryMatchFrequency" setting.
    /// </summary>
    private int matchesLeftUntilSalaryDue = 2;
    public int currentWeek { get; private set; } = 1;

    public static readonly int PlayerTeamFixtureIndex = 0;


    public string logoAssetName { get; private set; }
    public int cash { get; private set; }
    public int totalFollowers { get; private set; }

    public Team playersTeam { get; private set; }

	/// <summary>
	/// True once configurePlayerTeam or loadState has created playersTeam.
	/// </summary>
	public bool isReady { get { return playersTeam != null; } }

	/// <summary>
	/// Observers are tied to this gameObject, and completion runs immediately after registration.
	/// </summary>
	public void bootstrap(Action completion)
	{
		NotificationServer.instance.addObserver(gameObject, "LoadGame", loadState);
		NotificationServer.instance.addObserver(gameObject, "SaveState", saveState);
		NotificationServer.instance.addObserver(gameObject, "UnloadState", unloadState);

		NotificationServer.instance.addObserver(gameObject, "EndOfTournament", tournamentComplete);

		completion();
	}

	public bool shouldCallBootstrapDidComplete()
	{
		return true;
	}

	public void bootstrapDidComplete(Action completion)
	{
		completion();
	}

	/// <summary>
	/// Creates the record for a new key, then leaves it to BestValue.Update to decide whether this
	/// athlete's value replaces the current best.
	/// </summary>
	public void checkForBestValue(string key, Athlete athlete, int value)
	{
		if (!bestValues.ContainsKey(key))
		{
			bestValues[key] = new BestValue(key);
		}

		bestValues[key].Update(athlete, value);
	}

	public BestValue bestValueForKey(string key)
	{
		if (!bestValues.ContainsKey(key))
		{
			bestValues[key] = new BestValue(key);
		}

		return bestValues[key];
	}
	/// <summary>
	/// Only runs when the countdown has reached zero; otherwise it just logs. League income is
	/// added before salaries are deducted, and payAthletesSalary restarts the countdown before the
	/// full game save.
	/// </summary>
	public void endOfWeekSalaryAndUpdates()
	{
		if (isSalaryDueNow())
		{
			incrementCurrentWeekCounter();
			getPaidFromLeague();
			payAthletesSalary();
			GameSaveController.instance.saveState();
		}
		else
		{
			MDebug.LogError("[TeamController] attempted to process weekly salaries when they were not due!");
		}
	}


	public static bool hasReceivedNegativeMoneyWarning()
	{
		return GameStateController.playerBoolForKey("hasGoneIntoNegatives");
	}

	/// <summary>
	/// Cash of exactly 0 does nothing. The first negative balance only sets the
	/// "hasGoneIntoNegatives" flag and plays the money intro. Any later negative balance plays the
	/// out-of-money narrative, and its callback marks the game lost.
	/// </summary>
	public void checkForOutOfMoney()
	{
		if (cash < 0)
		{
			if (hasReceivedNegativeMoneyWarning())
			{
				TutorialNarrativeController.instance.kickOffNarrativeInTime(0f, "game_end_run_out_of_money", "run_out_of_money", () =>
				{
					GameSaveController.instance.completeGameLost();
					EndOfGamePanel.ShowEndOfTheGame("end_of_game_money");
				});
			}
			else
			{
				GameStateController.setPlayerBoolForKey("hasGoneIntoNegatives", true);
				TutorialNarrativeController.instance.kickOffNarrativeInTime(0f, "tute_intro_money", "intro_moneyRunOut");
			}
		}
	}


	public bool isSalaryDueNow()
	{
		return matchesLeftUntilSalaryDue <= 0;
	}

	/// <summary>
	/// True when one more qualifying tournament will make salary due, e.g. a countdown of 1 that
	/// tournamentComplete then drops to 0.
	/// </summary>
	public bool isSalaryDueThisCycle()
	{
		return matchesLeftUntilSalaryDue == 1;
	}

	private void incrementCurrentWeekCounter()
	{
		currentWeek++;
		NotificationServer.instance.postNotification("WeekHasChanged");
	}

    /// <summary>
    /// Rounds numbered 1 or below do not count. With salaryMatchFrequency of 2, two later-round
    /// tournaments make salary due.
    /// </summary>
    void tournamentComplete()
    {
        if (TournamentController.instance.getRoundNumberWeJustPlayed() > 1)
        {
            matchesLeftUntilSalaryDue--;
        }
    }

    /// <summary>
    /// The team and its shirt name must exist before athletes are added, because addAthleteToRoster
    /// dresses them and notifies teammates. The first salary is paid straight from the starting
    /// cash, which also replaces the field's initial countdown with the configured frequency. One
    /// saveState plus GameStateController.save then persists the result.
    /// </summary>
    public void configurePlayerTeam(string team, string logoName)
    {
        MDebug.LogCarnation($"[Team Controller] We are setting up a new team: [{team}]");

        playersTeam = new Team();
        playersTeam.fixtureIndex = PlayerTeamFixtureIndex;
        playersTeam.teamName = team;
        logoAssetName = logoName;
        playersTeam.teamLogo = LeagueManager.instance.playerLogoWithName(logoAssetName);
        playersTeam.shirtName = LeagueManager.instance.getShirtNameForLogoName(logoAssetName);
        cash = EnvironmentController.intForKey("team starting cash");


        statelist = new GameStateList("teamControl");

        foreach (var startingAthleteStateId in startingAthleteStateIds)
        {
            var startingAthlete = AthleteRoster.instance.getAthleteByID(startingAthleteStateId);
            addAthleteToRoster(startingAthlete, false);
        }

        RoomController.instance.emptyAthleteSlots();

        payAthletesSalary();
        currentWeek = 1;
        saveState();
        GameStateController.save();
    }

    /// <summary>
    /// Fields are read in exactly the order saveState pushes them; reordering either method
    /// misaligns every later value. The logo and shirt are rebuilt from the stored logo name rather
    /// than saved themselves.
    /// </summary>
    void loadState()
    {
        statelist = new GameStateList("teamControl");

        playersTeam = new Team();
        playersTeam.fixtureIndex = PlayerTeamFixtureIndex;
        playersTeam.teamName = statelist.nextString();
        logoAssetName = statelist.nextString();
        cash = statelist.nextInt();
        totalFollowers = statelist.nextInt();
        matchesLeftUntilSalaryDue = statelist.nextInt(EnvironmentController.intForKey("salaryMatchFrequency"));
        currentWeek = statelist.nextInt(1);

        playersTeam.teamLogo = LeagueManager.instance.playerLogoWithName(logoAssetName);
        playersTeam.shirtName = LeagueManager.instance.getShirtNameForLogoName(logoAssetName);

        playersTeam.loadState();

        FinanceRecords.Load();
    }

    /// <summary>
    /// Returns without writing when no team exists yet, so a SaveState notification before setup
    /// leaves stored data alone. Push order here must match the reads in loadState.
    /// </summary>
    void saveState()
    {
        if (playersTeam == null)
        {
            return;
        }

        statelist = new GameStateList("teamControl");
        statelist.reset();
        statelist.pushState(playersTeam.teamName);
        statelist.pushState(logoAssetName);
        statelist.pushState(cash);
        statelist.pushState(totalFollowers);
        statelist.pushState(matchesLeftUntilSalaryDue);
        statelist.pushState(currentWeek);
        playersTeam.saveState();
        statelist.save();

        FinanceRecords.Save();
    }

    /// <summary>
    /// Lets the team unload its own data, then resets the team state list.
    /// </summary>
    void unloadState()
    {
        if (playersTeam != null)
        {
            playersTeam.unloadState();
        }

        statelist = new GameStateList("teamControl");
        statelist.reset();
    }

    /// <summary>
    /// Word lists load lazily on first call. Two separate random draws pick the pattern: about 15%
    /// adjective-verb-noun, then half of the rest (42.5%) adjective-noun, and the remaining 42.5%
    /// verb-noun.
    /// </summary>
    public string randomTeamName()
    {
        if (randomNouns.Count == 0)
        {
            fillRandomLists();
        }

        if (UnityEngine.Random.value > 0.85f)
        {
            return string.Format("{0} {1} {2}", randomAdjectives.PickRandom(), randomVerbs.PickRandom(), randomNouns.PickRandom());
        }

        if (UnityEngine.Random.value > 0.5f)
        {
            return string.Format("{0} {1}", randomAdjectives.PickRandom(), randomNouns.PickRandom());
        }

        return string.Format("{0} {1}", randomVerbs.PickRandom(), randomNouns.PickRandom());
    }

    /// <summary>
    /// Every line after the first must have at least three tab-separated columns, because columns
    /// 0–2 are read directly. Member names are taken one per line from randomNameList.
    /// </summary>
    private void fillRandomLists()
    {
        randomAdjectives.Clear();
        randomVerbs.Clear();
        randomNouns.Clear();
        string[] words = randomWordList.text.Split('\n');
        for (int i = 1; i < words.Length; ++i)
        {
            string[] split = words[i].Split('\t');
            randomAdjectives.Add(split[0]);
            randomVerbs.Add(split[1]);
            randomNouns.Add(split[2]);
        }

        randomMemberNames.Clear();
        randomMemberNames.AddRange(randomNameList.text.Split('\n'));
    }

    /// <summary>
    /// The shuffle bag is refilled from the full name list whenever it is empty, so names repeat
    /// only after the bag runs out. "NAME ERROR" is returned if the name list itself has no
    /// entries.
    /// </summary>
    public string randomMemberName()
    {
        if (randomMemberNames.Count == 0)
        {
            fillRandomLists();
        }

        if (nameBag.Count == 0)
        {
            nameBag.Clear();
            nameBag.AddRange(randomMemberNames);
        }


        if (nameBag.Count == 0)
        {
            return "NAME ERROR";
        }

        return nameBag.Next();
    }

    /// <summary>
    /// An event override takes precedence; otherwise the athlete with the first roster ID is
    /// returned, or null for an empty roster. athlete2 follows the same rule with the second ID.
    /// </summary>
    public Athlete athlete1()
    {
        if (athleteOne == null && playersTeam.athletesOnTeamIds.Count > 0)
        {
            var id = playersTeam.athletesOnTeamIds[0];
            return AthleteRoster.instance.getAthleteByID(id);
        }
        else
        {
            return athleteOne;
        }
    }

    public Athlete athlete2()
    {
        if (athleteTwo == null && playersTeam.athletesOnTeamIds.Count > 1)
        {
            var id = playersTeam.athletesOnTeamIds[1];
            return AthleteRoster.instance.getAthleteByID(id);
        }
        else
        {
            return athleteTwo;
        }
    }

    public void setAthlete1ForEvent(Athlete theAthlete)
    {
        athleteOne = theAthlete;
    }

    public void setAthlete2ForEvent(Athlete theAthlete)
    {
        athleteTwo = theAthlete;
    }

    /// <summary>
    /// Teammates are told about the hire before the newcomer is assigned, so the loop never
    /// includes the new athlete. Followers are recomputed before recruit bias, ego and clout are
    /// applied. Pass saveNow false when adding in bulk and saving once afterwards.
    /// </summary>
    public void addAthleteToRoster(Athlete theAthlete, bool saveNow = true)
    {
        if (theAthlete == null)
        {
            MDebug.LogError("[TeamController]Attempting to add a null athlete to the roster!");
            return;
        }

        theAthlete.setupTeamRelations();

        // tell current team members about new hire so they can incur bias
        var currentAthletes = playersTeam.getCurrentAthletesOnTeam();
        for (int i = 0; i < currentAthletes.Count; ++i)
        {
            currentAthletes[i].newPlayerHire(theAthlete);
        }

        theAthlete.setShirt(playersTeam.shirtName);
        playersTeam.assignAthlete(theAthlete.stateID);
        RoomController.instance.assignNewAthlete(theAthlete);
        assignTotalFollowers();
        theAthlete.applyRecruitBiasPoints();
        theAthlete.setOptimalEgo();
        theAthlete.setClout();
        if (saveNow)
        {
            saveState();
        }

        
    }

    /// <summary>
    /// Removes the ID from the team's list directly, unlike the int overload used by fireAthlete
    /// and clearRoster. Removal comes first, so the departing athlete is not among those told about
    /// the firing. No save happens here.
    /// </summary>
    public void removeAthleteFromRoster(Athlete theAthlete)
    {
        if (theAthlete == null)
        {
            MDebug.LogError("TRYING TO REMOVE A NULL ATHLETE!");
            return;
        }

        playersTeam.athletesOnTeamIds.Remove(theAthlete.stateID);

        var currentAthletes = playersTeam.getCurrentAthletesOnTeam();
        for (int i = 0; i < currentAthletes.Count; ++i)
        {
            currentAthletes[i].newFire(theAthlete.stateID);
        }

        assignTotalFollowers();
    }

    public List<Athlete> currentRoster()
    {
        return playersTeam.getCurrentAthletesOnTeam();
    }

    public List<int> currentRosterIds()
    {
        return playersTeam.athletesOnTeamIds;
    }

    public string teamName()
    {
        return playersTeam.teamName;
    }

    public int rank()
    {
        return playersTeam.rank;
    }

    public SVGAsset teamLogo()
    {
        return playersTeam.teamLogo;
    }

    /// <summary>
    /// Negative or past-the-end indexes return null instead of throwing.
    /// </summary>
    public Athlete athleteAtIndex(int index)
    {
        if (index < 0)
        {
            return null;
        }

        if (playersTeam.athletesOnTeamIds.Count > index)
        {
            var id = playersTeam.athletesOnTeamIds[index];
            return AthleteRoster.instance.getAthleteByID(id);
        }
        else
        {
            return null;
        }
    }

    public void updateWinsAndLosses(int wins, int losses)
    {
        playersTeam.wins = wins;
        playersTeam.losses = losses;
    }

    /// <summary>
    /// Iterates a copy of the IDs, so the loop is unaffected if removal changes the team's list.
    /// Unlike fireAthlete, teammates are not notified and followers are not recomputed.
    /// </summary>
    public void clearRoster()
    {
        foreach (int stateID in new List<int>(playersTeam.athletesOnTeamIds))
        {
            removeAthleteFromRoster(stateID);
        }
    }

    void removeAthleteFromRoster(int stateID)
    {
        playersTeam.removeAthleteFromTeam(stateID);
    }

    #region Money

    /// <summary>
    /// A cost equal to the current cash is affordable.
    /// </summary>
    public bool canAfford(int cost)
    {
        return cash >= cost;
    }

	public bool isOutOfMoney()
	{
		return cash < 0;
	}

    /// <summary>
    /// No balance check, so cash can go negative; checkForOutOfMoney handles that case separately.
    /// Special records store the cost as a negative amount, and every call saves state.
    /// </summary>
    public void spend(int cost, string details, bool recordAsSpecial = true)
    {
        cash -= cost;

        if (recordAsSpecial)
        {
            FinanceRecords.RecordSpecial(details, -cost);
        }

        saveState();
    }

    /// <summary>
    /// Zero or negative awards return before any change, so they also play no sound and write no
    /// record.
    /// </summary>
    public void getPaid(int cashAwarded, bool playSound, string details = "", bool recordAsSpecial = false)
    {
        if (cashAwarded <= 0)
        {
            return;
        }
        cash += cashAwarded;

        if (playSound)
        {
            playCashAwardedSound(cashAwarded);
        }

        if (recordAsSpecial)
        {
            FinanceRecords.RecordSpecial(details, cashAwarded);
        }
        saveState();
    }

    /// <summary>
    /// The threshold is exclusive: 200 plays the small sound and 201 plays the normal one.
    /// </summary>
    public void playCashAwardedSound(int cashAwarded)
    {
        if (cashAwarded > 200)
        {
            NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_reward_normal");
        }
        else
        {
            NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_reward_small");
        }
    }

    /// <summary>
    /// The total is deducted as one spend that is not recorded as special, and a salary payment is
    /// then recorded for each athlete. The countdown resets afterwards.
    /// </summary>
    void payAthletesSalary()
    {
        var totalSalary = 0;

        var athletes = currentRoster();

        for (int i = 0; i < athletes.Count; ++i)
        {
            totalSalary += athletes[i].salary;
        }

        spend(totalSalary, "Athlete Salary", false);

        for (int i = 0; i < athletes.Count; ++i)
        {
            FinanceRecords.RecordSalaryPayment(athletes[i]);
        }

        matchesLeftUntilSalaryDue = EnvironmentController.intForKey("salaryMatchFrequency");
    }

    /// <summary>
    /// Income is recorded through RecordLeagueIncome, and getPaid is told not to record it as
    /// special, so the payment is logged once.
    /// </summary>
    private void getPaidFromLeague()
    {
        var amount = EnvironmentController.intForKey("salaryFromLeague");
        FinanceRecords.RecordLeagueIncome(amount);
        getPaid(amount, false, string.Empty, false);
    }

    #endregion

    #region Followers

    /// <summary>
    /// The target is the sum of every rostered athlete's followers. From zero it snaps to the
    /// target; otherwise it animates, e.g. from 1000 to 1500 at lerpValue 0.5 it shows 1250
    /// (truncated to int). The completion callback sets the exact target.
    /// </summary>
    public void assignTotalFollowers()
    {
        var athletes = currentRoster();

        var maxPossibleFollowers = 0;

        for (int i = 0; i < athletes.Count; ++i)
        {
            maxPossibleFollowers += athletes[i].totalFollowers();
        }

        if (totalFollowers == 0)
        {
            totalFollowers = maxPossibleFollowers;
        }
        else
        {
            var time = EnvironmentController.floatForKey("lerpTimeBetweenfollowers");

            var lastValue = totalFollowers;
            AnimationHelper.lerpMe(this, time, delegate (float lerpValue)
                {
                    totalFollowers = (int)Mathf.Lerp(lastValue, maxPossibleFollowers, lerpValue);
                },
                delegate
                {
                    totalFollowers = maxPossibleFollowers;
                });
        }
    }

    #endregion

    public void updateWinLossStats(bool wonMatch)
    {
        var athletes = currentRoster();

        for (int i = 0; i < athletes.Count; ++i)
        {
            if (wonMatch)
            {
                athletes[i].wins++;
            }
            else
            {
                athletes[i].losses++;
            }
        }

        saveState();
    }

    /// <summary>
    /// Requires a non-empty roster, because Max on an empty sequence throws. Ties are broken in
    /// steps: with wins {5,5,3} the 3 is dropped; if the remaining losses are {2,1}, the athlete
    /// with 1 loss wins. Any remaining tie goes to the highest "lane skill", and the earliest
    /// athlete wins on equal skill.
    /// </summary>
    public Athlete getAthleteWithMostWins()
    {
        var athletes = currentRoster();

        var maxWins = athletes.Max(athlete => athlete.wins);
        athletes.RemoveAll(athlete => athlete.wins < maxWins);

        if (athletes.Count == 1)
        {
            MDebug.LogPurple($"[TeamController] returning most wins athlete on high win count: [{maxWins}]");
            return athletes[0];
        }

        var minLosses = athletes.Min(athlete => athlete.losses);
        athletes.RemoveAll(athlete => athlete.losses > minLosses);

        if (athletes.Count == 1)
        {
            MDebug.LogPurple($"[TeamController] returning most wins athlete on lowest loss count:[{minLosses}]");
            return athletes[0];
        }

        var bestAthlete = athletes[0];
        var bestStat = bestAthlete.valueForStat("lane skill");

        for (int i = 1; i < athletes.Count; ++i)
        {
            if (athletes[i].valueForStat("lane skill") > bestStat)
            {
                bestAthlete = athletes[i];
                bestStat = bestAthlete.valueForStat("lane skill");
            }
        }

        MDebug.LogPurple($"[TeamController] returning most wins athlete on highest lane skill: [{bestStat}]");
        return bestAthlete;
    }

    #region Room Related

    /// <summary>
    /// The limit comes from the "maximumTeamCount" setting, and reaching it counts as full.
    /// </summary>
    public bool teamIsAtCapacity()
    {
        if (currentRoster().Count >= EnvironmentController.intForKey("maximumTeamCount"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Two alternates is the fixed cap.
    /// </summary>
    public bool alternatesAtCapacity()
    {
        if (playersTeam.getAlternateCount() >= 2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A lane index of -1 marks that lane as unfilled on the player's team.
    /// </summary>
    public bool fitsInEmptyLane(AthleteLane lane)
    {
        if (lane == AthleteLane.top && playersTeam.topLane == -1)
        {
            return true;
        }
        if (lane == AthleteLane.mid && playersTeam.midLane == -1)
        {
            return true;
        }
        if (lane == AthleteLane.bottom && playersTeam.bottomLane == -1)
        {
            return true;
        }
        if (lane == AthleteLane.support && playersTeam.supportLane == -1)
        {
            return true;
        }
        if (lane == AthleteLane.roam && playersTeam.roamLane == -1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Lanes are added in a fixed order: top, mid, bottom, support, roam.
    /// </summary>
    public List<AthleteLane> emptyLanes()
    {
        var lanes = new List<AthleteLane>();
        if (playersTeam.topLane == -1)
        {
            lanes.Add(AthleteLane.top);
        }
        if (playersTeam.midLane == -1)
        {
            lanes.Add(AthleteLane.mid);
        }
        if (playersTeam.bottomLane == -1)
        {
            lanes.Add(AthleteLane.bottom);
        }
        if (playersTeam.supportLane == -1)
        {
            lanes.Add(AthleteLane.support);
        }
        if (playersTeam.roamLane == -1)
        {
            lanes.Add(AthleteLane.roam);
        }

        return lanes;
    }

    /// <summary>
    /// Teammates are notified and state is saved before the detail panel closes and the room, bias
    /// points and followers are updated.
    /// </summary>
    public void fireAthlete(Athlete athlete)
    {
        MDebug.LogChatreuse($"[Team Controller] We are firing the athlete {athlete.conjurerName}");
        // The private int overload goes through Team.removeAthleteFromTeam, which frees the lane;
        // each teammate then frees the relation slot that held the fired athlete.
        removeAthleteFromRoster(athlete.stateID);
        var currentAthletes = currentRoster();
        for (int i = 0; i < currentAthletes.Count; ++i)
        {
            currentAthletes[i].newFire(athlete.stateID);
        }
        saveState();
        MenuController.hideUI("teamMemberDetailPanel");
        RoomController.instance.removeAthlete(athlete);
        athlete.applyReverseBiasPoints();
        assignTotalFollowers();
    }

    /// <summary>
    /// True only if another rostered athlete plays the same lane, e.g. the sole mid-lane athlete
    /// cannot be fired.
    /// </summary>
    public bool canFireAthlete(Athlete athleteToFire)
    {
        var lane = athleteToFire.lanePosition;

        var allAthletesOnTeam = currentRoster();

        for (int i = 0; i < allAthletesOnTeam.Count; ++i)
        {
            if (allAthletesOnTeam[i].stateID == athleteToFire.stateID)
            {
                continue;
            }

            if (allAthletesOnTeam[i].lanePosition == lane)
            {
                return true;
            }
        }

        return false;
    }

    public bool athleteOnTeamHasTag(string tag)
    {
        return currentRoster().Exists(athlete=>athlete.hasTag(tag));
    }

    #endregion

	/// <summary>
	/// Each athlete gains 100 rest, reduced proportionally only by negative headspace: headspace
	/// -30 gives 100 × 0.7 = 70. Headspace of -100 gives 0, and -150 gives -50.
	/// </summary>
	public void restoreRestToTeam()
	{
		var players = currentRoster();

		for (int i = 0; i < players.Count; ++i)
		{
			var increaseRestBy = 100f;

			var headspace = players[i].valueForStat("headspace");

			if (headspace < 0f)
			{
				increaseRestBy *= (1f + headspace / 100f);
			}

			players[i].incrementStat("rest", increaseRestBy);
		}
	}

	/// <summary>
	/// Both thresholds are inclusive: average wellbeing of 20 or below, or average distress of 80
	/// or above, counts as stressed.
	/// </summary>
	public bool isTeamStressedOut()
	{
		if (playersTeam.getAverageTeamWellbeing() <= 20f)
		{
			return true;
		}

		if (playersTeam.getAverageTeamDistress() >= 80f)
		{
			return true;
		}

		return false;
	}


	public void addMoney()
	{
	}
}
