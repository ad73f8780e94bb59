/*
 * Holds the stat tables that data commands define at boot, and uses them to give athletes stats,
 * derive their lane, champion class and champion, and keep stats moving during play. bootstrap
 * registers one handler per command and three notification observers; bootstrapDidComplete then
 * reads the tick length and the relationship stat list from config. Generation goes through
 * setupAthleteStats: each defined stat is rolled, assigned or zeroed, then the final checks run
 * and lane and class points are scored. After "LoadGame" a coroutine runs ongoing checks and
 * status tag effects over the roster each tick, while wellbeing and hourly notes apply headspace
 * events and threshold checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

/// <summary>
/// Several static helpers read their data through StatManager.instance, so they depend on the
/// singleton instance existing and its tables having been filled by the define commands.
/// </summary>
public class StatManager : SingletonMono<StatManager>, IBootable
{
	/// <summary>
	/// Filled both from the inspector and by defineStatMetricValues. Ranges are matched by statId,
	/// and "default" entries serve any stat that has none of its own.
	/// </summary>
	[Header("For Stat Generation")]
	public List<StatMetricRange> statMetricRanges = new List<StatMetricRange>();

	/// <summary>
	/// Searched in order by getTagColour; the first entry whose metric matches wins.
	/// </summary>
	public List<TagColouring> tagColours = new List<TagColouring>();

	/// <summary>
	/// Matched against a stat's lowercased id first and then its grouping, so a grouping match
	/// replaces a stat match, and a later entry replaces an earlier one.
	/// </summary>
	[Tooltip("Curves for when rolling certain stats! Not all stats need to be in here, just the ones you want a custom curve for.")]
	public List<StatCurves> statRollCurves = new List<StatCurves>();

	/// <summary>
	/// Used by getValueFromCurve whenever no entry in statRollCurves matches, so it needs a curve
	/// assigned.
	/// </summary>
	public StatCurves defaultStatRollCurve;

	/// <summary>
	/// Filled by the defineSalaryModifier command.
	/// </summary>
	public List<SalaryModifer> salaryModifiers = new List<SalaryModifer>();

	/// <summary>
	/// Run once per athlete in finalStatCheck, in definition order.
	/// </summary>
	private List<StatCheck> finalStatChecks = new List<StatCheck>();

	/// <summary>
	/// Run on every roster athlete at each stat update tick, in definition order.
	/// </summary>
	private List<StatCheck> ongoingStatChecks = new List<StatCheck>();

	/// <summary>
	/// Keyed by tagId; athletes hold only tag ids, which are looked up here for their effects.
	/// </summary>
	private MappedList<StatusTag> statusTags = new MappedList<StatusTag>();

	/// <summary>
	/// Several entries can share an activityId, and applyHeadspaceEvents applies every one of them
	/// in definition order.
	/// </summary>
	private List<HeadspaceEvent> headspaceEvents = new List<HeadspaceEvent>();

	/// <summary>
	/// Keyed by want stat id; lowerRange and higherRange give the multiplier that a stat's own
	/// range is mapped onto.
	/// </summary>
	private MappedList<WantStatMultiplierRange> wantStatMultiplierRanges = new MappedList<WantStatMultiplierRange>();

	/// <summary>
	/// Keyed by lane name; getLaneForAthlete asks for "top", "mid", "bottom", "bottomsupport" and
	/// "roam".
	/// </summary>
	private MappedList<PointsHolder> lanePointsHolder = new MappedList<PointsHolder>();

	/// <summary>
	/// Keyed by class name; getChampionClassForAthlete asks for "fighter", "carry", "support" and
	/// "tank".
	/// </summary>
	private MappedList<PointsHolder> classPointsHolder = new MappedList<PointsHolder>();

	/// <summary>
	/// Searched in definition order, and the first range that contains a value supplies its
	/// modifier, so the order of definitions matters where ranges overlap.
	/// </summary>
	private List<RelationshipModifier> relationshipModifiers = new List<RelationshipModifier>();

	/// <summary>
	/// Filled once in bootstrapDidComplete from the comma-separated config value.
	/// </summary>
	private List<string> statsForRelationshipCalculation = new List<string>();

	/// <summary>
	/// Keyed by statID. Its index order is the order of the defineStat commands, which is the order
	/// stats are added to new athletes.
	/// </summary>
	private MappedList<AthleteStatMeta> statMetaMap = new MappedList<AthleteStatMeta>();

	/// <summary>
	/// Keeps the stat check coroutine looping; startCheckingStats sets it to true.
	/// </summary>
	private bool updateAthleteStats;

	/// <summary>
	/// Read in bootstrapDidComplete. The coroutine builds its wait from this value once on start,
	/// so a changed value takes effect only after a restart.
	/// </summary>
	private float secondsPerStatUpdateTick;

	/// <summary>
	/// The static parse tables are built in the static constructor and map lowercase text from data
	/// files to enum members.
	/// </summary>
	private static Dictionary<string, StatMetric> metricParse;

	private static Dictionary<string, AAB> aabParse;

	private static Dictionary<string, StatPronoun> statPronounParse;

	private static Dictionary<string, Style> styleParse;

	private static Dictionary<string, Sexuality> sexualityParse;

	private static Dictionary<string, EthnicIdentity> ethnicIdentityParse;

	private static Dictionary<string, Gender> genderParse;

	private static Dictionary<string, AthleteLane> athleteLaneParse;

	/// <summary>
	/// The registered command names are what the data files must use, and three of them differ from
	/// their method names: "defineFinalCheck", "defineOngoingChecks" and "defineStatusTag".
	/// completion is called synchronously once registration is done.
	/// </summary>
	public void bootstrap(Action completion)
	{
		CommandDispatch.dispatcher.registerFunction("defineStat", defineStat);
		CommandDispatch.dispatcher.registerFunction("defineStatMetricValues", defineStatMetricValues);
		CommandDispatch.dispatcher.registerFunction("defineSalaryModifier", defineSalaryModifier);
		CommandDispatch.dispatcher.registerFunction("defineFinalCheck", defineFinalStatChecks);
		CommandDispatch.dispatcher.registerFunction("defineOngoingChecks", defineOngoingStatChecks);
		CommandDispatch.dispatcher.registerFunction("defineStatusTag", defineStatusTags);
		CommandDispatch.dispatcher.registerFunction("defineWantStatMultiplier", defineWantStatMultiplier);
		CommandDispatch.dispatcher.registerFunction("defineHeadspaceEvent", defineHeadspaceEvent);
		CommandDispatch.dispatcher.registerFunction("defineLanePointsHolder", defineLanePointsHolder);
		CommandDispatch.dispatcher.registerFunction("defineClassPointsHolder", defineClassPointsHolder);
		CommandDispatch.dispatcher.registerFunction("defineRelationshipModifier", defineRelationshipModifier);
		NotificationServer.instance.addObserver(base.gameObject, "LoadGame", startGame);
		NotificationServer.instance.addObserver(base.gameObject, "WellbeingEvent", checkWellbeing);
		NotificationServer.instance.addObserver(base.gameObject, "HourHasChanged", checkHeadspaceThreshold);
		completion();
	}

	/// <summary>
	/// Returning true makes bootstrapDidComplete run, which is where the config values below are
	/// read.
	/// </summary>
	public bool shouldCallBootstrapDidComplete()
	{
		return true;
	}

	public void bootstrapDidComplete(Action completion)
	{
		// Must be set before startCheckingStats runs, because the coroutine builds its
		// WaitForSeconds from this value.
		secondsPerStatUpdateTick = EnvironmentController.floatForKey("gameStatUpdateTick");
		fillupRelationshipCalculationList();
		completion();
	}

	private void startGame()
	{
		startCheckingStats();
	}

	private void defineStat(Command theCommand)
	{
		AthleteStatMeta athleteStatMeta = new AthleteStatMeta(theCommand);
		statMetaMap.Add(athleteStatMeta, athleteStatMeta.statID);
	}

	/// <summary>
	/// Arguments from index 1: metric text, lower limit, upper limit, stat id. Unknown metric text
	/// becomes average through fastParseMetric.
	/// </summary>
	private void defineStatMetricValues(Command theCommand)
	{
		StatMetricRange statMetricRange = new StatMetricRange();
		int index = 1;
		string metricString = theCommand[index++];
		statMetricRange.statMetric = fastParseMetric(metricString);
		statMetricRange.lowerRangeLimit = theCommand.floatForArg(index++);
		statMetricRange.upperRangeLimit = theCommand.floatForArg(index++);
		statMetricRange.statId = theCommand[index++];
		statMetricRanges.Add(statMetricRange);
	}

	/// <summary>
	/// Arguments from index 1: stat id, lower range, upper range.
	/// </summary>
	private void defineSalaryModifier(Command theCommand)
	{
		SalaryModifer salaryModifer = new SalaryModifer();
		int index = 1;
		salaryModifer.statId = theCommand[index++];
		salaryModifer.lowerRange = theCommand.floatForArg(index++);
		salaryModifer.upperRange = theCommand.floatForArg(index++);
		salaryModifiers.Add(salaryModifer);
	}

	/// <summary>
	/// Arguments from index 1: tag id; affected stats as "target:stat[:amount]" entries separated
	/// by commas, or "none"; "command:value"; exclusions separated by commas, or "none"; hidden
	/// flag; column; expiry as an int; icon key. For "self:grit:2, others:wit" two entries are
	/// made, the second without an amount.
	/// </summary>
	private void defineStatusTags(Command theCommand)
	{
		StatusTag statusTag = new StatusTag();
		int index = 1;
		statusTag.tagId = theCommand[index++];
		statusTag.affectedStats = new List<AffectedStatCommand>();
		string affectedStatsString = theCommand[index++];
		if (affectedStatsString != "none")
		{
			string[] affectedStatEntries = affectedStatsString.Split(',');
			for (int i = 0; i < affectedStatEntries.Length; i++)
			{
				AffectedStatCommand affectedStatCommand = new AffectedStatCommand();
				string entry = affectedStatEntries[i].Trim();
				string[] entryParts = entry.Split(':');
				// An entry without a colon is still added, but with its target and stat left
				// unset.
				if (entryParts.Length > 1)
				{
					affectedStatCommand.target = entryParts[0];
					affectedStatCommand.statAffected = entryParts[1];
					if (entryParts.Length > 2)
					{
						// Invariant culture makes "0.5" parse the same under any system locale;
						// text that is not a number throws.
						affectedStatCommand.incrementAmount = float.Parse(entryParts[2], CultureInfo.InvariantCulture);
					}
				}
				statusTag.affectedStats.Add(affectedStatCommand);
			}
		}
		// Text without a colon leaves affectCommand and affectValue unset, so the tag then has no
		// effect in calculateStatusTagAffects.
		string[] commandParts = theCommand[index++].Split(':');
		if (commandParts.Length > 1)
		{
			statusTag.affectCommand = commandParts[0];
			statusTag.affectValue = float.Parse(commandParts[1], CultureInfo.InvariantCulture);
		}
		statusTag.tagExclusions = new List<string>();
		string exclusionsString = theCommand[index++];
		if (exclusionsString != "none")
		{
			string[] exclusions = exclusionsString.Split(',');
			for (int j = 0; j < exclusions.Length; j++)
			{
				string item = exclusions[j].Trim();
				statusTag.tagExclusions.Add(item);
			}
		}
		statusTag.isHiddenTag = theCommand.boolForArg(index++);
		statusTag.showInColumn = theCommand[index++];
		statusTag.expires = theCommand.intForArg(index++);
		statusTag.statusIconKey = theCommand[index++];
		statusTags.Add(statusTag, statusTag.tagId);
	}

	/// <summary>
	/// Arguments from index 1: target stat, source stats separated by commas, "grouping:action"
	/// such as "newvalue:subtraction", value. The third argument must contain a colon, since
	/// actionParts[1] is read without a check.
	/// </summary>
	private void defineFinalStatChecks(Command theCommand)
	{
		StatCheck statCheck = new StatCheck();
		int index = 1;
		statCheck.statID = theCommand[index++];
		statCheck.statsAffectedBy = new List<string>();
		string[] sourceStatIds = theCommand[index++].Split(',');
		for (int i = 0; i < sourceStatIds.Length; i++)
		{
			string item = sourceStatIds[i].Trim();
			statCheck.statsAffectedBy.Add(item);
		}
		string[] actionParts = theCommand[index++].Split(':');
		statCheck.actionGrouping = actionParts[0];
		statCheck.action = actionParts[1];
		statCheck.affectValue = theCommand.floatForArg(index++);
		finalStatChecks.Add(statCheck);
	}

	/// <summary>
	/// Same argument layout as defineFinalStatChecks, but the check is stored in the ongoing list,
	/// which runs on every tick.
	/// </summary>
	private void defineOngoingStatChecks(Command theCommand)
	{
		StatCheck statCheck = new StatCheck();
		int index = 1;
		statCheck.statID = theCommand[index++];
		statCheck.statsAffectedBy = new List<string>();
		string[] sourceStatIds = theCommand[index++].Split(',');
		for (int i = 0; i < sourceStatIds.Length; i++)
		{
			string item = sourceStatIds[i].Trim();
			statCheck.statsAffectedBy.Add(item);
		}
		string[] actionParts = theCommand[index++].Split(':');
		statCheck.actionGrouping = actionParts[0];
		statCheck.action = actionParts[1];
		statCheck.affectValue = theCommand.floatForArg(index++);
		ongoingStatChecks.Add(statCheck);
	}

	/// <summary>
	/// Arguments from index 1: want stat id, activity id, activity group, wellbeing effect,
	/// distress effect, ongoing flag.
	/// </summary>
	private void defineHeadspaceEvent(Command theCommand)
	{
		HeadspaceEvent headspaceEvent = new HeadspaceEvent();
		int index = 1;
		headspaceEvent.wantStatId = theCommand[index++];
		headspaceEvent.activityId = theCommand[index++];
		headspaceEvent.activityGroup = theCommand[index++];
		headspaceEvent.wellbeingEffect = theCommand.floatForArg(index++);
		headspaceEvent.distressEffect = theCommand.floatForArg(index++);
		headspaceEvent.ongoing = theCommand.boolForArg(index++);
		headspaceEvents.Add(headspaceEvent);
	}

	/// <summary>
	/// Arguments from index 1: want stat id, then the multiplier at the bottom and at the top of
	/// that stat's range.
	/// </summary>
	private void defineWantStatMultiplier(Command theCommand)
	{
		WantStatMultiplierRange wantStatMultiplierRange = new WantStatMultiplierRange();
		int index = 1;
		wantStatMultiplierRange.wantStatId = theCommand[index++];
		wantStatMultiplierRange.lowerRange = theCommand.floatForArg(index++);
		wantStatMultiplierRange.higherRange = theCommand.floatForArg(index++);
		wantStatMultiplierRanges.Add(wantStatMultiplierRange, wantStatMultiplierRange.wantStatId);
	}

	/// <summary>
	/// Arguments 2 to 6 are the weights, in fixed order, for professionalism, grit, wit,
	/// friendliness and physicality.
	/// </summary>
	private void defineLanePointsHolder(Command theCommand)
	{
		// Argument 1 is the lane key. The weights are read as ints. A lane that getLaneForAthlete
		// asks for but that was never defined scores 0 and logs an error.
		PointsHolder pointsHolder = new PointsHolder();
		string key = theCommand[1];
		PointsModifer professionalismModifier = new PointsModifer();
		professionalismModifier.statId = "professionalism";
		professionalismModifier.modifier = theCommand.intForArg(2);
		pointsHolder.modifiers.Add(professionalismModifier);
		PointsModifer gritModifier = new PointsModifer();
		gritModifier.statId = "grit";
		gritModifier.modifier = theCommand.intForArg(3);
		pointsHolder.modifiers.Add(gritModifier);
		PointsModifer witModifier = new PointsModifer();
		witModifier.statId = "wit";
		witModifier.modifier = theCommand.intForArg(4);
		pointsHolder.modifiers.Add(witModifier);
		PointsModifer friendlinessModifier = new PointsModifer();
		friendlinessModifier.statId = "friendliness";
		friendlinessModifier.modifier = theCommand.intForArg(5);
		pointsHolder.modifiers.Add(friendlinessModifier);
		PointsModifer physicalityModifier = new PointsModifer();
		physicalityModifier.statId = "physicality";
		physicalityModifier.modifier = theCommand.intForArg(6);
		pointsHolder.modifiers.Add(physicalityModifier);
		lanePointsHolder.Add(pointsHolder, key);
	}

	/// <summary>
	/// Uses the same layout and fixed stat order as defineLanePointsHolder, but stores the holder
	/// under a champion class key.
	/// </summary>
	private void defineClassPointsHolder(Command theCommand)
	{
		PointsHolder pointsHolder = new PointsHolder();
		string key = theCommand[1];
		PointsModifer professionalismModifier = new PointsModifer();
		professionalismModifier.statId = "professionalism";
		professionalismModifier.modifier = theCommand.intForArg(2);
		pointsHolder.modifiers.Add(professionalismModifier);
		PointsModifer gritModifier = new PointsModifer();
		gritModifier.statId = "grit";
		gritModifier.modifier = theCommand.intForArg(3);
		pointsHolder.modifiers.Add(gritModifier);
		PointsModifer witModifier = new PointsModifer();
		witModifier.statId = "wit";
		witModifier.modifier = theCommand.intForArg(4);
		pointsHolder.modifiers.Add(witModifier);
		PointsModifer friendlinessModifier = new PointsModifer();
		friendlinessModifier.statId = "friendliness";
		friendlinessModifier.modifier = theCommand.intForArg(5);
		pointsHolder.modifiers.Add(friendlinessModifier);
		PointsModifer physicalityModifier = new PointsModifer();
		physicalityModifier.statId = "physicality";
		physicalityModifier.modifier = theCommand.intForArg(6);
		pointsHolder.modifiers.Add(physicalityModifier);
		classPointsHolder.Add(pointsHolder, key);
	}

	/// <summary>
	/// Arguments from index 1: modifier, then the lower and upper bounds of the stat gap it applies
	/// to.
	/// </summary>
	private void defineRelationshipModifier(Command theCommand)
	{
		int index = 1;
		RelationshipModifier relationshipModifier = new RelationshipModifier();
		relationshipModifier.modifier = theCommand.floatForArg(index++);
		relationshipModifier.differenceLowerRange = theCommand.floatForArg(index++);
		relationshipModifier.differenceUpperRange = theCommand.floatForArg(index++);
		relationshipModifiers.Add(relationshipModifier);
	}

	/// <summary>
	/// "grit, wit" becomes "grit" and "wit" after trimming. Add appends, so calling this a second
	/// time would list each stat twice.
	/// </summary>
	private void fillupRelationshipCalculationList()
	{
		string statList = EnvironmentController.stringForKey("statsForRelationshipCalculation");
		string[] statIds = statList.Split(',');
		for (int i = 0; i < statIds.Length; i++)
		{
			statsForRelationshipCalculation.Add(statIds[i].Trim());
		}
	}

	/// <summary>
	/// Every defined stat is added in definition order before the final checks, so checks and
	/// points can read any stat. rosterGeneration skips the team standing and attitude steps in
	/// finalStatCheck.
	/// </summary>
	public Athlete setupAthleteStats(Athlete athlete, bool rosterGeneration = false)
	{
		for (int i = 0; i < statMetaMap.Count; i++)
		{
			athlete = addNewStat(statMetaMap[i], athlete);
		}
		athlete = finalStatCheck(athlete, rosterGeneration);
		return athlete;
	}

	/// <summary>
	/// "roll" with any value but "random" and "none" both leave the value at 0, and only an
	/// unrecognised command logs an error. "assign" parses the value with invariant culture, and
	/// text that is not a number throws.
	/// </summary>
	private Athlete addNewStat(AthleteStatMeta statMeta, Athlete athlete)
	{
		float value = 0f;
		if (statMeta.rollCommand == "roll")
		{
			if (statMeta.rollValue == "random")
			{
				value = getRollForStat(statMeta);
			}
		}
		else if (statMeta.rollCommand == "rollmetric")
		{
			StatMetric metric = fastParseMetric(statMeta.rollValue);
			value = getRollForStatWithinMetric(metric, statMeta);
		}
		else if (statMeta.rollCommand == "assign")
		{
			value = float.Parse(statMeta.rollValue, CultureInfo.InvariantCulture);
		}
		else if (statMeta.rollCommand != "none")
		{
			MDebug.LogError("No roll command assigned for " + statMeta.statID + " so the stat is defaulting to zero");
		}
		athlete.addStat(statMeta.statID, value);
		return athlete;
	}

	/// <summary>
	/// Resets the win, loss and award counters and sets the enum stats; none of this depends on
	/// statMetaMap.
	/// </summary>
	public Athlete setCustomStats(Athlete athlete)
	{
		athlete.wins = 0;
		athlete.losses = 0;
		athlete.mvpAwards = 0;
		athlete.assignEnumStats();
		return athlete;
	}

	/// <summary>
	/// Stat checks run before scoring so that derived stats count toward lane and class, and the
	/// class is set before the champion because getChampionForAthlete reads athlete.championClass.
	/// </summary>
	public Athlete finalStatCheck(Athlete athlete, bool rosterGeneration = false)
	{
		if (!rosterGeneration)
		{
			athlete.calculateTeamStanding();
			athlete.calculateAttitudeTowardsTeam();
		}
		calculateStatChecks(athlete, finalStatChecks);
		athlete.lanePosition = getLaneForAthlete(athlete);
		athlete.championClass = getChampionClassForAthlete(athlete);
		athlete.champion = getChampionForAthlete(athlete);
		return athlete;
	}

	/// <summary>
	/// "bottomsupport" maps to AthleteLane.support in fastParseAthleteLane. When every lane scores
	/// below zero no key is chosen, and the lane falls back to top.
	/// </summary>
	public AthleteLane getLaneForAthlete(Athlete athlete)
	{
		MappedList<float> lanePoints = new MappedList<float>();
		lanePoints.Add(getPointsForLane("top", athlete), "top");
		lanePoints.Add(getPointsForLane("mid", athlete), "mid");
		lanePoints.Add(getPointsForLane("bottom", athlete), "bottom");
		lanePoints.Add(getPointsForLane("bottomsupport", athlete), "bottomsupport");
		lanePoints.Add(getPointsForLane("roam", athlete), "roam");
		string key = returnKeyWithHighestPoints(lanePoints);
		return fastParseAthleteLane(key);
	}

	public ChampionClass getChampionClassForAthlete(Athlete athlete)
	{
		MappedList<float> classPoints = new MappedList<float>();
		classPoints.Add(getPointsForClass("fighter", athlete), "fighter");
		classPoints.Add(getPointsForClass("carry", athlete), "carry");
		classPoints.Add(getPointsForClass("support", athlete), "support");
		classPoints.Add(getPointsForClass("tank", athlete), "tank");
		string key = returnKeyWithHighestPoints(classPoints);
		return ChampionManager.fastChampionClassParse(key);
	}

	/// <summary>
	/// Reads athlete.championClass as it stands, so callers set the class first, as finalStatCheck
	/// does.
	/// </summary>
	public static Champion getChampionForAthlete(Athlete athlete)
	{
		ChampionClass championClass = athlete.championClass;
		return ChampionManager.instance.getChampionForClass(championClass);
	}

	/// <summary>
	/// The score is the sum of each stat times its weight. With professionalism 50 at weight 2,
	/// grit 30 at weight 1 and all other weights 0, the score is 100 + 30 = 130.
	/// </summary>
	private float getPointsForLane(string key, Athlete athlete)
	{
		PointsHolder pointsHolder = lanePointsHolder.itemWithKey(key);
		if (pointsHolder == null)
		{
			MDebug.LogError("Couldn't find a holder with the key " + key);
			return 0f;
		}
		float points = 0f;
		for (int i = 0; i < pointsHolder.modifiers.Count; i++)
		{
			points += athlete.valueForStat(pointsHolder.modifiers[i].statId) * pointsHolder.modifiers[i].modifier;
		}
		return points;
	}

	/// <summary>
	/// Same weighted sum as getPointsForLane, taken from the class holders.
	/// </summary>
	private float getPointsForClass(string key, Athlete athlete)
	{
		PointsHolder pointsHolder = classPointsHolder.itemWithKey(key);
		if (pointsHolder == null)
		{
			MDebug.LogError("Couldn't find a holder with the key " + key);
			return 0f;
		}
		float points = 0f;
		for (int i = 0; i < pointsHolder.modifiers.Count; i++)
		{
			points += athlete.valueForStat(pointsHolder.modifiers[i].statId) * pointsHolder.modifiers[i].modifier;
		}
		return points;
	}

	public StatusTag getStatusTagMeta(string tagId)
	{
		StatusTag statusTag = statusTags.itemWithKey(tagId);
		return statusTag;
	}

	/// <summary>
	/// An unknown tag id counts as hidden.
	/// </summary>
	public bool isStatusTagHidden(string tagId)
	{
		StatusTag statusTag = statusTags.itemWithKey(tagId);
		if (statusTag == null)
		{
			return true;
		}
		return statusTag.isHiddenTag;
	}

	/// <summary>
	/// A key must score above the best so far to take over outright, starting from 0. A tie with
	/// the current best wins a coin flip, so later ties are favoured: with A, B and C all on 5, C
	/// wins half the time and A and B a quarter each.
	/// </summary>
	private string returnKeyWithHighestPoints(MappedList<float> points)
	{
		string result = string.Empty;
		float highestPoints = 0f;
		for (int i = 0; i < points.keys().Count; i++)
		{
			float keyPoints = points.itemWithKey(points.keys()[i]);
			if (keyPoints > highestPoints)
			{
				highestPoints = keyPoints;
				result = points.keys()[i];
			}
			else if (keyPoints == highestPoints)
			{
				// The draw must exceed 0.5, so a tie goes to the new key about half the time.
				float coinFlip = UnityEngine.Random.Range(0f, 1f);
				if (coinFlip > 0.5f)
				{
					highestPoints = keyPoints;
					result = points.keys()[i];
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Adds any stat that a saved athlete lacks, using the same roll rules as new athletes, then
	/// saves. Existing stats are left as they are and finalStatCheck is not run.
	/// </summary>
	public void addNewStatsToExistingAthletes()
	{
		List<Athlete> roster = TeamController.instance.currentRoster();
		for (int i = 0; i < statMetaMap.Count; i++)
		{
			for (int j = 0; j < roster.Count; j++)
			{
				if (!roster[j].hasStat(statMetaMap[i]))
				{
					roster[j] = addNewStat(statMetaMap[i], roster[j]);
				}
			}
		}
		GameSaveController.instance.saveState();
	}

	/// <summary>
	/// Returns the modifier of the first range containing the value, or 0 when no range does.
	/// </summary>
	private float getRelationshipModiferForValue(float value)
	{
		for (int i = 0; i < relationshipModifiers.Count; i++)
		{
			if (relationshipModifiers[i].isInRange(value))
			{
				return relationshipModifiers[i].modifier;
			}
		}
		return 0f;
	}

	/// <summary>
	/// Only the other athlete's friendliness scales the gaps, so the score can depend on the order
	/// of the two athletes. Example: friendliness 100 gives scale 0.5, a grit gap of 80 − 40
	/// becomes 20, and with a modifier of 5 for 20 the score is 100 − (20/10 + 5) = 93.
	/// </summary>
	public float getStartingRelationshipScoreForAthlete(Athlete athlete, Athlete otherAthlete)
	{
		float totalGap = 0f;
		float totalModifier = 0f;
		float gapScale = 1f - otherAthlete.valueForStat("friendliness") / 200f;
		for (int i = 0; i < statsForRelationshipCalculation.Count; i++)
		{
			float gap = (athlete.valueForStat(statsForRelationshipCalculation[i]) - otherAthlete.valueForStat(statsForRelationshipCalculation[i])) * gapScale;
			gap = Mathf.Abs(gap);
			float relationshipModiferForValue = getRelationshipModiferForValue(gap);
			totalGap += gap;
			totalModifier += relationshipModiferForValue;
		}
		float gapPenalty = totalGap / 10f;
		float score = 100f - (gapPenalty + totalModifier);
		// Keeps the starting score between -80 and 100.
		score = Mathf.Clamp(score, -80f, 100f);
		return score;
	}

	/// <summary>
	/// Returns null for an unknown stat id or for a stat that does not show as a tag.
	/// </summary>
	public string tagForValue(string statID, float value)
	{
		AthleteStatMeta athleteStatMeta = statMetaMap.itemWithKey(statID);
		if (athleteStatMeta == null)
		{
			return null;
		}
		if (athleteStatMeta.showsAsTag)
		{
			return athleteStatMeta.tagForValue(value);
		}
		return null;
	}

	/// <summary>
	/// These converters round the stored float to the nearest int and cast it to the enum.
	/// Mathf.RoundToInt sends halves to the even number, so 2.5 gives 2. The cast does not check
	/// that the number is a defined member.
	/// </summary>
	public static StatPronoun pronounForStatValue(float value)
	{
		int index = Mathf.RoundToInt(value);
		StatPronoun result = (StatPronoun)index;
		return result;
	}

	public static Sexuality sexualityForStatValue(float value)
	{
		int index = Mathf.RoundToInt(value);
		Sexuality result = (Sexuality)index;
		return result;
	}

	public static Style styleForStatValue(float value)
	{
		int index = Mathf.RoundToInt(value);
		Style result = (Style)index;
		return result;
	}

	public static Gender genderForStatValue(float value)
	{
		int index = Mathf.RoundToInt(value);
		Gender result = (Gender)index;
		return result;
	}

	public static EthnicIdentity ethnicIdentityForStatValue(float value)
	{
		int index = Mathf.RoundToInt(value);
		EthnicIdentity result = (EthnicIdentity)index;
		return result;
	}

	public static AAB aabForStatValue(float value)
	{
		int index = Mathf.RoundToInt(value);
		AAB result = (AAB)index;
		return result;
	}

	/// <summary>
	/// Linear search in definition order; returns null when no stat has this id.
	/// </summary>
	public static AthleteStatMeta getStatMeta(string id)
	{
		for (int i = 0; i < StatManager.instance.statMetaMap.Count; i++)
		{
			if (id == StatManager.instance.statMetaMap[i].statID)
			{
				return StatManager.instance.statMetaMap[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the ids in definition order; the list is empty when no stat has this grouping.
	/// </summary>
	public static List<string> getStatIdsForGrouping(string groupingID)
	{
		List<string> list = new List<string>();
		for (int i = 0; i < StatManager.instance.statMetaMap.Count; i++)
		{
			if (groupingID == StatManager.instance.statMetaMap[i].grouping)
			{
				list.Add(StatManager.instance.statMetaMap[i].statID);
			}
		}
		return list;
	}

	/// <summary>
	/// Color.white is the result when no colour entry matches the metric.
	/// </summary>
	public static Color getTagColour(StatMetric metric)
	{
		for (int i = 0; i < StatManager.instance.tagColours.Count; i++)
		{
			if (metric == StatManager.instance.tagColours[i].metricTag)
			{
				return StatManager.instance.tagColours[i].colouring;
			}
		}
		return Color.white;
	}

	/// <summary>
	/// A stat with no ranges of its own gets the "default" ranges instead.
	/// </summary>
	public List<StatMetricRange> getStatMetricRangesForStat(string statId)
	{
		List<StatMetricRange> list = new List<StatMetricRange>();
		for (int i = 0; i < statMetricRanges.Count; i++)
		{
			if (statMetricRanges[i].statId == statId)
			{
				list.Add(statMetricRanges[i]);
			}
		}
		if (list.Count == 0)
		{
			list = defaultStatMetricRanges();
		}
		return list;
	}

	/// <summary>
	/// Logs an error and returns an empty list when no "default" ranges are defined.
	/// </summary>
	private List<StatMetricRange> defaultStatMetricRanges()
	{
		List<StatMetricRange> list = new List<StatMetricRange>();
		for (int i = 0; i < statMetricRanges.Count; i++)
		{
			if (statMetricRanges[i].statId == "default")
			{
				list.Add(statMetricRanges[i]);
			}
		}
		if (list.Count == 0)
		{
			MDebug.LogError("We seem to have no default ranges??");
		}
		return list;
	}

	/// <summary>
	/// Takes the first range anywhere in the list whose metric matches, whatever its statId. When
	/// no range matches, the curved roll is returned unchanged.
	/// </summary>
	public float getRollForStatWithinMetric(StatMetric metric, AthleteStatMeta statMeta)
	{
		float roll = getRollForStat(statMeta);
		float result = roll;
		for (int i = 0; i < statMetricRanges.Count; i++)
		{
			if (metric == statMetricRanges[i].statMetric)
			{
				result = statMetricRanges[i].mapValueToMetric(statMeta, roll);
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Draws uniformly across the stat's own range, then reshapes the draw through its curve.
	/// </summary>
	public float getRollForStat(AthleteStatMeta statMeta)
	{
		float roll = UnityEngine.Random.Range(statMeta.lowerRangeValue, statMeta.upperRangeValue);
		return getValueFromCurve(statMeta, roll, statMeta.lowerRangeValue, statMeta.upperRangeValue);
	}

	/// <summary>
	/// The value is scaled into 0..1, passed through the curve and scaled back. With range 0..100,
	/// 25 becomes 0.25; if the curve gives 0.5, the result is 50. Only curve ids are lowercased, so
	/// a statID or grouping must already be lowercase to match.
	/// </summary>
	public float getValueFromCurve(AthleteStatMeta statMeta, float value, float lowerRangeValue, float upperRangeValue)
	{
		float normalisedValue = MathfExtensions.Map(value, lowerRangeValue, upperRangeValue, 0f, 1f);
		AnimationCurve curve = defaultStatRollCurve.curve;
		for (int i = 0; i < statRollCurves.Count; i++)
		{
			if (statMeta.statID == statRollCurves[i].id.ToLower())
			{
				curve = statRollCurves[i].curve;
			}
		}
		for (int j = 0; j < statRollCurves.Count; j++)
		{
			if (statMeta.grouping == statRollCurves[j].id.ToLower())
			{
				curve = statRollCurves[j].curve;
			}
		}
		float curvedValue = curve.Evaluate(normalisedValue);
		float result = MathfExtensions.Map(curvedValue, 0f, 1f, lowerRangeValue, upperRangeValue);
		return result;
	}

	private string determineSalaryTier(Athlete athlete)
	{
		return "rookie";
	}

	/// <summary>
	/// Stopping by name first means a second load restarts the loop instead of running two. The
	/// string overloads are needed because StopCoroutine(string) only stops coroutines started by
	/// name.
	/// </summary>
	public void startCheckingStats()
	{
		updateAthleteStats = true;
		StopCoroutine("doAthleteStatChecks");
		StartCoroutine("doAthleteStatChecks");
	}

	/// <summary>
	/// While the game is paused or the team is not ready the loop keeps waiting and skips only the
	/// work.
	/// </summary>
	private IEnumerator doAthleteStatChecks()
	{
		WaitForSeconds statCheckWait = new WaitForSeconds(secondsPerStatUpdateTick);
		while (updateAthleteStats)
		{
			if (!TimeController.instance.gamePaused && TeamController.instance.isReady)
			{
				performStatCheck();
			}
			yield return statCheckWait;
		}
	}

	/// <summary>
	/// For each athlete: ongoing checks, then status tag effects, then team standing and attitude.
	/// </summary>
	private void performStatCheck()
	{
		List<Athlete> roster = TeamController.instance.currentRoster();
		for (int i = 0; i < roster.Count; i++)
		{
			calculateStatChecks(roster[i], ongoingStatChecks);
			calculateStatusTagAffects(roster[i]);
			roster[i].calculateTeamStanding();
			roster[i].calculateAttitudeTowardsTeam();
		}
	}

	/// <summary>
	/// Only checks grouped "newvalue" with a "subtraction" or "average" action do anything; any
	/// other grouping or action is passed over without a log.
	/// </summary>
	private void calculateStatChecks(Athlete athlete, List<StatCheck> statChecks)
	{
		for (int i = 0; i < statChecks.Count; i++)
		{
			if (statChecks[i].actionGrouping == "newvalue")
			{
				if (statChecks[i].action == "subtraction")
				{
					subtractionAction(statChecks[i], athlete);
				}
				else if (statChecks[i].action == "average")
				{
					averageAction(statChecks[i], athlete);
				}
			}
		}
	}

	/// <summary>
	/// Runs on every tick, so increments pile up once per tick while a tag stays on the athlete.
	/// Tag ids with no definition are skipped, and each affected stat gets the tag's one
	/// affectValue.
	/// </summary>
	private void calculateStatusTagAffects(Athlete athlete)
	{
		for (int i = 0; i < athlete.statusTags.Count; i++)
		{
			StatusTag statusTag = statusTags.itemWithKey(athlete.statusTags[i]);
			if (statusTag == null)
			{
				continue;
			}
			for (int j = 0; j < statusTag.affectedStats.Count; j++)
			{
				if (statusTag.affectCommand == "increment")
				{
					MDebug.LogCarnation("[Stat Incrementing] we're trying to update via a status tag " + statusTag.tagId + " for " + athlete.conjurerName);
					incrementAction(statusTag.affectedStats[j].statAffected, statusTag.affectValue, athlete, statusTag.affectedStats[j].target);
				}
				else if (statusTag.affectCommand == "aligntowards")
				{
					alignTowardsAction(statusTag.affectedStats[j].statAffected, statusTag.affectValue, athlete, statusTag.affectedStats[j].target);
				}
			}
		}
	}

	/// <summary>
	/// Scans every tag, so the last one with this id decides the result; it stays empty when none
	/// matches.
	/// </summary>
	public string getStatusIconKeyForTag(string statusTag)
	{
		string result = string.Empty;
		for (int i = 0; i < statusTags.Count; i++)
		{
			if (statusTag == statusTags[i].tagId)
			{
				result = statusTags[i].statusIconKey;
			}
		}
		return result;
	}

	/// <summary>
	/// "others" calls this method again for every other roster member with the default target
	/// "self"; any target other than these two does nothing.
	/// </summary>
	private void incrementAction(string statToUpdate, float increment, Athlete athlete, string target = "self")
	{
		if (target == "self")
		{
			MDebug.LogCarnation("[Stat Incrementing] we're trying to update " + statToUpdate + " for " + athlete.conjurerName);
			athlete.incrementStat(statToUpdate, increment);
		}
		else if (target == "others")
		{
			List<Athlete> roster = TeamController.instance.currentRoster();
			for (int i = 0; i < roster.Count; i++)
			{
				if (roster[i] != athlete)
				{
					incrementAction(statToUpdate, increment, roster[i]);
				}
			}
		}
	}

	/// <summary>
	/// Moves each teammate's stat by the fixed step toward this athlete's value. Example: athlete
	/// grit 50, teammate 60, increment 2 gives the teammate 58. Equal values are left as they are.
	/// </summary>
	private void alignTowardsAction(string statToUpdate, float increment, Athlete athlete, string target = "others")
	{
		if (target == "others")
		{
			float targetValue = athlete.valueForStat(statToUpdate);
			List<Athlete> roster = TeamController.instance.currentRoster();
			for (int i = 0; i < roster.Count; i++)
			{
				if (roster[i] != athlete)
				{
					float teammateValue = roster[i].valueForStat(statToUpdate);
					float step = increment;
					if (teammateValue > targetValue)
					{
						step = -increment;
					}
					else if (teammateValue == targetValue)
					{
						step = 0f;
					}
					incrementAction(statToUpdate, step, roster[i]);
				}
			}
		}
		else
		{
			MDebug.LogError("We're not setup to do an align towards action for " + statToUpdate + " with a target of " + target);
		}
	}

	/// <summary>
	/// Sets the target to the first source minus the second and ignores any further sources: 70 −
	/// 20 gives 50.
	/// </summary>
	private void subtractionAction(StatCheck statcheckData, Athlete athlete)
	{
		if (statcheckData.statsAffectedBy == null || statcheckData.statsAffectedBy.Count < 2)
		{
			MDebug.LogError("We can't do the subtract action in the stat check for " + statcheckData.statID);
			return;
		}
		float firstValue = athlete.valueForStat(statcheckData.statsAffectedBy[0]);
		float secondValue = athlete.valueForStat(statcheckData.statsAffectedBy[1]);
		float value = firstValue - secondValue;
		athlete.setStat(statcheckData.statID, value);
	}

	/// <summary>
	/// Sets the target to the plain mean of all listed sources, so 40, 60 and 80 give 60.
	/// </summary>
	private void averageAction(StatCheck statcheckData, Athlete athlete)
	{
		if (statcheckData.statsAffectedBy == null || statcheckData.statsAffectedBy.Count == 0)
		{
			MDebug.LogError("We can't do the average action in the stat check for " + statcheckData.statID);
			return;
		}
		float total = 0f;
		for (int i = 0; i < statcheckData.statsAffectedBy.Count; i++)
		{
			string stat = statcheckData.statsAffectedBy[i];
			total += athlete.valueForStat(stat);
		}
		float value = total / statcheckData.statsAffectedBy.Count;
		athlete.setStat(statcheckData.statID, value);
	}

	private void checkWellbeing(object note)
	{
		// The note must be a HeadspaceNotification; the cast throws otherwise.
		HeadspaceNotification headspaceNotification = (HeadspaceNotification)note;
		for (int i = 0; i < headspaceNotification.athletesAffected.Count; i++)
		{
			applyHeadspaceEvents(headspaceNotification.theEvent, headspaceNotification.athletesAffected[i]);
		}
	}

	/// <summary>
	/// Every event for this activity is applied in turn. A "general" want stat keeps the multiplier
	/// at 1. Otherwise the stat's value is mapped from its range onto the multiplier range: with
	/// stat range 0..100, multiplier range 0.5..1.5 and value 75, the multiplier is 1.25, so a
	/// wellbeing effect of 4 becomes 5.
	/// </summary>
	private void applyHeadspaceEvents(string activityId, Athlete athlete)
	{
		for (int i = 0; i < headspaceEvents.Count; i++)
		{
			if (activityId != headspaceEvents[i].activityId)
			{
				continue;
			}
			string wantStatId = headspaceEvents[i].wantStatId;
			float wellbeingEffect = headspaceEvents[i].wellbeingEffect;
			float distressEffect = headspaceEvents[i].distressEffect;
			float multiplier = 1f;
			if (wantStatId != "general")
			{
				WantStatMultiplierRange wantStatMultiplierRange = wantStatMultiplierRanges.itemWithKey(wantStatId);
				AthleteStatMeta statMeta = getStatMeta(wantStatId);
				if (statMeta == null)
				{
					MDebug.LogWarning("The stat " + wantStatId + " doesn't seem to exist!!");
					// Returning here also skips any later events for this activity for the
					// athlete.
					return;
				}
				float value = athlete.valueForStat(wantStatId);
				multiplier = MathfExtensions.Map(value, statMeta.lowerRangeValue, statMeta.upperRangeValue, wantStatMultiplierRange.lowerRange, wantStatMultiplierRange.higherRange);
			}
			wellbeingEffect *= multiplier;
			distressEffect *= multiplier;
			athlete.adjustWellbeingPoints(wellbeingEffect, headspaceEvents[i].activityGroup);
			athlete.adjustDistressPoints(distressEffect, headspaceEvents[i].activityGroup);
			// Tracking points record the same scaled effects along with the current hour and
			// meridiem.
			athlete.addWellbeingTrackingPoints(wellbeingEffect, headspaceEvents[i].activityId, GameTimeManager.instance.currentHour(), GameTimeManager.instance.getMeridiem());
			athlete.addDistressTrackingPoints(distressEffect, headspaceEvents[i].activityId, GameTimeManager.instance.currentHour(), GameTimeManager.instance.getMeridiem());
		}
	}

	/// <summary>
	/// Runs on each "HourHasChanged" note over the whole current roster.
	/// </summary>
	private void checkHeadspaceThreshold()
	{
		List<Athlete> roster = TeamController.instance.currentRoster();
		for (int i = 0; i < roster.Count; i++)
		{
			roster[i].checkWellbeingTrackingPoints();
			roster[i].checkDistressTrackingPoints();
		}
	}

	/// <summary>
	/// Each fastParse method looks the text up with the dictionary's default comparer, which is
	/// case sensitive, and returns a fixed member for text that is not listed.
	/// </summary>
	public static StatMetric fastParseMetric(string raw)
	{
		if (metricParse.TryGetValue(raw, out var value))
		{
			return value;
		}
		return StatMetric.average;
	}

	public static AAB fastParseAAB(string raw)
	{
		if (aabParse.TryGetValue(raw, out var value))
		{
			return value;
		}
		return AAB.afab;
	}

	public static StatPronoun fastPronounParse(string raw)
	{
		if (statPronounParse.TryGetValue(raw, out var value))
		{
			return value;
		}
		return StatPronoun.neutral;
	}

	public static Style fastStyleParse(string raw)
	{
		if (styleParse.TryGetValue(raw, out var value))
		{
			return value;
		}
		return Style.androgynous;
	}

	public static Sexuality fastSexualityParse(string raw)
	{
		if (sexualityParse.TryGetValue(raw, out var value))
		{
			return value;
		}
		return Sexuality.homosexual;
	}

	public static EthnicIdentity fastEthnicIdentityParse(string raw)
	{
		if (ethnicIdentityParse.TryGetValue(raw, out var value))
		{
			return value;
		}
		return EthnicIdentity.indigenous;
	}

	public static Gender fastGenderParse(string raw)
	{
		if (genderParse.TryGetValue(raw, out var value))
		{
			return value;
		}
		return Gender.nonbinary;
	}

	public static AthleteLane fastParseAthleteLane(string raw)
	{
		if (athleteLaneParse.TryGetValue(raw, out var value))
		{
			return value;
		}
		return AthleteLane.top;
	}

	/// <summary>
	/// The static constructor runs before any member of the class is first used, so the parse
	/// tables exist before any fastParse call. Both "support" and "bottomsupport" map to
	/// AthleteLane.support.
	/// </summary>
	static StatManager()
	{
		metricParse = new Dictionary<string, StatMetric>
		{
			{ "veryneg", StatMetric.veryNegative },
			{ "neg", StatMetric.negative },
			{ "avg", StatMetric.average },
			{ "pos", StatMetric.positive },
			{ "verypos", StatMetric.veryPositive },
		};
		aabParse = new Dictionary<string, AAB>
		{
			{ "afab", AAB.afab },
			{ "amab", AAB.amab },
			{ "intersex", AAB.intersex },
		};
		statPronounParse = new Dictionary<string, StatPronoun>
		{
			{ "neutral", StatPronoun.neutral },
			{ "feminine", StatPronoun.feminine },
			{ "masc", StatPronoun.masc },
		};
		styleParse = new Dictionary<string, Style>
		{
			{ "feminine", Style.feminine },
			{ "masc", Style.masc },
			{ "androgynous", Style.androgynous },
		};
		sexualityParse = new Dictionary<string, Sexuality>
		{
			{ "asexual", Sexuality.asexual },
			{ "aromantic", Sexuality.aromantic },
			{ "bisexual", Sexuality.bisexual },
			{ "homosexual", Sexuality.homosexual },
			{ "pansexual", Sexuality.pansexual },
			{ "heterosexual", Sexuality.heterosexual },
		};
		ethnicIdentityParse = new Dictionary<string, EthnicIdentity>
		{
			{ "indigenous", EthnicIdentity.indigenous },
			{ "white", EthnicIdentity.white },
			{ "asian", EthnicIdentity.asian },
			{ "islander", EthnicIdentity.islander },
			{ "black", EthnicIdentity.black },
			{ "middleEastern", EthnicIdentity.middleEastern },
			{ "jewish", EthnicIdentity.jewish },
			{ "muslim", EthnicIdentity.muslim },
		};
		genderParse = new Dictionary<string, Gender>
		{
			{ "nonbinary", Gender.nonbinary },
			{ "female", Gender.female },
			{ "male", Gender.male },
		};
		athleteLaneParse = new Dictionary<string, AthleteLane>
		{
			{ "top", AthleteLane.top },
			{ "mid", AthleteLane.mid },
			{ "bottom", AthleteLane.bottom },
			{ "support", AthleteLane.support },
			{ "bottomsupport", AthleteLane.support },
			{ "roam", AthleteLane.roam },
		};
	}
}
