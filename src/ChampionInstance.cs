/*
 * Holds one athlete's champion for the length of a tournament match. The constructor builds the
 * stats from the Champion and the Athlete. Reads go through the indexer, which combines the raw
 * stats with status effects and timed modifiers. The class handles damage and death, respawn
 * travel toward dominance or a team grouping point, gold and levelling, the skill-shot charge and
 * timer, and finally pushing fame and lane skill back to the Athlete. State is shared with other
 * champions through TournamentMatch.current and the MatchTeam grouping fields. UI notifications
 * are posted only when the match is not a background match. InterPhaseUpdate advances statuses,
 * travel and charge, UpdateSkillTimer drives the timer in time steps, and UseSkill spends the
 * charge.
 */
using System.Collections.Generic;
using System.Linq;
using HighlightUtils;
using UnityEngine;
using UnityEngine.UI;

public class ChampionInstance
{
	public ChampionInstance(Champion champion, Athlete athlete, MatchTeam team) {
		this.champion = champion;
		if (champion == null) {
			MDebug.LogError("[ChampionInstance] Champion is null for athlete " + athlete.conjurerName);
		}
		this.athlete = athlete;
		this.team = team;
		// Builds a tag from the first letter of each word in the team name, then the upper-cased
		// conjurer name; for example team "Red Dragons" and conjurer "Ace" give "[RD] ACE".
		name = "[" + string.Join("", team.teamName.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Select(token => token[0]).ToArray()) + "] " + athlete.conjurerName.ToUpper();
		colorName = "<b><color=#" + ColorUtility.ToHtmlStringRGBA(team.color) + ">" + name + "</color></b>";

		// small passive bonus based on rest
		float passiveBonus = 1f + Mathf.Max(athlete.valueForStat("rest"), 0f) / 200f;

		// stats
		damage = (int)(champion.damage * passiveBonus);
		float toughness = champion.toughness * passiveBonus;
		// Written straight into stats because the indexer setter for CurrToughness reads
		// maxToughness, which has no entry yet at this point.
		stats[ChampionStat.CurrToughness] = toughness;
		maxToughness = (int) toughness;
		mobility = (int)(champion.mobility * passiveBonus);
		support = (int)(champion.support * passiveBonus);
		control = (int)(champion.control * passiveBonus);
		objectives = champion.objectives;

		// tilt and choke will remain constant
		stats[ChampionStat.Tilt] = 0f;
		stats[ChampionStat.Choke] = 0f;

		// effects
		modifiers = ((ChampionStat[]) System.Enum.GetValues(typeof(ChampionStat))).Cast<ChampionStat>().ToDictionary(stat => stat, stat => new List<AppliedEffect>());

		// misc properties
		laneSkill = athlete.valueForStat("lane skill");
		// Optimal ego is 2 × lane skill − 100, e.g. lane skill 70 gives 40.
		optimalEgo = laneSkill * 2 - 100;
		ego = athlete.valueForStat("ego");
		float diff = ego - optimalEgo;
		// Ego above optimal raises the multiplier by diff/50, capped at 3; ego below lowers it by
		// diff/100, floored at 0.3. For example, diff 30 gives 1.6 and diff -50 gives 0.5.
		highlightSelectionMultiplier = diff > 0 ? Mathf.Min(1 + diff / 50f, 3f) : Mathf.Max(1f + diff / 100, 0.3f);


		// +1 for positive, -1 for negative
		maxHighlightFormModifier = Mathf.Clamp(Mathf.RoundToInt(athlete.valueForStat("form") / 30f), -3, 3);

		// skill shot
		minLevelForSkillShot = EnvironmentController.intForKey("min level for skill shot");
		// These values are read once here and used by InterPhaseUpdate, when it starts a timer,
		// and by UpdateSkillTimer.
		skillTimerMainDuration = EnvironmentController.floatForKey("skill shot timer length");
		skillTimerPerfectDuration = EnvironmentController.floatForKey("skill shot perfect tolerance");
		skillTimerRepetitions = EnvironmentController.intForKey("skill shot timer repetitions");

		// The upper range value of this meta caps lane skill growth in UseSkill.
		laneSkillMeta = StatManager.getStatMeta("lane skill");
	}

	// non-changing values
	public string name;
	public string colorName;
	public Athlete athlete;
	public Champion champion;

	// in-game stats
	public Dictionary<ChampionStat, List<AppliedEffect>> modifiers;
	/// <summary>
	/// A null value means the status is not applied. A value whose end time is past counts as
	/// inactive until InterPhaseUpdate clears it.
	/// </summary>
	public ActualEndTime? slow;
	public ActualEndTime? immobilise;
	public ActualEndTime? sleep;
	public ActualEndTime? stun;
	/// <summary>
	/// The absolute mobility penalty recorded by ApplySlow; the indexer subtracts it while slowed
	/// or immobilised.
	/// </summary>
	public int slowedMobility;

