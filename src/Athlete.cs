/*
 * Keeps one athlete's saved profile: name, portrait and shirt, match record, lane and champion,
 * named float stats, named integer counters, status tags, and wellbeing and distress points. The
 * constructor opens five GameStateList stores keyed by a prefix plus the state ID, and loadState
 * reads each store back in the order saveState writes it, so a field added to one method must go
 * in the other at the same position. Stat changes go through setStat or incrementStat, and both
 * call checkDerivedStats to recompute dependent stats or refresh mood icons. Relationship stats,
 * whose IDs contain "athlete_", are tied to teammates through player ints keyed "stateID_statID",
 * and the team methods average them. Tags feed narrative filtering, stat side effects on the
 * athlete or their teammates, and hiring-bias scores.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;
using System.Globalization;
using SVGImporter;

[Serializable]
public class Athlete
{
	/// <summary>
	/// Main store, keyed "tm_" plus the state ID. It holds the scalar fields in the fixed order
	/// that loadState and saveState share.
	/// </summary>
	private GameStateList stateList;
	public int stateID;
	public string conjurerName		= "unknown";
	public SVGAsset avatarSVG;
	public SVGAsset shirtSVG;
	public string shirtName;
	public ShirtSize shirtSize;

	/// <summary>
	/// addStatusTag stores tags in lower case, while loadState appends saved entries as they are.
	/// hasTag compares without regard to case.
	/// </summary>
	public List<string> statusTags	= new List<string>();
	private GameStateList statusTagsStateList;

	/// <summary>
	/// Stats keyed by statID. valueForStat, hasMaxedStat and tagForStat lower the ID before lookup,
	/// but setStat and incrementStat use it as given, so IDs are expected to be stored in lower
	/// case.
	/// </summary>
	private MappedList<AthleteStat> statMap = new MappedList<AthleteStat>();
	private GameStateList statMapStateList;

	/// <summary>
	/// Named integer counters, saved as "key:value" entries in the "si_" store.
	/// </summary>
	private MappedList<int> storedInts = new MappedList<int>();
	private GameStateList storedIntStateList;

	public int configID;

	/// <summary>
	/// Running point totals, one entry per activity key. adjustWellbeingPoints and
	/// adjustDistressPoints floor each total at zero.
	/// </summary>
	private List<HeadspacePoints> wellbeingPoints	= new List<HeadspacePoints>();
	private List<HeadspacePoints> distressPoints	= new List<HeadspacePoints>();
	private GameStateList headspacePointsStateList;

	/// <summary>
	/// Per activity, a list of time-stamped point entries. The tracking checks trim these lists to
	/// a window and sum them against a threshold to add or remove tags.
	/// </summary>
	private List<HeadspaceHourlyTrackingPoints> wellbeingHourlyPoints = new List<HeadspaceHourlyTrackingPoints>();
	private List<HeadspaceHourlyTrackingPoints> distressHourlyPoints = new List<HeadspaceHourlyTrackingPoints>();

	/// <summary>
	/// Not saved. calculateRecruitBiasModifiers appends to it, and the two apply methods read it.
	/// </summary>
	private List<string> recruitBiasModifiers = new List<string>();
	public bool dontAutofillToTeam = false;

	[Header("Professional Stats")]
	public int salary;
	public int wins;
	public int losses;
	public int mvpAwards;

	[Header("Personal Stats")]
	public AthleteLane lanePosition;
	public ChampionClass championClass;
	public Champion champion;
	/// <summary>
	/// These traits are not saved directly: assignEnumStats derives them from stat values every
	/// time it runs.
	/// </summary>
	Sexuality sexuality;
	Style style;
	AAB assignedAB;
	EthnicIdentity ethnicIdentity;
	StatPronoun pronouns;
	Gender gender;

	/// <summary>
	/// Separates the parts of each saved stat entry and each stored-int entry.
	/// </summary>
	const char statDelimiter = ':';
	const string statFormat = "{0}:{1}:{2}";

	/// <summary>
	/// A zero state ID logs an error and returns before any store is created. loadState and
	/// saveState both return early for that ID.
	/// </summary>
	public Athlete(int stateID)
	{ 	
		if(stateID == 0)
		{
			MDebug.LogError("[Athlete] Construction passed a state ID of zero so we nope out and it won't be setup");
			return;
		}

		this.stateID = stateID;
		// Each store uses its own prefix, so every athlete has five separate saved lists that are
		// written independently.
		stateList = new GameStateList("tm_" + stateID, false);

		statusTagsStateList = new GameStateList("st_" + stateID, false);

		statMapStateList = new GameStateList("sm_" + stateID, false);

		storedIntStateList = new GameStateList("si_" + stateID, false);

		headspacePointsStateList = new GameStateList("hp_" + stateID, false);

		// Runs only after all five stores exist, because it reads from each of them.
		loadState();


	}

	/// <summary>
	/// Indexes the roster's graphics array by the integer value of the lane enum, so the array's
	/// order must match the enum's order.
	/// </summary>
	public SVGAsset laneColorGraphic
    {
        get
        {
            return AthleteRoster.instance.laneColorGraphics[(int)lanePosition];
        }
    }

	public Sexuality getSexuality
	{
		get{return sexuality;}
	}	
	public Style getStyle{
		get{return style;}
	}

	public AAB getAAB{
		get{return assignedAB;}
	}

	public EthnicIdentity getEthnicIdentity{
		get{return ethnicIdentity;}
	}	
	public Gender getGender{
		get{return gender;}
	}

	/// <summary>
	/// The shirt size comes from the avatar portrait's name, so avatarSVG must be set first. If no
	/// shirt is found, the method logs and returns, leaving shirtSVG as it was, but shirtName and
	/// shirtSize have already been updated.
	/// </summary>
	public void setShirt(string theShirtName)
	{
		shirtName = theShirtName;
		shirtSize = AthleteRoster.instance.getShirtSizeForAthletePortrait(avatarSVG.name);

		var shirt = AthleteRoster.instance.getShirt(shirtName, shirtSize);
		if (shirt == null) {
			MDebug.LogError ("[Athlete] The shirt " + shirtName + " in size " + shirtSize + " appears to be null for some reason");
			return;
		}

		shirtSVG = shirt.portraitImage;
	}

	/// <summary>
	/// setStat calls this to create a missing stat from the value it was given. This path does not
	/// run checkDerivedStats.
	/// </summary>
	public void addStat(string statID, float baseLine)
	{
		AthleteStat newStat = new AthleteStat(statID, baseLine);
		statMap.Add(newStat, statID);
	}

    /// <summary>
    /// Reads the trait fields, so assignEnumStats must have run first. A male is tagged cis only
    /// when amab, a female only when afab, and any other gender is tagged trans. For example,
    /// gender female with amab gives the tags "female" and "trans".
    /// </summary>
    public void assignTagsForNarrativeEventFiltering()
	{
		addStatusTag (gender.ToString());

        if (gender == Gender.male)
        {
			if (assignedAB == AAB.amab) {
				addStatusTag ("cis");
			} else {
				addStatusTag ("trans");
			}
		} else if (gender == Gender.female) {
			if (assignedAB == AAB.afab) {
				addStatusTag ("cis");
			} else {
				addStatusTag ("trans");
			}
		} else {
			addStatusTag ("trans");
		}

		addStatusTag (sexuality.ToString());

		// The enum names become tags such as "<style> style". addStatusTag lowers the case before
		// storing them.
		addStatusTag (string.Format ("{0} style", style));
		addStatusTag (string.Format ("{0} pronouns", getPronouns ()));

		addStatusTag (ethnicIdentity.ToString ());

		addStatusTag (conjurerName);

		// Adds "superstar" when lane skill is at or above the environment threshold. An athlete
		// with no lane skill stat reads 0 for this test.
		var minSkill = EnvironmentController.floatForKey ("superstarLaneskill");
		var laneSkill = valueForStat ("lane skill");
		if (laneSkill >= minSkill) {
			addStatusTag ("superstar");
		}
	}

    /// <summary>
    /// Empty tags and tags already present, compared in lower case, return at once. So a tag's stat
    /// effects and icon run only when the tag is newly added. The meta and icon lookups use the tag
    /// in its original case.
    /// </summary>
    public void addStatusTag(string tag)
    {
		if(tag.Length == 0) {return;}

		for(int i = 0; i < statusTags.Count; i++)
		{
			if(tag.ToLower() == statusTags[i])
			{
				return;
			}
		}

        statusTags.Add(tag.ToLower());

		var statusTagMeta = StatManager.instance.getStatusTagMeta(tag);
		if(statusTagMeta != null)
		{
			for(int i = 0; i < statusTagMeta.affectedStats.Count; i++)
			{
				// A "self" target changes this athlete's stat. Any other target changes the same
				// stat on every other athlete on the current roster.
				if(statusTagMeta.affectedStats[i].target == "self")
				{
					incrementStat(statusTagMeta.affectedStats[i].statAffected, statusTagMeta.affectedStats[i].incrementAmount);
				}
				else {
					List<int> idsOfOtherAthletes = TeamController.instance.currentRosterIds();
					for(int j = 0; j < idsOfOtherAthletes.Count; j++)
					{
						if(idsOfOtherAthletes[j] == stateID) { continue; }

                        int testForInt;
                        // This test only logs. The increment below still runs for every teammate.
                        if (int.TryParse(statusTagMeta.affectedStats [i].statAffected, out testForInt))
                        {
                            MDebug.LogError("[Athlete] A status tag seems to be set up as an int. Check the config setup for stat " + tag);
                        }

                        Athlete athlete = AthleteRoster.instance.getAthleteByID (idsOfOtherAthletes [j]);
						athlete.incrementStat(statusTagMeta.affectedStats[i].statAffected, statusTagMeta.affectedStats[i].incrementAmount);
					}
				}
			}
		}

		string statusIconKey = StatManager.instance.getStatusIconKeyForTag(tag);
		AthleteFigure athleteFigure = RoomController.instance.getAthleteFigure(stateID);
		// The icon is shown only when StatManager returns a non-empty key for this tag.
		bool rebirthFigure = true;
		if(!string.IsNullOrEmpty(statusIconKey))
		{
			FeedbackManager.instance.showStatusIcon(statusIconKey, athleteFigure, rebirthFigure);
		}
    }

	/// <summary>
	/// Loops because Remove drops only the first match, so every copy is removed. Removing a tag
	/// does not undo the stat increments that addStatusTag applied.
	/// </summary>
	public void removeStatusTag(string tag)
	{
		if(string.IsNullOrWhiteSpace(tag)) { return; }

        while(statusTags.Remove(tag.ToLower()))
        {
        }
	}

    /// <summary>
    /// Lowers both sides, so it matches tags that were loaded or added to the public list in a
    /// different case.
    /// </summary>
    public bool hasTag(string tag)
    {
        foreach(string myTag in statusTags)
        {
            if (tag.ToLower() == myTag.ToLower())
            {
                return true;
            }
        }

        return false;
    }

	public List<AthleteStat> tagWorthyStats() // returns stats whose values aren't average
	{
		List<AthleteStat> result = new List<AthleteStat>();
		// statMap.Count is read again on each pass, which matters because retireOldStats can
		// shrink statMap inside this loop.
		for(int i = 0; i < statMap.Count; i++)
		{
			AthleteStatMeta statMeta = StatManager.getStatMeta(statMap[i].statID);
			if(statMeta == null)
			{
				MDebug.LogWarning("For some reason the stat: " + statMap[i].statID + " has no meta to be found");
				// A stat with no meta makes retireOldStats rewrite statMap and save while this
				// loop is still walking it by index: it drops this stat and any later one with no
				// meta, so the loop looks again at the index this stat held.
				retireOldStats();
				i--;
				continue;
			}

			// The stat's meta grades its current value. Every grade other than average puts the
			// stat in the result.
			StatMetric metric = statMeta.metricForValue(statMap[i].statValue);
			if(metric != StatMetric.average)
			{
				result.Add(statMap[i]);
			}
		}

		return result;
	}

	/// <summary>
	/// Reads the stores in the order saveState writes them, and each next call moves a cursor
	/// forward. Most integer reads fall back to 0, but mvpAwards, configID and the tag count use
	/// the parameterless nextInt.
	/// </summary>
	void loadState()
	{
		if (this.stateID == 0)
		{
			return;
		}

		conjurerName = stateList.nextString();
		string avatarName = stateList.nextString ();
		avatarSVG = AthleteRoster.instance.athletePortraitWithName (avatarName);

		salary = stateList.nextInt(0);
		wins = stateList.nextInt(0);
		losses = stateList.nextInt(0);
		mvpAwards = stateList.nextInt();

        // The shirt entry is read only when an avatar name was present, and the shirt size is
        // derived from that avatar.
        if (!string.IsNullOrEmpty(avatarName)) {
            shirtSize = AthleteRoster.instance.getShirtSizeForAthletePortrait(avatarName);
            shirtName = stateList.nextString();
            shirtSVG = AthleteRoster.instance.getShirt(shirtName, shirtSize).portraitImage;
		}

		// saveState writes lane and champion class as lowercased enum names and writes a null
		// champion as an empty string. An empty entry leaves the field at its default.
		string theLaneString = stateList.nextString();
		if(!string.IsNullOrEmpty(theLaneString))
		{
			lanePosition = StatManager.fastParseAthleteLane(theLaneString);
		}

		string theChampionClassString = stateList.nextString();
		if(!string.IsNullOrEmpty(theChampionClassString))
		{
			championClass = ChampionManager.fastChampionClassParse(theChampionClassString);
		}

		string theChampionString = stateList.nextString();
		if(!string.IsNullOrEmpty(theChampionString))
		{
			champion = ChampionManager.instance.championForKey(theChampionString);
		}
			
		configID = stateList.nextInt();

		// Headspace Points
		int wellbeingPointsCount = headspacePointsStateList.nextInt(0);
		for(int i = 0; i < wellbeingPointsCount; i++)
		{
			HeadspacePoints newPoint = new HeadspacePoints();
			newPoint.activityKey = headspacePointsStateList.nextString();
			newPoint.points = headspacePointsStateList.nextFloat();
			wellbeingPoints.Add(newPoint);
		}

		int distressPointsCount = headspacePointsStateList.nextInt(0);
		for(int i = 0; i < distressPointsCount; i++)
		{
			HeadspacePoints newPoint = new HeadspacePoints();
			newPoint.activityKey = headspacePointsStateList.nextString();
			newPoint.points = headspacePointsStateList.nextFloat();
			distressPoints.Add(newPoint);
		}

		int wellBeingHourlyCount = headspacePointsStateList.nextInt(0);
		for(int i = 0; i < wellBeingHourlyCount; i++)
		{
			HeadspaceHourlyTrackingPoints newTrackingPoint = new HeadspaceHourlyTrackingPoints();
			newTrackingPoint.activityId = headspacePointsStateList.nextString();

			int pointsCount = headspacePointsStateList.nextInt(0);
			for(int j = 0; j < pointsCount; j++)
			{
				HeadspaceHourlyPoints point = new HeadspaceHourlyPoints();
				point.points = headspacePointsStateList.nextFloat();
				point.hour = headspacePointsStateList.nextInt(0);
				point.meridiem = headspacePointsStateList.nextString();
				newTrackingPoint.points.Add(point);
			}
			wellbeingHourlyPoints.Add(newTrackingPoint);
		}

		int distressHourlyCount = headspacePointsStateList.nextInt(0);
		for(int i = 0; i < distressHourlyCount; i++)
		{
			HeadspaceHourlyTrackingPoints newTrackingPoint = new HeadspaceHourlyTrackingPoints();
			newTrackingPoint.activityId = headspacePointsStateList.nextString();

			int pointsCount = headspacePointsStateList.nextInt(0);
			for(int j = 0; j < pointsCount; j++)
			{
				HeadspaceHourlyPoints point = new HeadspaceHourlyPoints();
				point.points = headspacePointsStateList.nextFloat();
				point.hour = headspacePointsStateList.nextInt(0);
				point.meridiem = headspacePointsStateList.nextString();
				newTrackingPoint.points.Add(point);
			}
			distressHourlyPoints.Add(newTrackingPoint);
		}

		// Stats
		int statMapCount = statMapStateList.nextInt(0);
		for(int i = 0; i < statMapCount; i++)
		{
			string statValuePair = statMapStateList.nextString();
			// Each entry has the form "statID:baseline:value", and the AthleteStat constructor
			// splits it on statDelimiter.
			AthleteStat stat = new AthleteStat(statValuePair, statDelimiter);
			statMap.Add(stat, stat.statID);
		}

		int storedIntsCount = storedIntStateList.nextInt(0);
		for(int i = 0; i < storedIntsCount; i++)
		{
			string keyValuePair = storedIntStateList.nextString();
			// Each entry has the form "key:value": the key comes before the delimiter and the
			// integer after it.
			string[] splitString = keyValuePair.Split(statDelimiter);
			int intValue = Int32.Parse(splitString[1]);
			storedInts.Add(intValue, splitString[0]);
		}

		// Must follow the stat load, because the traits are read from stat values.
		assignEnumStats();

		// Tags are appended directly rather than through addStatusTag, so loading does not repeat
		// stat side effects or icons.
		int statusTagCount = statusTagsStateList.nextInt();
		for(int i = 0; i < statusTagCount; i++)
		{
			string statusTag = statusTagsStateList.nextString();
			statusTags.Add(statusTag);
		}
	}

	/// <summary>
	/// Each trait comes from StatManager's mapping of a stat value. A missing stat reads as 0, and
	/// valueForStat lowers the ID, so "Ethnic Identity" looks up "ethnic identity".
	/// </summary>
	public void assignEnumStats()
	{
		sexuality = StatManager.sexualityForStatValue (valueForStat ("Sexuality"));
		style = StatManager.styleForStatValue(valueForStat("Style"));
		assignedAB = StatManager.aabForStatValue(valueForStat("AAB"));
		ethnicIdentity = StatManager.ethnicIdentityForStatValue(valueForStat("Ethnic Identity"));
		pronouns = StatManager.pronounForStatValue(valueForStat("Pronouns"));
		gender = StatManager.genderForStatValue (valueForStat ("Gender"));
	}

	/// <summary>
	/// Rewrites all five stores, creating any that are null. Each store is reset, filled and then
	/// saved. The avatar's name is written unconditionally, so avatarSVG must be set.
	/// </summary>
	public void saveState()
	{
		if(this.stateID == 0)
		{
			return;
		}

		if(stateList == null)
		{
			stateList = new GameStateList("tm_" + stateID, false);
		}
		// reset clears the earlier entries, so the pushes below replace the whole saved list
		// rather than appending to it.
		stateList.reset();
		stateList.pushState(conjurerName);
		stateList.pushState(avatarSVG.name);
        stateList.pushState(salary);
		stateList.pushState(wins);
		stateList.pushState(losses);
		stateList.pushState(mvpAwards);
		stateList.pushState(shirtName);
		// Lowercased enum names are the form that the parse calls in loadState read back.
		stateList.pushState(lanePosition.ToString().ToLower());
		stateList.pushState(championClass.ToString().ToLower());
		// A null champion still takes a slot, written as an empty string, so configID stays at the
		// same position for loadState.
		if(champion != null) 
		{
			stateList.pushState(champion.key);
		}
		else
		{
			stateList.pushState(string.Empty);
		}
		stateList.pushState(configID);
		stateList.save();


		// Headspace Points 
		if(headspacePointsStateList == null)
		{
			headspacePointsStateList = new GameStateList("hp_" + stateID, false);
		}
		headspacePointsStateList.reset();
		// Same layout and order that loadState reads: counts come before their items.
		int wellBeingCount = wellbeingPoints.Count;
		headspacePointsStateList.pushState(wellBeingCount);
		for(int i = 0; i < wellBeingCount; i++)
		{
			headspacePointsStateList.pushState(wellbeingPoints[i].activityKey);
			headspacePointsStateList.pushState(wellbeingPoints[i].points);
		}

		int distressPointsCount = distressPoints.Count;
		headspacePointsStateList.pushState(distressPointsCount);
		for(int i = 0; i < distressPointsCount; i++)
		{
			headspacePointsStateList.pushState(distressPoints[i].activityKey);
			headspacePointsStateList.pushState(distressPoints[i].points);
		}

		int wellbeingHourlyCount = wellbeingHourlyPoints.Count;
		headspacePointsStateList.pushState(wellbeingHourlyCount);
		for(int i = 0; i < wellbeingHourlyCount; i++)
		{
			headspacePointsStateList.pushState(wellbeingHourlyPoints[i].activityId);

			int pointsCount = wellbeingHourlyPoints[i].points.Count;
			headspacePointsStateList.pushState(pointsCount);
			for(int j = 0; j < pointsCount; j++)
			{
				headspacePointsStateList.pushState(wellbeingHourlyPoints[i].points[j].points);
				headspacePointsStateList.pushState(wellbeingHourlyPoints[i].points[j].hour);
				headspacePointsStateList.pushState(wellbeingHourlyPoints[i].points[j].meridiem);
			}
		}

		int distressHourlyCount = distressHourlyPoints.Count;
		headspacePointsStateList.pushState(distressHourlyCount);
		for(int i = 0; i < distressHourlyCount; i++)
		{
			headspacePointsStateList.pushState(distressHourlyPoints[i].activityId);

			int pointsCount = distressHourlyPoints[i].points.Count;
			headspacePointsStateList.pushState(pointsCount);
			for(int j = 0; j < pointsCount; j++)
			{
				headspacePointsStateList.pushState(distressHourlyPoints[i].points[j].points);
				headspacePointsStateList.pushState(distressHourlyPoints[i].points[j].hour);
				headspacePointsStateList.pushState(distressHourlyPoints[i].points[j].meridiem);
			}
		}
		headspacePointsStateList.save();

		// State Map
		if(statMapStateList == null)
		{
			statMapStateList = new GameStateList("sm_" + stateID, false);
		}
		statMapStateList.reset();
		int statMapCount = statMap.Count;
		statMapStateList.pushState(statMapCount);
		StringBuilder sb = new StringBuilder(25);
		for(int i = 0; i < statMapCount; i++)
		{
			sb.Clear();
			AthleteStat stat = statMap[i];
			// Writes "statID:baseline:value", e.g. "wit:10:25.5", the form the loading constructor
			// splits on statDelimiter and reads in the invariant culture.
			sb.AppendFormat(statFormat, stat.statID, stat.statBaseline.ToString(CultureInfo.InvariantCulture), stat.statValue.ToString(CultureInfo.InvariantCulture));
			statMapStateList.pushState(sb.ToString());
		}
		statMapStateList.save();


		// Stored Ints - injury, yellow cards etc
		if(storedIntStateList == null)
		{
			storedIntStateList = new GameStateList("si_"+ stateID, false);
		}
		storedIntStateList.reset();
		// The statMapCount variable is reused here to hold the stored-int count.
		statMapCount = storedInts.Count;
		storedIntStateList.pushState(statMapCount);
		List<string> keys = storedInts.keys();
		for(int i = 0; i < statMapCount; i++)
		{
			// Written as key, delimiter, value, for example "injury:2".
			storedIntStateList.pushState(keys[i] + ':' + storedInts.itemWithKey(keys[i]));
		}
		storedIntStateList.save();

		// Status Tags
		if(statusTagsStateList == null)
		{
			statusTagsStateList = new GameStateList("st_" + stateID, false);
		}
		statusTagsStateList.reset();

		// Tags are saved as held, one entry each, after their count.
		int statusTagsCount = statusTags.Count;
		statusTagsStateList.pushState(statusTagsCount);
		for(int i = 0; i < statusTagsCount; i++)
		{
			statusTagsStateList.pushState(statusTags[i]);
		}

		statusTagsStateList.save();
	}

	/// <summary>
	/// Reads the current counter, adds amount and adds the sum back under the same key. With the
	/// default amount, a counter at 2 becomes 3.
	/// </summary>
	public void incrementIntForKey(string key, int amount = 1)
	{
		storedInts.Add(storedInts.itemWithKey(key) + amount, key);
	}

	public int storedIntForKey(string key)
	{
		return storedInts.itemWithKey(key);
	}

	/// <summary>
	/// Unlike incrementStat, this does not clamp the value to the meta range. A missing stat is
	/// created through addStat and skips the derived-stat checks.
	/// </summary>
	public void setStat(string statID, float value)
	{
		AthleteStat stat = statMap.itemWithKey(statID);
		if(stat == null)
		{
			addStat(statID, value);
			return;
		}

		stat.statValue = value;

		checkDerivedStats(statID);
	}

	/// <summary>
	/// The new value is the current value plus meta.increment times the steps, clamped to the meta
	/// range. For example, 40 + 5 × 3 = 55, which is capped to 50 if the upper bound is 50. The
	/// stat and its meta must both exist.
	/// </summary>
	public void incrementStat(string statID, float incrementSteps)
	{
		AthleteStat stat = statMap.itemWithKey(statID);
		if(stat == null)
		{
			MDebug.LogError("we can't actually find the " + statID + " stat!");
			return;
		}
			
		AthleteStatMeta statMeta = StatManager.getStatMeta(statID);
		float newValue = stat.statValue + (statMeta.increment * incrementSteps);

		if(newValue > statMeta.upperRangeValue)
		{
			newValue = statMeta.upperRangeValue;
		}
		else if(newValue < statMeta.lowerRangeValue)
		{
			newValue = statMeta.lowerRangeValue;
		}

		stat.statValue = newValue;

		checkDerivedStats(statID);
	}
		
	/// <summary>
	/// The stats set here (ego greenzone, clout, fame) match none of the branches below, so their
	/// own setStat calls do not recurse further.
	/// </summary>
	void checkDerivedStats(string statID) {
		// "lane skill" sets the optimal ego here and then the clout below.
		if(statID == "lane skill") {
			setOptimalEgo();
		}
		if (statID == "friendliness" || statID == "wit" || statID == "lane skill") {
			setClout();
		} else if (statID == "wellbeing") {
			checkForWellbeingStatusIcon();
		} else if (statID == "distress") {
			checkForDistressStatusIcon();
		}
	}

	/// <summary>
	/// A missing stat returns 0, so callers cannot tell a missing stat from one whose value is
	/// zero.
	/// </summary>
	public float valueForStat(string statID)
	{
		AthleteStat stat = statMap.itemWithKey(statID.ToLower());
		if (stat == null)
		{
			return 0f;
		}

		return stat.statValue;
	}

	public bool hasMaxedStat(string statID) {
		AthleteStat stat = statMap.itemWithKey(statID.ToLower());
		if(stat == null)
		{
			return false;
		}

		// The meta lookup uses statID as given, while the stat lookup above lowers it.
		AthleteStatMeta statMeta = StatManager.getStatMeta(statID);
		if (stat.statValue >= statMeta.upperRangeValue)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Lowers the ID and hands the stat to the overload, which returns null when the stat is
	/// missing.
	/// </summary>
	public string tagForStat(string statID)
	{
		AthleteStat stat = statMap.itemWithKey(statID.ToLower());
		return tagForStat(stat);
	}

	public string tagForStat(AthleteStat theStat)
	{
		if(theStat == null) {return null;}

		return StatManager.instance.tagForValue(theStat.statID, theStat.statValue);
	}

	public List<string> allStats()
	{
		return statMap.keys();
	}

	/// <summary>
	/// Writes one "statID:baseline:value" line per stat, each ending with Environment.NewLine.
	/// stringToStatMap splits on that same newline.
	/// </summary>
	public string statMapToString()
	{
		string result = string.Empty;
		int statMapCount = statMap.Count;
		StringBuilder sb = new StringBuilder(25);
		for(int i = 0; i < statMapCount; i++)
		{
			sb.Clear();
			AthleteStat stat = statMap[i];
			sb.AppendFormat(statFormat, stat.statID, stat.statBaseline.ToString(CultureInfo.InvariantCulture), stat.statValue.ToString(CultureInfo.InvariantCulture));
			result += sb + Environment.NewLine;
		}

		return result;
	}

	/// <summary>
	/// Only each line's value is applied, through setStat. A stat that does not exist yet is
	/// created with that value as its baseline, and the parsed baseline is not used. The result is
	/// saved afterwards.
	/// </summary>
	public void stringToStatMap(string data)
	{
		string[] splitString = data.Split(new string[]{Environment.NewLine}, StringSplitOptions.None);
		for(int i = 0; i < splitString.Length; i++)
		{
			AthleteStat stat = new AthleteStat(splitString[i], statDelimiter);
			setStat(stat.statID, stat.statValue);
		}

		saveState();
	}

	/// <summary>
	/// Returns the live map. Changes made through it skip the derived-stat checks and are not saved
	/// until saveState runs.
	/// </summary>
	public MappedList<AthleteStat> getStats()
	{
		return statMap;
	}

	public List<AthleteStat> getStatsByGrouping(string group)
	{
		List<AthleteStat> statsByGroup = new List<AthleteStat>();
		for(int i = 0; i < statMap.Count; i++)
		{
			// Stats with no meta have no grouping and are left out.
			AthleteStatMeta statMeta = StatManager.getStatMeta(statMap[i].statID);
			if (statMeta == null)
			{
				continue;
			}

			if(group == statMeta.grouping)
			{
				statsByGroup.Add(statMap[i]);
			}
		}
		
		return statsByGroup;
	}

	/// <summary>
	/// Collects first and removes afterwards, so the loop never walks statMap while it is changing.
	/// It saves even when nothing was removed.
	/// </summary>
	public void retireOldStats()
	{
		List<AthleteStat> statsToRetire = new List<AthleteStat>();
		for(int i = 0; i < statMap.Count; i++)
		{
			AthleteStatMeta statMeta = StatManager.getStatMeta(statMap[i].statID);
			if(statMeta == null)
			{
				statsToRetire.Add(statMap[i]);
			}
		}

		for (int i = 0; i < statsToRetire.Count; i++) {
			statMap.Remove (statsToRetire [i], statsToRetire [i].statID);
		}

		saveState();
	}

	public bool hasStat(AthleteStatMeta statMeta)
	{
		for(int i = 0; i < statMap.Count; i++)
		{
			if(statMeta.statID == statMap[i].statID)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Optimal ego is twice the lane skill minus 100. For example, skill 60 gives 20 and skill 50
	/// gives 0.
	/// </summary>
	public void setOptimalEgo()
	{
		float skill = valueForStat("lane skill");
		float optimalEgo = (skill*2) - 100;
		setStat("ego greenzone", optimalEgo);
	}

	/// <summary>
	/// Clout is the mean of the two highest of wit, friendliness and lane skill. For example, wit
	/// 30, friendliness 70 and lane skill 50 give a highest of 70 (index 1) and a second of 50, so
	/// clout is 60.
	/// </summary>
	public void setClout()
	{
		List<float> cloutStats = new List<float>();
		cloutStats.Add (valueForStat ("wit"));
		cloutStats.Add (valueForStat ("friendliness"));
		cloutStats.Add (valueForStat ("lane skill"));
		float highestStat = -100;
		int indexOfHighestStat = 0;
		for (int i = 0; i < cloutStats.Count; i++) {
			// With >=, ties go to the later stat. Values below the -100 start are never picked, so
			// those slots stay at -100.
			if (cloutStats [i] >= highestStat) {
				highestStat = cloutStats [i];
				indexOfHighestStat = i; 
			}
		}
		float secondHighestStat = -100;
		for (int i = 0; i < cloutStats.Count; i++) {
			if (cloutStats [i] >= secondHighestStat && i != indexOfHighestStat) {
				secondHighestStat = cloutStats [i];
			}
		}
		float cloutBaseline = (highestStat + secondHighestStat) / 2;
		setStat ("clout", cloutBaseline);

		// Fame is clout times the environment factor, but a negative clout gives a fame of 0.
		var cloutToFame = EnvironmentController.floatForKey ("cloutToFameCalculator");
		float fameValue = cloutBaseline * cloutToFame;
		if (cloutBaseline < 0) {
			fameValue = 0;
		}
		setStat ("fame", fameValue);
	}

	/// <summary>
	/// Finds this athlete's 1-based roster position and looks for each teammate's relation stat
	/// named "athlete_&lt;position&gt;". A stat counts only if that teammate has a player-int
	/// mapping for it. For example, third on the roster means the key "athlete_3", and teammate 12
	/// counts that stat only if "12_athlete_3" is set. The result is the average of the counted
	/// stats, or 0 when none count.
	/// </summary>
	public void calculateTeamStanding()
	{
		float runningTotalOfAthleteRelations = 0;
		int numberOfAthleteRelations = 0;

		int indexOfThisAthlete = -1;
		List<Athlete> athletes = TeamController.instance.currentRoster ();
		for (int i = 0; i < athletes.Count; i++) {
			if (this.stateID == athletes [i].stateID) {
				indexOfThisAthlete = i + 1;
			} else {
				continue;
			}
		}

		for (int i = 0; i < athletes.Count; i++) {
			if (this.stateID == athletes [i].stateID) {
				continue;
			}
			string stringKeyToCheck = "athlete_" + indexOfThisAthlete;
			string athleteKey = athletes[i].stateID + "_" + stringKeyToCheck;
			List<AthleteStat> relationMap = athletes [i].grabAthleteStandingStats();
			for (int j = 0; j < relationMap.Count; j++) {
				if (this.stateID == athletes [i].stateID) {
					continue;
				}
				if (relationMap [j].statID == stringKeyToCheck) {
					int athleteId = GameStateController.playerIntForKey (athleteKey, -1);
					if (athleteId != -1) {
						runningTotalOfAthleteRelations += relationMap[j].statValue;
						numberOfAthleteRelations++;
					}
				}
			}
		}

		if ( numberOfAthleteRelations <= 0) {
			setStat ("team standing", 0);
			return;
		}
		float averageRelationValue = runningTotalOfAthleteRelations / numberOfAthleteRelations;
		setStat ("team standing", averageRelationValue);
	}

	/// <summary>
	/// Averages this athlete's own relation stats that map to some athlete other than itself.
	/// Unmapped slots (-1) are skipped, and 0 is stored when none count.
	/// </summary>
	public void calculateAttitudeTowardsTeam()
	{
		float runningTotalOfAthleteRelations = 0;
		int numberOfAthleteRelations = 0;

		List<AthleteStat> relationMap = grabAthleteStandingStats();
		for (int i = 0; i < relationMap.Count; i++) {
			string athleteKey = stateID + "_" + relationMap [i].statID;
			int athleteId = GameStateController.playerIntForKey (athleteKey, -1);
			if (this.stateID == athleteId) {
				continue;
			}
			if (athleteId != -1) {
				runningTotalOfAthleteRelations += relationMap[i].statValue;
				numberOfAthleteRelations++;
			}
		}

		if ( numberOfAthleteRelations <= 0) {
			setStat ("attitude towards team", 0);
			return;
		}
		float averageRelationValue = runningTotalOfAthleteRelations / numberOfAthleteRelations;
		setStat ("attitude towards team", averageRelationValue);
	}

	/// <summary>
	/// Pairs relation stat i with roster athlete i by index and stops when the stats run out. The
	/// slot at this athlete's own index is skipped and left unmapped. Each mapped slot gets a
	/// starting score, then both averages are recomputed and the result is saved.
	/// </summary>
	public void setupTeamRelations()
	{
		List<AthleteStat> relationMap = grabAthleteStandingStats();
		List<Athlete> athletes = TeamController.instance.currentRoster ();
		for (int i = 0; i < athletes.Count; i++) {
			if (i >= relationMap.Count) {
				break;
			}
			if (this.stateID == athletes [i].stateID) {
				continue;
			}
			string athleteKey = stateID + "_" + relationMap [i].statID;
			GameStateController.setPlayerIntForKey (athleteKey, athletes [i].stateID);

			var baseLine = StatManager.instance.getStartingRelationshipScoreForAthlete (this, athletes [i]);
			setStat (relationMap [i].statID, baseLine);
		}
		calculateTeamStanding ();
		calculateAttitudeTowardsTeam ();
		saveState ();
	}

	/// <summary>
	/// Stores the plain mean of every stat in the "attitudes" grouping as toxicity.
	/// </summary>
	public void determineToxicity()
	{
		List<AthleteStat> attitudeStats = getStatsByGrouping ("attitudes");
		float totalStatRunningTotal = 0;
		for (int i = 0; i < attitudeStats.Count; i++) {
			totalStatRunningTotal = totalStatRunningTotal + attitudeStats [i].statValue;
		}

		float averageStatValue = totalStatRunningTotal / attitudeStats.Count;
		setStat ("toxicity", averageStatValue);
	}

	/// <summary>
	/// Gives the new athlete the first relation slot whose mapping is -1, along with a starting
	/// score. If no slot is free, no mapping is made, but both averages are still recomputed and
	/// saved.
	/// </summary>
	public void newPlayerHire(Athlete athlete)
	{
		List<AthleteStat> relationMap = grabAthleteStandingStats();
		for (int i = 0; i < relationMap.Count; i++) {
			string athleteKey = stateID + "_" + relationMap [i].statID;
			int athleteId = GameStateController.playerIntForKey (athleteKey, -1);
			if(athleteId == -1)
			{
				GameStateController.setPlayerIntForKey (athleteKey, athlete.stateID);
				var baseLine = StatManager.instance.getStartingRelationshipScoreForAthlete (this, athlete);
				setStat (relationMap [i].statID, baseLine);
				break;
			}
		}

		calculateTeamStanding ();
		calculateAttitudeTowardsTeam ();
		saveState ();
	}

	/// <summary>
	/// Clears the slot mapped to the fired ID and zeroes its stat, so the averages that follow
	/// leave it out.
	/// </summary>
	public void newFire(int newFireId)
	{
		List<AthleteStat> relationMap = grabAthleteStandingStats();
		for (int i = 0; i < relationMap.Count; i++) {
			string athleteKey = stateID + "_" + relationMap [i].statID;
			int athleteId = GameStateController.playerIntForKey (athleteKey, -1);
			if(newFireId == athleteId)
			{
				GameStateController.setPlayerIntForKey (athleteKey, -1);
				setStat (relationMap [i].statID, 0);
				break;
			}
		}

		calculateTeamStanding ();
		calculateAttitudeTowardsTeam ();
		saveState ();
	}

	/// <summary>
	/// Returns 0 when no slot maps to that ID, the same as a relation whose value is zero.
	/// </summary>
	public float getAthleteRelationship(int athleteStateID)
	{
		List<AthleteStat> relationMap = grabAthleteStandingStats();
		for (int i = 0; i < relationMap.Count; i++) {
			string athleteKey = stateID + "_" + relationMap [i].statID;
			int athleteId = GameStateController.playerIntForKey (athleteKey, -1);
			if(athleteStateID == athleteId)
			{
				return relationMap [i].statValue;
			}
		}
		return 0;
	}

    /// <summary>
    /// Returns an empty string when the slot is unmapped or the roster has no athlete with the
    /// mapped ID.
    /// </summary>
    public string getAthleteNameForRelationshipStat(string statID)
    {

        string athleteKey = string.Format("{0}_{1}", stateID, statID);
        int athleteId = GameStateController.playerIntForKey(athleteKey, -1);
        if (athleteId == -1) { return string.Empty; }
        Athlete athlete = AthleteRoster.instance.getAthleteByID(athleteId);
        if(athlete != null)
        {
            return athlete.conjurerName;
        }

        return string.Empty;
    }

	/// <summary>
	/// Uses Contains, so any stat ID with "athlete_" anywhere in it qualifies. The order follows
	/// statMap.
	/// </summary>
	List<AthleteStat> grabAthleteStandingStats()
	{
		List<AthleteStat> matchingStats = new List<AthleteStat>();
		for (int i = 0; i < statMap.Count; i++) {
			if(statMap[i].statID.Contains("athlete_"))
			{
				matchingStats.Add(statMap[i]);
			}
		}
		return matchingStats;
	}

	public float percentageValueForStat(string stat)
	{
		float result = 0f;
		float value = valueForStat(stat);
		// The meta lookup uses the ID as given, while valueForStat lowers it.
		AthleteStatMeta meta = StatManager.getStatMeta(stat);

		result = MathfExtensions.Map(value, meta.lowerRangeValue, meta.upperRangeValue, 0f, 1f);

		return result;
	}

	/// <summary>
	/// Followers are the square of fame, truncated to an integer. For example, fame 12.5 gives
	/// 156.25, which becomes 156.
	/// </summary>
	public int totalFollowers()
	{
		int totalFollowers = 0;
		float fame = valueForStat("fame");
		totalFollowers = (int)Mathf.Pow (fame, 2);
		return totalFollowers;
	}

	public StatPronoun getPronouns()
	{
		return pronouns;
	}

	public AthleteLane getLane()
	{
		return lanePosition;
	}

	/// <summary>
	/// Sums, over StatManager's salary modifiers, the modifier's stat times a random multiplier in
	/// its range. Each term is truncated before it is added; for example, stat 50 with multiplier
	/// 1.5 adds 75.
	/// </summary>
	public void assignSalary() {
		int totalSalary = 0;
		for(int i =0; i < StatManager.instance.salaryModifiers.Count; i++){
            SalaryModifer modifier = StatManager.instance.salaryModifiers[i];
            float multiplier = UnityEngine.Random.Range(modifier.lowerRange, modifier.upperRange);
            float stat = valueForStat(modifier.statId);
            float modifiedStat = stat * multiplier;

			totalSalary +=  (int)modifiedStat;
		}
		salary = totalSalary;
	}

	/// <summary>
	/// Shows the change icon first. Then it adds the value to the activity's running total, floored
	/// at 0, or creates that total. Finally it increments the wellbeing stat by the full value in
	/// steps, even when the total was floored; for example, total 2 with value -5 gives total 0 and
	/// a stat change of -5 steps.
	/// </summary>
	public void adjustWellbeingPoints(float value, string activityGroup)
	{
		string statusIconKey = FeedbackManager.instance.getWellbeingStatusIconKey(value);
		AthleteFigure athleteFigure = RoomController.instance.getAthleteFigure(stateID);
		bool rebirthFigure = true;
		if(!string.IsNullOrEmpty(statusIconKey))
		{
			FeedbackManager.instance.showStatusIcon(statusIconKey, athleteFigure, rebirthFigure);
		}

		for(int i = 0; i < wellbeingPoints.Count; i++)
		{
			if(wellbeingPoints[i].activityKey == activityGroup)
			{
				wellbeingPoints[i].points += value;
				if(wellbeingPoints[i].points < 0) 
				{ 
					wellbeingPoints[i].points = 0;
				}

				incrementStat("wellbeing", value); 
				return;
			}
		}

		HeadspacePoints newPoints = new HeadspacePoints();
		newPoints.activityKey = activityGroup;
		newPoints.points = value;
		if(newPoints.points < 0) 
		{ 
			newPoints.points = 0;
		}

		wellbeingPoints.Add(newPoints);
		incrementStat("wellbeing", value); 
	}

	/// <summary>
	/// Shows the "happy" icon at or above the threshold and removes it otherwise. Unlike the change
	/// icons, this uses rebirth false.
	/// </summary>
	void checkForWellbeingStatusIcon()
	{
		var happyThreshold = EnvironmentController.floatForKey("wellbeingLevelForHappyIcon"); 
		var wellBeing = valueForStat("wellbeing");
		if(wellBeing >= happyThreshold)
		{
			string statusIconKey = "happy";
			AthleteFigure athleteFigure = RoomController.instance.getAthleteFigure(stateID);
			bool rebirthFigure = false;
			if(!string.IsNullOrEmpty(statusIconKey))
			{
				FeedbackManager.instance.showStatusIcon(statusIconKey, athleteFigure, rebirthFigure);
			}
		} 
		else
		{
			FeedbackManager.instance.killStatusIcon(stateID, "happy");
		}
	}
		
	/// <summary>
	/// Appends a time-stamped entry to the activity's tracker, creating the tracker when the
	/// activity is first seen.
	/// </summary>
	public void addWellbeingTrackingPoints(float value, string activityId, int hour, string meridiem)
	{
		for (int i = 0; i < wellbeingHourlyPoints.Count; i++)
		{
			if(wellbeingHourlyPoints[i].activityId == activityId)
			{
				HeadspaceHourlyPoints pointsToAdd = new HeadspaceHourlyPoints();
				pointsToAdd.hour = hour;
				pointsToAdd.meridiem = meridiem;
				pointsToAdd.points = value;
				wellbeingHourlyPoints[i].points.Add(pointsToAdd);
				return;
			}
		}

		HeadspaceHourlyTrackingPoints newTrackingPoints = new HeadspaceHourlyTrackingPoints();
		newTrackingPoints.activityId = activityId;
		HeadspaceHourlyPoints newPointsToAdd = new HeadspaceHourlyPoints();
		newPointsToAdd.hour = hour;
		newPointsToAdd.meridiem = meridiem;
		newPointsToAdd.points = value;
		newTrackingPoints.points.Add(newPointsToAdd);
		wellbeingHourlyPoints.Add(newTrackingPoints);
	}

	/// <summary>
	/// For each activity, first drops entries that fall outside the environment window, then adds
	/// the activity ID as a tag when the remaining total reaches the threshold and removes it
	/// otherwise.
	/// </summary>
	public void checkWellbeingTrackingPoints()
	{
		int windowToCheck = EnvironmentController.intForKey("windowToCheckHeadspaceIn");
		float threshold = EnvironmentController.floatForKey("thresholdForWellbeingTag");
		for (int i = 0; i < wellbeingHourlyPoints.Count; i++)
		{
			wellbeingHourlyPoints[i].knockOffOutdatedPoints(windowToCheck);
			if(wellbeingHourlyPoints[i].totalPoints() >= threshold)
			{
				addStatusTag(wellbeingHourlyPoints[i].activityId);
			}
			else
			{
				removeStatusTag(wellbeingHourlyPoints[i].activityId);
			}
		}
	}

	/// <summary>
	/// Same flow as the wellbeing version: change icon first, then the floored per-activity total,
	/// then a distress stat increment by the full value.
	/// </summary>
	public void adjustDistressPoints(float value, string activityType)
	{
		string statusIconKey = FeedbackManager.instance.getDistressStatusIconKey(value);
		AthleteFigure athleteFigure = RoomController.instance.getAthleteFigure(stateID);
		bool rebirthFigure = true;
		if(!string.IsNullOrEmpty(statusIconKey))
		{
			FeedbackManager.instance.showStatusIcon(statusIconKey, athleteFigure, rebirthFigure);
		}

		for(int i = 0; i < distressPoints.Count; i++)
		{
			if(distressPoints[i].activityKey == activityType)
			{
				distressPoints[i].points += value;
				if(distressPoints[i].points < 0) 
				{ 
					distressPoints[i].points = 0;
				}
				
				incrementStat("distress", value); 
				return;
			}
		}

		HeadspacePoints newPoints = new HeadspacePoints();
		newPoints.activityKey = activityType;
		newPoints.points = value;
		if(newPoints.points < 0) 
		{ 
			newPoints.points = 0;
		}

		distressPoints.Add(newPoints);
		incrementStat("distress", value); 
	}

	/// <summary>
	/// Shows the "sad" icon at or above the threshold and removes it below.
	/// </summary>
	void checkForDistressStatusIcon()
	{
		var sadThreshold = EnvironmentController.floatForKey("distressLevelForSadIcon"); 
		var distress = valueForStat("distress");
		if(distress >= sadThreshold)
		{
			string statusIconKey = "sad";
			AthleteFigure athleteFigure = RoomController.instance.getAthleteFigure(stateID);
			bool rebirthFigure = false;
			if(!string.IsNullOrEmpty(statusIconKey))
			{
				FeedbackManager.instance.showStatusIcon(statusIconKey, athleteFigure, rebirthFigure);
			}
		} 
		else
		{
			FeedbackManager.instance.killStatusIcon(stateID, "sad");
		}
	}

	public void addDistressTrackingPoints(float value, string activityId, int hour, string meridiem)
	{
		for (int i = 0; i < distressHourlyPoints.Count; i++)
		{
			if(distressHourlyPoints[i].activityId == activityId)
			{
				HeadspaceHourlyPoints pointsToAdd = new HeadspaceHourlyPoints();
				pointsToAdd.hour = hour;
				pointsToAdd.meridiem = meridiem;
				pointsToAdd.points = value;
				distressHourlyPoints[i].points.Add(pointsToAdd);
				return;
			}
		}

		HeadspaceHourlyTrackingPoints newTrackingPoints = new HeadspaceHourlyTrackingPoints();
		newTrackingPoints.activityId = activityId;
		HeadspaceHourlyPoints newPointsToAdd = new HeadspaceHourlyPoints();
		newPointsToAdd.hour = hour;
		newPointsToAdd.meridiem = meridiem;
		newPointsToAdd.points = value;
		newTrackingPoints.points.Add(newPointsToAdd);
		distressHourlyPoints.Add(newTrackingPoints);
	}

	/// <summary>
	/// Distress tags are the activity ID plus " distress", which keeps them apart from the
	/// wellbeing tag of the same activity.
	/// </summary>
	public void checkDistressTrackingPoints()
	{
		int windowToCheck = EnvironmentController.intForKey("windowToCheckHeadspaceIn");
		float threshold = EnvironmentController.floatForKey("thresholdForDistressTag");
		for (int i = 0; i < distressHourlyPoints.Count; i++)
		{
			distressHourlyPoints[i].knockOffOutdatedPoints(windowToCheck);
			if(distressHourlyPoints[i].totalPoints() >= threshold)
			{
				addStatusTag(distressHourlyPoints[i].activityId + " distress");
			}

			else
			{
				removeStatusTag(distressHourlyPoints[i].activityId + " distress");
			}
		}
	}

	/// <summary>
	/// Appends 3 to 7 entries without clearing the list first, so calling it again adds duplicates
	/// that the apply methods would count twice.
	/// </summary>
	public void calculateRecruitBiasModifiers()
	{
		if(sexuality != Sexuality.heterosexual)
		{
			recruitBiasModifiers.Add("direct positive");
		}
		else
		{
			recruitBiasModifiers.Add("micro negative");
		}

		// hasTag and valueForStat read the traits and tags, which is why the roster runs this when
		// it starts tracking the athlete, after they are loaded or rolled.
		if(!isCis() && valueForStat("outness") > 0.0f)
		{
			recruitBiasModifiers.Add("direct positive");
		}
		else
		{
			recruitBiasModifiers.Add("micro negative");
		}

		// A male with masc style or a female with feminine style scores micro negative, and every
		// other combination scores forceful positive.
		if(gender == Gender.male && style == Style.masc)
		{
			recruitBiasModifiers.Add("micro negative");
		}
		else if(gender == Gender.female && style == Style.feminine)
		{
			recruitBiasModifiers.Add("micro negative");
		}
		else { recruitBiasModifiers.Add("forceful positive"); }

		// hasTag ignores case, so these match tags stored in lower case.
		if(hasTag("LGBTI+ Ally"))
		{
			recruitBiasModifiers.Add("forceful positive");
		}

		if(hasTag("LGBTI+ Activist"))
		{
			recruitBiasModifiers.Add("consuming positive");
		}

		if(hasTag("History of Homophobic tweets"))
		{
			recruitBiasModifiers.Add("forceful negative");
		}

		if(hasTag("History of Homophobic activity"))
		{
			recruitBiasModifiers.Add("consuming negative");
		}
	}

	/// <summary>
	/// Sends every entry to LASManager under the "Hiring Bias" category.
	/// </summary>
	public void applyRecruitBiasPoints()
	{
		for(int i = 0; i < recruitBiasModifiers.Count; i++)
		{
			LASManager.instance.trackScore(recruitBiasModifiers[i], "Hiring Bias");
		}
	}

	/// <summary>
	/// Swaps positive and negative while keeping the intensity word. For example, "micro negative"
	/// becomes "micro positive".
	/// </summary>
	public void applyReverseBiasPoints()
	{
		for(int i = 0; i < recruitBiasModifiers.Count; i++)
		{
			string reverseScore = string.Empty;
			if(recruitBiasModifiers[i].Contains("positive"))
			{
				reverseScore = recruitBiasModifiers[i].Replace("positive", "negative");

			}
			else
			{
				reverseScore = recruitBiasModifiers[i].Replace("negative", "positive");
			}

			LASManager.instance.trackScore(reverseScore, "Hiring Bias");
		}
	}

	/// <summary>
	/// Only an afab female or an amab male counts as cis.
	/// </summary>
	bool isCis()
	{
		if(assignedAB == AAB.afab && gender == Gender.female)
		{
			return true;
		}

		if(assignedAB == AAB.amab && gender == Gender.male)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Any non-heterosexual athlete returns true, and a cis heterosexual athlete returns false.
	/// </summary>
	public bool isLGBTIA()
	{
		if(sexuality != Sexuality.heterosexual)
		{
			return true;
		}

		if(assignedAB == AAB.afab && gender == Gender.female)
		{
			return false;
		}

		if(assignedAB == AAB.amab && gender == Gender.male)
		{
			return false;
		}

		// Any athlete who reaches this point is heterosexual but not cis: intersex, trans or
		// nonbinary.
		if(assignedAB == AAB.intersex)
		{
			return true;
		}

		return true;
	}
}