	public int gold;

	public float? travelPosition; // -100 travelling to own tower, -10 in base, null in battle, 10 in opposing base, 100 travelling to opposing tower
	public MatchTeam team;
	public int kills, deaths, assists, heals;
	public int points;
	public int maxHighlightFormModifier;
	public int laneSkillPointsGained;

	// permanent stat changes
	public int fameChange;
	public float fame;
	public float highlightSelectionMultiplier;
	public float ego;
	public float optimalEgo;
	public float laneSkill;
	public float skillCharge;
	public float multiplyNextDamage = 1.0f;
	/// <summary>
	/// skillTimerProgress counts elapsed timer time. skillTimerTotalDuration is one cycle (main
	/// plus perfect) times the repetitions. skillTimerAutoActivationTime is the point at which a
	/// CPU champion fires on its own.
	/// </summary>
	private float skillTimerRepetitions, skillTimerMainDuration, skillTimerPerfectDuration, skillTimerAutoActivationTime, skillTimerProgress, skillTimerTotalDuration;

	public int level = 1;
	public int respawnOnRound = -1;
	public int knockedOutOnRound = -1;
	public ChampionState championState = ChampionState.travelling;
	public SkillTimerState skillTimerState;
	public List<KeyValuePair<RelativeEndTime, int>> autoTargeting = new List<KeyValuePair<RelativeEndTime, int>>();
	/// <summary>
	/// This default is overwritten by the constructor from the environment setting.
	/// </summary>
	public int minLevelForSkillShot = 3;
	private int roundsStuckAtGroupPoint;
	private AthleteStatMeta laneSkillMeta;

	/// <summary>
	/// Raw stat values with no status penalties or modifiers applied; the indexer getter derives
	/// the effective values from these.
	/// </summary>
	Dictionary<ChampionStat, float> stats = new Dictionary<ChampionStat, float>();

	public bool stunned
	{
		get { return stun != null && !stun.Value.IsPast(); }
	}
	public bool asleep
	{
		get { return sleep != null && !sleep.Value.IsPast(); }
	}
	public bool slowed
	{
		get { return slow != null && !slow.Value.IsPast(); }
	}
	public bool immobilised
	{
		get { return immobilise != null && !immobilise.Value.IsPast(); }
	}

	// stats
	public int this[ChampionStat stat]
	{
		get
		{
			// An unset stat throws here, which is why the constructor fills every scaled stat
			// before anything reads it.
			float value = stats[stat];

			// certain stats will be zero'd if this champion is asleep or stunned
			if (stat == ChampionStat.Damage || stat == ChampionStat.Mobility || stat == ChampionStat.Control || stat == ChampionStat.Objectives)
			{
				if (asleep || stunned)
					return 0;
			}

			// certain stats will suffer a minor (absolute) penalty if slowed or immobilised
			if (stat == ChampionStat.Mobility)
			{
				// For example, mobility 10 with slowedMobility 4 gives 6 before modifiers are
				// applied.
				if (slowed || immobilised)
					value -= slowedMobility;
			}

			// Modifiers are applied after the status penalties, and the float result is rounded to
			// an int only at the end.
			value = ApplyStatModifiers(value, stat);
			return Mathf.RoundToInt(value);
		}
		set
		{
			// Toughness is clamped to 0..maxToughness, so a value at or below zero here is exactly
			// 0.
			if (stat == ChampionStat.CurrToughness)
			{
				// constrain within valid range
				value = Mathf.Max(0, value);
				value = Mathf.Min(value, maxToughness);

				if (stats.ContainsKey(ChampionStat.CurrToughness))
				{
					// Die fires only on the move from positive to zero, so further hits on a
					// champion that is already down do not count a second death. The first write,
					// which has no key yet, skips this check.
					if (value <= 0 && stats[ChampionStat.CurrToughness] > 0)
					{
						Die();
					}
				}
			}

			if (stats.ContainsKey(stat) && TournamentMatch.debug)
				MDebug.LogLtBlue(string.Format ("{0} {1}: {2} -> {3}", name, stat, stats [stat], value));
			// The setter stores the raw value, so the status and modifier effects are applied
			// again on every read rather than built into the value.
			stats[stat] = value;
		}
	}

	/// <summary>
	/// These wrappers go through the indexer: reads return the effective, rounded stat, and writes
	/// store raw values. Writing to currToughness can trigger Die.
	/// </summary>
	public int damage
	{
		get { return this[ChampionStat.Damage]; }
		set { this[ChampionStat.Damage] = value; }
	}
	public int maxToughness
	{
		get { return this[ChampionStat.MaxToughness]; }
		set { this[ChampionStat.MaxToughness] = value; }
	}
	public int currToughness
	{
		get { return this[ChampionStat.CurrToughness]; }
		private set { this[ChampionStat.CurrToughness] = value; }
	}
	public int mobility
	{
		get { return this[ChampionStat.Mobility]; }
		set { this[ChampionStat.Mobility] = value; }
	}
	public int support
	{
		get { return this[ChampionStat.Support]; }
		set { this[ChampionStat.Support] = value; }
	}
	public int control
	{
		get { return this[ChampionStat.Control]; }
		set { this[ChampionStat.Control] = value; }
	}
	public int objectives
	{
		get { return this[ChampionStat.Objectives]; }
		set { this[ChampionStat.Objectives] = value; }
	}

	private static TournamentMatch match
	{
		get { return TournamentMatch.current; }
	}

	// Various properties
	public bool isPlayerChampion
	{
		get { return team == match.playerTeam; }
	}
	private MatchTeam opposingTeam
	{
		get { return team == match.playerTeam ? match.cpuTeam : match.playerTeam; }
	}
	public int targetSelectionValue
	{
		// aka CVR
		get { return Mathf.RoundToInt(ApplyStatModifiers(maxToughness, ChampionStat.TargetSelectRoll)); }
	}
	public float attackContribution
	{
		// For example, damage 20, mobility 10 and control 6 give 20 + 5 + 3 = 28.
		get { return damage + 0.5f * mobility + 0.5f * control; }
	}
	public float defenceContribution
	{
		get { return currToughness + 0.5f * mobility + support + 0.5f * control; }
	}
	public float strategyContribution
	{
		get { return objectives + 0.5f * mobility; }
	}
	public float appliedDamageMultiplier
	{
		get
		{
			float multi = 1f;
			// Every entry in the list is multiplied in, whatever its end time; for example,
			// entries of 1.5 and 2 give 3.
			foreach (var effect in modifiers[ChampionStat.AppliedDamageMultiplier])
			{
				multi *= effect.effect.statMultiplication;
			}
			return multi;
		}
	}

	public bool injured
	{
		get { return maxToughness != currToughness; }
	}

	float skillChargePerRound
	{
		// Charge per round is the environment multiplier divided by a charge time that shrinks as
		// lane skill rises. The player's champion in a foreground match charges at full rate; all
		// others charge at half rate.
		get { return EnvironmentController.floatForKey("skill charge speed multiplier") * (isPlayerChampion && !match.isBackgroundMatch ? 1f : 0.5f) / (EnvironmentController.floatForKey("skill shot charge time base") - laneSkill / EnvironmentController.floatForKey("skill shot charge time lane skill divisor")); }
	}

	// Methods
	public float ApplyStatModifiers(float value, ChampionStat stat)
	{
		// remove any expired modifiers
		foreach (var mod in modifiers[stat].ToList())
		{
			// The loop runs over a copy made by ToList, so expired entries can be removed from the
			// real list without breaking the enumeration.
			if (mod.endTime.IsPast())
			{
				if (TournamentMatch.debug) {
					MDebug.LogBlue (string.Format ("[TOURNAMENT MATCH] {0} modifier expired: {1}", name, mod.effect));
				}
				modifiers[stat].Remove(mod);
				continue;
			}

			// don't apply pending mods, or it may become irrelevant by the time it takes effect
			if (!mod.endTime.isCurrent())
				continue;

			// The addition comes before the multiplication within each modifier, so list order
			// matters. For example, 10 with +2 and ×1.5 gives 18.
			value += mod.effect.statAddition;
			value *= mod.effect.statMultiplication;
		}

		return value;
	}

	public void ApplyDamage(int damage)
	{
		float actualDamage = damage;

		// one counter for every multiple of 200%, reduce damage by 100% for each counter
		foreach (var modifier in modifiers[ChampionStat.MaxToughness])
		{
			// Every entry in the MaxToughness list divides the incoming damage; for example, a 1.2
			// multiplier turns 60 into 50.
			actualDamage /= modifier.effect.statMultiplication;
		}

		// immobilise takes priority over slow
		if (immobilise != null && !immobilise.Value.IsPast())
			actualDamage /= 0.8f;
		else if (slow != null && !slow.Value.IsPast())
			actualDamage /= 0.9f;

		// Dividing by 0.8 scales damage by 1.25, and dividing by 0.9 scales it by about 1.11. Stun
		// and sleep stack on top of immobilise or slow.
		if (stunned)
			actualDamage /= 0.8f;
		else if (asleep)
			actualDamage /= 0.9f;

		// damage multipliers (e.g. for on target effects)
		actualDamage *= appliedDamageMultiplier;

		// This goes through the currToughness setter, so the result is clamped at zero and Die
		// runs if this hit knocks the champion out.
		currToughness -= Mathf.RoundToInt (actualDamage);

		// getting hit always removes sleep
		sleep = null;
	}

	public void ApplySlow(int mobilityPenalty)
	{
		// The penalty is recorded in both branches; the indexer subtracts it whether the champion
		// ends up slowed or immobilised.
		slowedMobility = mobilityPenalty;
		// For example, mobility 5 with a penalty of 6 immobilises the champion, while a penalty of
		// 3 only slows it; either status lasts 3 full rounds.
		if (mobility - mobilityPenalty <= 0)
		{
			immobilise = new ActualEndTime(RelativeEndTime.FullRound, 3);
		}
		else
		{
			slow = new ActualEndTime(RelativeEndTime.FullRound, 3);
		}
	}

	private void ClearModifiers()
	{
		foreach (var stat in modifiers)
		{
			// Lists are emptied but the keys are kept, so modifiers[stat] lookups still succeed
			// after a death.
			stat.Value.Clear();
		}
		stun = slow = sleep = immobilise = null;
	}

	private void Die()
	{
		// reference: ChampionInstance.ApplyDamage; ChampionCommand.success
		match.justKilled.Add(this);
		// Kills are grouped under whichever champion currently holds the match highlight, and the
		// list is created the first time that champion kills.
		if (! match.justKilledByChampion.ContainsKey(match.currHighlightChampion))
		{
			match.justKilledByChampion.Add(match.currHighlightChampion, new List<ChampionInstance>());
		}
		match.justKilledByChampion[match.currHighlightChampion].Add(this);

		if (!match.isBackgroundMatch)
			NotificationServer.instance.postNotification("DisableChampionHighlight");

		deaths++;
		points += EnvironmentController.intForKey("mvp points for death");
		knockedOutOnRound = match.roundNum;
		// Respawn delay grows with level: levels 1 to 3 wait 1 round, and level 4 waits ceil(1.33)
		// = 2 rounds.
		respawnOnRound = match.roundNum + Mathf.CeilToInt(level / 3f);
		// Carried gold goes into the match pool and is not kept.
		match.goldToDistribute += gold;
		gold = 0;
		championState = ChampionState.dead;

		// lose half current skill shot charge
		ResetSkillShotCharge(skillCharge * 0.5f);

		// This runs last, so that all statuses and stat modifiers are cleared after the kill has
		// been recorded.
		ClearModifiers();
	}

	public int HighlightRollStatBonus(HighlightTable table)
	{
		// The bonus is 10% of the effective stat the table uses; for example, 47 gives 4.7, which
		// rounds to 5.
		return Mathf.RoundToInt(this[table.Stat()] * 0.1f);
	}

	public void GrantGoldAndLevelUp(int relativeLaneControl)
	{
		// relativeLaneControl measures how far the player has fallen behind. mirrors dominance
		if (relativeLaneControl == -3)
			gold += 1;
		else if (relativeLaneControl == -2)
			gold += 2;
		else
			gold += 3;

		// At most one level is gained per call, and leftover gold carries over: 9 + 3 gives level
		// up with 2 gold.
		if (gold >= 10)
		{
			gold -= 10;
			level++;

			if (TournamentMatch.debug) {
				MDebug.Log (string.Format ("[TOURNAMENT MATCH] {0} reached level {1}", name, level));
			}

			int originalMaxToughness = maxToughness;

			foreach (var stat in scaledStats)
			{
				// The gain is added to the raw stats, bypassing the setter, so CurrToughness is
				// not touched by this loop.
				stats [stat] += champion.scaling.StatGainForLevel (stat, level, false);
			}

			// Current toughness rises by the same amount as max toughness, which keeps the same
			// amount of damage already taken.
			currToughness += maxToughness - originalMaxToughness;
		}
	}

	/// <summary>
	/// The stats raised on level up; CurrToughness is left out because GrantGoldAndLevelUp adjusts
	/// it separately.
	/// </summary>
	public static ChampionStat[] scaledStats = new ChampionStat[] 
	{
		ChampionStat.Damage, 
		ChampionStat.MaxToughness, 
		ChampionStat.Mobility, 
		ChampionStat.Support,
		ChampionStat.Control,
		ChampionStat.Objectives
	};

	public void UpdatePermanentStats()
	{
		// For example, 45 points with a divisor of 10 give 4.5, which rounds to 4 possible fame
		// steps; negative points give negative steps.
		int potentialFameChange = Mathf.RoundToInt((float) points / EnvironmentController.intForKey("fame change mvp score divisor"));
		for (int i = 0; i < potentialFameChange; i ++)
		{
			// The roll is an int from 1 to 100. A gain needs a roll above current fame, so fame 70
			// gives each step a 30% chance; the loss loop below mirrors this, so high fame loses
			// more often.
			if (Random.Range(1, 101) > athlete.valueForStat("fame"))
				fameChange ++;
		}
		for (int i = 0; i > potentialFameChange; i --)
		{
			if (Random.Range(1, 101) < athlete.valueForStat("fame"))
				fameChange --;
		}

		if (TournamentMatch.debug) {
			MDebug.Log (string.Format ("[TOURNAMENT] {0} potential fame change: {1}; actual change: {2}", name, potentialFameChange, fameChange));
		}

		// The fame change builds up in the field across calls, and lane skill as grown during the
		// match replaces the athlete's stored value.
		athlete.incrementStat("fame", fameChange);
		athlete.setStat("lane skill", laneSkill);
	}

	public void ForceRejoin()
	{
		// A positive write, so the setter never calls Die here.
		currToughness = maxToughness;
		travelPosition = null;
		respawnOnRound = -1;
		if (!match.isBackgroundMatch)
			NotificationServer.instance.postNotification("ShoutcastMessage", string.Format ("{0} was respawned!", colorName));
		championState = ChampionState.respawned;
	}

	void ResetSkillShotCharge(float newCharge = 0f)
	{
		skillCharge = newCharge;
		skillTimerProgress = 0;
		skillTimerState = SkillTimerState.Off;

		if (!match.isBackgroundMatch)
			NotificationServer.instance.postNotification("DeactivateSkillShotTimer", this);	
	}

	public void UpdateSkillTimer(float deltaTime)
	{
		if (skillTimerState == SkillTimerState.Off)
			return;
		
		skillTimerProgress += deltaTime;

		// The timer runs for skillTimerRepetitions cycles in total, then the charge is reset to
		// zero.
		if (skillTimerProgress < skillTimerTotalDuration)
		{
			// not expired; normal or perfect phase
			SkillTimerState newSkillTimerState = getSkillshotTimeWithinAnActivationCycle() > skillTimerMainDuration ? SkillTimerState.Perfect : SkillTimerState.Normal;


			if (!match.isBackgroundMatch)
			{
				// Notifications are sent only when the phase changes, not on every step.
				if (newSkillTimerState == SkillTimerState.Normal && skillTimerState == SkillTimerState.Perfect)
					NotificationServer.instance.postNotification("ActivateSkillShotTimer", this);
				else if (newSkillTimerState == SkillTimerState.Perfect && skillTimerState == SkillTimerState.Normal)
					NotificationServer.instance.postNotification("ActivateSkillShotPerfectHoldForChampion", this);
			}
			skillTimerState = newSkillTimerState;

			// The auto time is drawn from up to 4/3 of the total duration, so some CPU timers run
			// out and reset without ever firing.
			if (!isPlayerChampion && skillTimerProgress > skillTimerAutoActivationTime)
				UseSkill();
		}
		else
		{
			ResetSkillShotCharge();
		}
	}

	public void UseSkill()
	{
		if (skillTimerState == SkillTimerState.Off)
		{
			NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_tournament_use_skillshot_not_ready");
			return;
		}

		skillCharge = 0f;

		// reduce skill charge of team mates
		foreach (var champion in team.champions)
		{
			if (champion == this)
				continue;
					
			// Each teammate loses one round's worth of charge, floored at zero.
			champion.skillCharge -= champion.skillChargePerRound;
			if (champion.skillCharge < 0)
				champion.skillCharge = 0;
		}

		// determine the type of skill shot to use
		bool perfect = skillTimerState == SkillTimerState.Perfect;

		if (perfect)
		{
			// small chance of successful lane skill growth per round
			if (Random.Range(1, 100f) - (15 * laneSkillPointsGained) < this.laneSkill)
			{
				this.laneSkillPointsGained += 1;
				laneSkill += 1;
				if (laneSkill > laneSkillMeta.upperRangeValue)
					laneSkill = laneSkillMeta.upperRangeValue;
			}
		}

		if (TournamentMatch.debug) {
			MDebug.Log (string.Format ("[CHAMPION] {0} activating skill shot. type: {1}", name, skillTimerState));
		}

		switch (champion.championClass)
		{
		case ChampionClass.fighter:
			UseFighterSkill(perfect);
			break;
		case ChampionClass.tank:
			UseTankSkill(perfect);
			break;
		case ChampionClass.support:
			UseSupportSkill(perfect);
			break;
		case ChampionClass.carry:
			// Carry damage scales with how far into the main window the tap landed. A tap in the
			// perfect window is past the main duration and clamps to 1.
			UseCarrySkill(perfect, Mathf.Clamp01(getSkillshotTimeWithinAnActivationCycle() / skillTimerMainDuration));
			break;
		}

		// update display
		if (!match.isBackgroundMatch)
		{
			NotificationServer.instance.postNotification("UseSkillShot", new Dictionary<string, object>()
				{
					{"champion", this},
					{"perfect", perfect}
				});
			NotificationServer.instance.postNotification("TournamentSmallEvent");
		}

		// skillCharge was zeroed above, and setting the state here ends the timer without posting
		// DeactivateSkillShotTimer.
		points += EnvironmentController.intForKey("mvp points for skill shot") ;

		// set timer state to off
		skillTimerState = SkillTimerState.Off;
		skillTimerProgress = 0;
	}

	float getSkillshotTimeWithinAnActivationCycle()
	{
		// This is the position within the current main-plus-perfect cycle.
		return skillTimerProgress % (skillTimerMainDuration + skillTimerPerfectDuration);
	}

	void ApplySkillStatMods(string skill, ChampionStat mainStat, float mainMod, float otherMod)
	{
		// most boosts last until end of round but then others don't take effect till the next range, effectively half of duration
		TargetEffect effect = new TargetEffect(TargetEffectType.StatMod, mainStat, mainMod, 0, RelativeEndTime.FullRound, skill + "=>" + mainStat);
		modifiers[mainStat].Add(new AppliedEffect(effect));
		foreach (var stat in new ChampionStat[] { ChampionStat.MaxToughness, ChampionStat.Mobility, ChampionStat.Control, ChampionStat.Objectives, ChampionStat.Support, ChampionStat.Damage })
		{
			if (stat == mainStat)
				continue;

			TargetEffect otherEffect = new TargetEffect(TargetEffectType.StatMod, stat, otherMod, 0, RelativeEndTime.FullRound, skill + "=>" + stat);
			modifiers[stat].Add(new AppliedEffect(otherEffect));
		}
	}

	void UseFighterSkill(bool perfect)
	{
		if (perfect)
		{
			ApplySkillStatMods("PerfectCharge", ChampionStat.Damage, 1.3f, 2f);
		}

		// charge
		int damage = (int) (this.damage * laneSkill / EnvironmentController.floatForKey("fighter skill magnitude divisor"));

		// loop thru every champion and hit them each for the damage_per_target (would be less than the full damage)
		// checking that they are alive and dont take excess damage
		var targets = opposingTeam.activeChampions.OrderByDescending(champion => champion.currToughness).ToList();
		// Overkill carries on to the next target. For example, 50 damage against toughness 30 then
		// 40 knocks out the first target, and the second takes 20 and survives, which ends the
		// loop. The carry-over subtracts the raw hp, while ApplyDamage scales each hit.
		foreach (var target in targets)
		{
			// record hp before damage in case of overkill
			var hp = target.currToughness;

			// deal damage
			target.ApplyDamage(damage);

			// Break when target still alive after applying damage
			if (target.currToughness > 0)
				break;

			// otherwise just take the different off damage value so that excess damage is not applied
			damage -= hp;
		} // End of foreach

	}

	void UseCarrySkill(bool perfect, float tapAccuracy)
	{
		if (perfect)
		{
			ApplySkillStatMods("PerfectNuke", ChampionStat.Damage, 1.5f, 2f);
		}

		// charge
		int damage = (int) (this.damage * laneSkill / EnvironmentController.floatForKey("carry skill magnitude divisor") * Mathf.Lerp(0.2f, 1f, tapAccuracy));

		// loop thru every champion and hit them each for the damage_per_target (would be less than the full damage)
		// checking that they are alive and dont take excess damage
		var targets = opposingTeam.SelectTargets(5, Mathf.RoundToInt (laneSkill / 3f), TargetSelectMode.Unique, null, null);
		foreach (var target in targets)
		{
			// Null entries returned by SelectTargets are skipped.
			if (target == null)
				continue;

			// record hp before damage in case of overkill
			var hp = target.currToughness;

			// deal damage
			target.ApplyDamage(damage);

			// Break when target still alive after applying damage
			if (target.currToughness > 0)
				break;

			// otherwise just take the different off damage value so that excess damage is not applied
			damage -= hp;
		} // End of foreach
	}

	void UseTankSkill(bool perfect)
	{
		if (perfect)
		{
			ApplySkillStatMods("PerfectShield", ChampionStat.MaxToughness, 1.2f, 2f);
		}

		// A full heal through the setter, which also keeps any max toughness modifiers.
		currToughness = maxToughness;

		// Momentum is only pushed back when it currently favours the other side, and it is capped
		// at ±10. For example, momentum -4 with max toughness 30 becomes min(26, 10) = 10.
		if (isPlayerChampion && match.momentum < 0)
			match.momentum = Mathf.Min(match.momentum + maxToughness, 10f);

		if (!isPlayerChampion && match.momentum > 0)
			match.momentum = Mathf.Max(match.momentum - maxToughness, -10f);
	}

	void UseSupportSkill(bool perfect)
	{
		if (perfect)
		{
			ApplySkillStatMods("PerfectEnergise", ChampionStat.Support, 2, 2);
		}

		foreach (var champion in team.champions)
		{
			// Only champions in battle (travelPosition null) are healed, and this includes the
			// caster.
			if (champion.travelPosition != null)
				continue;

			// RejoinBattle restores full toughness, and the next line then overwrites it, so a
			// downed ally comes back with only the heal amount.
			if (champion.currToughness == 0)
			{
				// allow imprecise healing to rejoin
				champion.RejoinBattle();
				champion.currToughness = Mathf.RoundToInt (support * laneSkill / EnvironmentController.floatForKey("support skill magnitude divisor"));
			}
			else
			{
				// The setter caps the heal at the target's max toughness.
				champion.currToughness += Mathf.RoundToInt (support * laneSkill / EnvironmentController.floatForKey("support skill magnitude divisor"));
			}
		}

		// Counts uses of the skill, not the number of champions healed.
		heals++;
	}

	public void InterPhaseUpdate()
	{
		// remove expired status effects
		if (slow != null)
		{
			if (slow.Value.IsPast())
				slow = null;
		}
		if (immobilise != null)
		{
			if (immobilise.Value.IsPast())
				immobilise = null;
		}
		if (sleep != null)
		{
			if (sleep.Value.IsPast())
				sleep = null;
		}
		if (stun != null)
		{
			if (stun.Value.IsPast())
				stun = null;
		}

		// remove expired grouping effects on this team
		if (team.groupingPosition != null)
		{
			// The grouping point is dropped once dominance is at or behind it from this team's
			// side: at or below it for the player, at or above it for the CPU.
			if (isPlayerChampion && team.groupingPosition >= match.dominance ||
			    !isPlayerChampion && team.groupingPosition <= match.dominance)
			{
				team.groupingPosition = null;
				team.groupingEndTime = null;
			}
		}

		// respawn
		if (currToughness == 0 && respawnOnRound == match.roundNum)
		{
			StartTravelling();
		}
		if (travelPosition != null)
		{
			Travel();
		}

		if (level >= minLevelForSkillShot && skillCharge < 1 && skillTimerState == SkillTimerState.Off)
		{
			// Each call adds a third of the per-round charge, and only while no timer is running.
			skillCharge += skillChargePerRound / 3;
		
			if (skillCharge > 1)
			{
				if (TournamentMatch.debug) {
					MDebug.Log (string.Format ("[CHAMPION] {0} skill shot timer activated", name));
				}

				skillCharge = 1f;
				skillTimerProgress = 0f;
				// For example, main 2, perfect 0.5 and 3 repetitions give a total duration of 7.5.
				skillTimerTotalDuration = (skillTimerMainDuration + skillTimerPerfectDuration) * skillTimerRepetitions;
				skillTimerState = SkillTimerState.Normal;

				if (!isPlayerChampion)
				{
					float fromActivationTime = 0.2f, toActivationTime = skillTimerTotalDuration * 4f / 3f;

					skillTimerAutoActivationTime = Random.Range(fromActivationTime, toActivationTime);
				}

				if (!match.isBackgroundMatch)
				{
					NotificationServer.instance.postNotification("ActivateSkillShotTimer", this);
					MDebug.LogGreen("LEVEL UP - POST ActivateSkillShotTimer" + name);
				}
			}
		}
	}

	void Travel()
	{
		// advance to group up point, or to dominance
		float oldTravelPos = (float)travelPosition;
		// The default destination is the front line; a grouping point replaces it when this
		// champion has not yet passed it.
		float theoreticalTarget = match.dominance;

		// groupingPosition expire check
		if ((team.groupingEndTime != null && (team.groupingEndTime.Value.IsPast() || !team.champions.Any(c => c.currToughness == 0 && (c.travelPosition == null || c.travelPosition < team.groupingPosition)))))
		{
			team.groupingEndTime = null;
			team.groupingPosition = null;			
		}

		// The player side travels upward from -100 and the CPU side downward from 100, so the
		// comparisons are mirrored.
		if (team.groupingPosition != null && (isPlayerChampion && team.groupingPosition >= travelPosition || !isPlayerChampion && team.groupingPosition <= travelPosition))
		{
			if (this.ego > this.optimalEgo)
			{
				// Ego above optimal gives a chance of (ego − optimal)/3 percent to ignore grouping,
				// e.g. 30 over gives 10%.
				if (UnityEngine.Random.value * 100f >= (this.ego - this.optimalEgo) / 3)
				{
					theoreticalTarget = (float) team.groupingPosition;
				}
				else if (TournamentMatch.debug) {
					MDebug.Log (string.Format ("[TOURNAMENT MATCH] {0} ignored grouping due to high ego", name));
				}
			}
			else
			{
				theoreticalTarget = (float) team.groupingPosition;
			}
		}
		
		bool canMove = true;

		if (championState == ChampionState.waiting && team.groupingPosition == null && this.ego < this.optimalEgo)
		{
			// The chance falls with every round spent stuck. With optimal 40 and ego 20 it is 20%
			// at first, then 20/1.33 = 15%, and so on.
			float stuckChance = (this.optimalEgo - this.ego) / (1 + (float) roundsStuckAtGroupPoint++ / 3f);

			if (Random.value * 100f < stuckChance)
			{
				canMove = false;

				if (TournamentMatch.debug) {
					MDebug.Log (string.Format ("[TOURNAMENT MATCH] {0} got stuck at grouping point due to low ego", name));
				}
			}
		}

		if (canMove)
		{
			// Speed uses the base Champion mobility, not this instance's mobility stat. Mobility
			// 30 moves 20 per call, for example from -100 to -80.
			travelPosition = Mathf.MoveTowards (travelPosition.Value, theoreticalTarget, this.champion.mobility * (2f / 3f));
			championState = ChampionState.travelling;
			roundsStuckAtGroupPoint = 0;
		}

		// Reaching dominance is checked first, so a grouping point at the same position counts as
		// rejoining battle.
		if (travelPosition.Value == match.dominance)
		{
			RejoinBattle ();
		}
		else if (team.groupingPosition != null && travelPosition == team.groupingPosition)
		{
			// update grouping end time
			championState = ChampionState.waiting;
			if (team.groupingEndTime == null && travelPosition != oldTravelPos)
			{
				// The deadline is five rounds from now, less one for each champion already at the
				// point. With two waiting on round 10 it becomes round 13 in the current phase.
				team.groupingEndTime = new ActualEndTime(match.roundNum + 5 - team.champions.Count(champion => champion.travelPosition == team.groupingPosition), match.phase);
			}
		}
	}

	public void RejoinBattle()
	{
		// Rejoining restores full toughness through the setter; no death check applies because the
		// value is positive.
		currToughness = maxToughness;
		championState = ChampionState.engaged;
		travelPosition = null;
			if (TournamentMatch.debug) {
			MDebug.Log (string.Format ("[TOURNAMENT MATCH] {0} has finished travelling.", name));
		}
		if (!match.isBackgroundMatch)
			NotificationServer.instance.postNotification("ShoutcastMessage", string.Format("{0} is back in the action!", colorName));

	}

	public void StartTravelling()
	{
		// The write goes straight to stats, so neither the clamp nor Die runs.
		stats [ChampionStat.CurrToughness] = 0; // stop immediately if killed during later phase
		championState = ChampionState.respawned;
		respawnOnRound = -1;
		travelPosition = isPlayerChampion ? -100f : 100f;
		
		if (!match.isBackgroundMatch)
			NotificationServer.instance.postNotification("UpdateTeamWorldUIOnRespawn");

		if (team.groupingPosition == null)
		{
			// This champion's travelPosition was set just above, so it counts in this check.
			if (team.champions.Any(champion => champion.travelPosition != null))
			{
				// The player's grouping point is the further forward of the last standing own-side
				// tower in match.towers order and the most advanced travelling teammate, with
				// non-travelling teammates counted as -100. For example, a tower at -30 and a
				// teammate at -50 give -30; the CPU side mirrors this with First and Min.
				team.groupingPosition = isPlayerChampion
					? new float?(
						  Mathf.Max (
							  match.towers.Last(tower => tower.position < 0 && tower.currentHP > 0).position,
							  team.champions.Max(champion => champion.travelPosition ?? -100)
					  ))
					: new float?(
						  Mathf.Min (
							  match.towers.First(tower => tower.position > 0 && tower.currentHP > 0).position,
							  team.champions.Min(champion => champion.travelPosition ?? 100)
					  ));
			}
		}
	}
}
