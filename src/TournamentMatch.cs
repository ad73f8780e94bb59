/*
 * Runs one tournament match as a tug-of-war between two MatchTeams over a front line called
 * dominance, with three towers per side at fixed positions. Update advances fractionalRound by
 * frame time and starts the NextRound coroutine each time its ceiling rises. Each round recomputes
 * roll totals, plays an attack turn, a counter-attack turn and a strategy turn, then moves
 * momentum and dominance, damages towers and checks for a destroyed base. Each turn rolls
 * highlights, whose commands deal damage, queue roll modifiers, nest further rolls and change team
 * stats. Per-turn scratch state is shared across these calls and reset by
 * ClearHighlightRoundStorage at the start of each turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HighlightUtils;
using UnityEngine;

public partial class TournamentMatch
{
	public Tournament meta;

	/// <summary>
	/// A capture point on the front line; negative positions belong to the player side, positive
	/// ones to the CPU side.
	/// </summary>
	[Serializable]
	public class Tower
	{
		public string name;
		public bool isBase;
		public bool isPlayerTower;
		public float position;
		public float currentHP;
		public float totalHP;
		public Action<float, float> onHPChange;
		public Action onDestroy;

		public Tower(float position, bool isBase, float hp, string name)
		{
			this.name = name;
			this.position = position;
			this.isBase = isBase;
			// Side is taken from the sign of the position alone, so -100 is a player tower and
			// 33.33 a CPU tower.
			this.isPlayerTower = position < 0;
			this.currentHP = this.totalHP = hp;
		}

		/// <summary>
		/// Returns the HP actually removed, which ApplyTowerDamage uses to pull the front line
		/// back. For example 16.67 against 30 HP returns 16.67 and leaves 13.33, while 40 against
		/// 30 HP returns 30 and destroys the tower. A tower already at zero absorbs nothing.
		/// </summary>
		public float Damage(float damage)
		{
			if (currentHP == 0) {
				return 0;
			}

			float absorbedDamage = Mathf.Min(damage, currentHP);
			this.currentHP = Mathf.Max(currentHP - damage, 0);
			// Listeners get the requested damage, not the absorbed amount, along with the new HP.
			this.onHPChange?.Invoke(damage, currentHP);
			if (currentHP == 0) {
				this.onDestroy?.Invoke();
				NotificationServer.instance.postNotification(LightNotification.TournamentLightsFlash, isBase);
				// Only CPU-side towers count toward the player's destroyed-towers stat, and only
				// in matches the player is playing.
				if (this.position > 0 && !TournamentMatch.current.isBackgroundMatch) {
					GameStateController.incrementPlayerIntForKey("towers destroyed", 1);
				}
			}

			return absorbedDamage;
		}

	}
	/// <summary>
	/// Six entries built in the constructor in position order, so indices 0-2 are the player side,
	/// with the base at index 0, and 3-5 the CPU side, with the base at index 5.
	/// </summary>
	public Tower[] towers;
	public MatchTeam playerTeam;
	public MatchTeam cpuTeam;
	/// <summary>
	/// Set by NextRound as it moves through FirstAttack, CounterAttack and Objectives.
	/// </summary>
	public Phase phase;
	public int goldToDistribute;
	private float towerHP = 30;
	private float baseHP = 30;
	public bool narrativePause;
	public bool isPausedByPlayer;
	public bool fastForward;
	public bool isBackgroundMatch;
	/// <summary>
	/// Pushes the front toward the CPU when positive and toward the player when negative. NextRound
	/// clamps it to -30..30 after each round's change.
	/// </summary>
	public float momentum;
	/// <summary>
	/// fractionalRound rises by 1 every this many seconds of scaled frame time.
	/// </summary>
	private float secondsPerRound = 3;

	/// <summary>
	/// While false, a team with no usable champions does not end the match; only a destroyed base
	/// or the round cap does.
	/// </summary>
	private static bool endOnAllChampionsDead = false;

	/// <summary>
	/// Cleared when a player match is created without tournament meta, in which case the
	/// constructor returns before building towers.
	/// </summary>
	public bool validMatch = true;

	private static string colorNameOf(ChampionInstance champion) => champion.colorName;
	/// <summary>
	/// With a fixture the match is a background match between the fixture's two teams, with team A
	/// filling the playerTeam slot. Without one, the player's team faces the opponent from the
	/// player's fixture in the current tournament round. The match registers itself as
	/// TournamentController.instance.match, which is what `current` reads.
	/// </summary>
	public TournamentMatch(Tournament meta, Fixture fixture = null, Action<bool> onCompletion = null)
	{
		if(current != null) {
			MDebug.LogError("Creating new tournament match when one is already in progress");
		}

		this.meta = meta;
		matchCompletionAction = onCompletion;

		if(TeamController.instance.currentRoster().Count == 0) {
			MDebug.LogError("[TournamentMatch] Error! Players team has no athletes assigned!");
		}

		Team team1;
		Team team2;

		if(fixture != null) {
			isBackgroundMatch = true;
			team1 = LeagueManager.instance.teamWithFixtureIndex(fixture.teamA);
			team2 = LeagueManager.instance.teamWithFixtureIndex(fixture.teamB);
			playerTeam = new MatchTeam(team1, TournamentController.instance.playerColor);
			cpuTeam = new MatchTeam(team2, TournamentController.instance.cpuColor);
			MDebug.Log($"[TOURNAMENT MATCH] Starting background match; team A: {fixture.teamA}, team B: {fixture.teamB}");
		}
		else {
			playerTeam = new MatchTeam(TeamController.instance.playersTeam, 
				TournamentController.instance.playerColor);

			if(meta == null) {
				MDebug.LogError("Tournament match started with no fixture OR tournament meta :( Aborting.");
				MDebug.LogYellow("All finals rounds:\n" + string.Join("\n", FixtureController.instance.finals.Select(fr => fr.description()).ToArray()));
				validMatch = false;
				return;
			}

			// First throws if the current round holds no player fixture. The opponent is the team
			// at the larger of the fixture's two indices.
			fixture = meta.tournamentRound.fixturesInRound.First(f => f.isPlayerFixture());
			team2 = LeagueManager.instance.teamWithFixtureIndex(Mathf.Max(fixture.teamA, fixture.teamB));
			cpuTeam = new MatchTeam(team2, TournamentController.instance.cpuColor);
		}

		towers = new Tower[] {
			new Tower(-100, true, baseHP, playerTeam.teamName+"'s base"),
			new Tower(-66.666666f, false, towerHP, playerTeam.teamName+"'s second tower"),
			new Tower(-33.333332f, false, towerHP, playerTeam.teamName+"'s first tower"),

			new Tower(33.333332f, false, towerHP, cpuTeam.teamName+"'s first tower"),
			new Tower(66.666666f, false, towerHP, cpuTeam.teamName+"'s second tower"),
			new Tower(100, true, baseHP, cpuTeam.teamName+"'s base")
		};

		TournamentController.instance.match = this;

		// Every champion starts the match travelling and rejoins once the front line reaches its
		// travel position (see NextRound).
		foreach(var champion in playerTeam.champions) {
			champion.StartTravelling();
		}

		foreach(var champion in cpuTeam.champions) {
			champion.StartTravelling();
		}

		// Records a pre-round entry so each per-round list holds one more value than the number of
		// rounds played. The xp figure is level*10-10+gold, for example level 3 with 40 gold gives
		// 60.
		playerTeam.dominancePerRound.Add(dominance);
		playerTeam.goldPerRound.Add(playerTeam.champions.Sum(champion => champion.gold));
		playerTeam.xpPerRound.Add(playerTeam.champions.Sum(champion => (champion.level*10)-10+champion.gold));
		playerTeam.killsPerRound.Add(playerTeam.champions.Sum(champion => champion.kills - champion.deaths));
	}

	private bool isInProgress = true;

	public static TournamentMatch current => TournamentController.instance.match;
	/// <summary>
	/// False when no match is registered.
	/// </summary>
	public static bool inProgress => current?.isInProgress ?? false;
	public static bool isPlayerMatchInProgress => current != null && !current.isBackgroundMatch && current.isInProgress;

	/// <summary>
	/// Null-safe: with no current match `!current?.isBackgroundMatch` is null, which is not equal
	/// to true, so logging stays off.
	/// </summary>
	public static bool debug => TournamentController.instance.verboseLogging && !current?.isBackgroundMatch == true;

	public float fractionalRound { get; private set; } = 0;
	public float dominance { get; private set; }
	/// <summary>
	/// A round number covers the interval (n-1, n], so 1.2 is round 2 and exactly 2.0 is still
	/// round 2.
	/// </summary>
	public int roundNum => Mathf.CeilToInt(fractionalRound);
	public bool inSetupPhase = false;

	/// <summary>
	/// Counted down in Update; while positive, match time does not advance.
	/// </summary>
	private float remainingEffectPauseTime = 0;

	public List<ChampionInstance> usedHighlightChamps = new List<ChampionInstance>();

	/// <summary>
	/// Filled from the first applied highlight of a turn that carries one, and kept until the
	/// turn's storage is cleared.
	/// </summary>
	public HighlightTable? skipTable = null;
	/// <summary>
	/// Once set, later non-teamplay highlights in the same turn must use a champion that has not
	/// already featured.
	/// </summary>
	public bool uniqueHighlightChampions = false;
	public ChampionInstance focusTarget = null;
	public ChampionInstance currHighlightChampion = null;
	private bool focusFire = false;
	/// <summary>
	/// Score for the current turn, built up by ApplyDamageToTarget, then stored as the key of the
	/// turn's KeyHighlight.
	/// </summary>
	private int currHighlightRanking = 0;

	/// <summary>
	/// Roll modifiers queued by earlier highlight commands in the same turn, at most one per table;
	/// a later mod for the same table replaces the earlier one.
	/// </summary>
	Dictionary<HighlightTable, RollMod> activeRollMods = new Dictionary<HighlightTable, RollMod>();

	public Dictionary<ChampionInstance, List<ChampionInstance>> justKilledByChampion = new Dictionary<ChampionInstance, List<ChampionInstance>>();
	public List<ChampionInstance> justKilled = new List<ChampionInstance>();

	/// <summary>
	/// Never reports equality: equal keys compare as 1, so a SortedList accepts several entries
	/// with the same score instead of throwing on a duplicate key.
	/// </summary>
	public class DuplicateKeyComparer<TKey> : IComparer<TKey> where TKey : IComparable
	{
		bool descending;
		public DuplicateKeyComparer(bool descending = false)
		{
			this.descending = descending;
		}
		public int Compare(TKey x, TKey y)
		{
			if(descending) {
				int result = y.CompareTo(x);
				return result == 0 ? 1 : result;
			}
			else {
				int result = x.CompareTo(y);
				return result == 0 ? 1 : result;
			}
		}
	}

	/// <summary>
	/// Turn summaries ordered highest score first because the comparer is descending.
	/// </summary>
	public SortedList<float, KeyHighlight> rankedHighlights = new SortedList<float, KeyHighlight>(new DuplicateKeyComparer<float>(descending: true));

	/// <summary>
	/// Payload of the MatchHighlight notification posted by RollAndApplyHighlight.
	/// </summary>
	public struct HighlightInstance
	{
		public HighlightTable table;
		public Highlight highlight;
		public ChampionInstance champion;
		public int score;
		public bool assist;
	}
	/// <summary>
	/// Draws num distinct items without replacement from a copy, so the input list is left
	/// unchanged.
	/// </summary>
	private static List<T> PickRandomFromCollection<T>(IList<T> collection, int num)
	{
		var result = new List<T>();
		var remaining = collection.ToList();

		for(var i=0;i<num;++i) {
			var item = remaining.PickRandom();
			remaining.Remove(item);
			result.Add(item);
		}

		return result;
	}
	/// <summary>
	/// Closes the previous turn. For player matches it files a KeyHighlight under that turn's
	/// score, even when the score is 0, then resets all per-turn highlight state so roll mods and
	/// focus settings do not carry into the next turn.
	/// </summary>
	private void ClearHighlightRoundStorage(int highlightRound)
	{
		if(!isBackgroundMatch) {
			KeyHighlight highlight = new KeyHighlight {
				round = highlightRound,
				team = this.currHighlightChampion?.team ?? playerTeam,
				bubbles = Shoutcaster.instance.GetRecentMessages(),
			};
			rankedHighlights.Add(currHighlightRanking, highlight);
		}

		focusTarget = null;
		skipTable = null;
		focusFire = false;
		uniqueHighlightChampions = false;
		activeRollMods.Clear();
		usedHighlightChamps.Clear();
		currHighlightRanking = 0;
		justKilledByChampion.Clear();
		justKilled.Clear();
	}

	/// <summary>
	/// Posts one shoutcast line per knocking-out champion, naming all of that champion's victims
	/// from the current turn.
	/// </summary>
	private void ReportKnockouts()
	{
		if(isBackgroundMatch) return;

		if(justKilled.Count > 0) {
			foreach(var kvp in justKilledByChampion) {
				var colorNames = string.Join(", ", kvp.Value.Select(champion => champion.colorName).ToArray());
				NotificationServer.instance.postNotification(GameNotification.ShoutcastMessage, $"{kvp.Key.colorName} knocked out {colorNames}");
			}
		}
	}

	/// <summary>
	/// The attack total is compared against the other team's defence. A margin above 10 lets the
	/// attacker roll the attack table; a margin below 10 lets the defender roll the defence table
	/// with the same, possibly negative, margin.
	/// </summary>
	private void AttackDefenceTurn(MatchTeam currTeam, MatchTeam otherTeam, int lastPhaseRound)
	{
		ClearHighlightRoundStorage(lastPhaseRound);

		var attackComparison = (currTeam.rollTotals.attack) - (otherTeam.rollTotals.defence);
		if (debug)
		{
			MDebug.LogRed("[TOURNAMENT MATCH] Attack/Defence Turn - Curr team: " + currTeam + "; other team: " + otherTeam + "; attack result: " + attackComparison);
		}
		if (attackComparison > 10)
		{
			RollForAttackHighlightTable(currTeam, attackComparison);
		}
		else
		{
			if (attackComparison < 10)
			{
				RollForDefenceHighlightTable(otherTeam, attackComparison);
			}
		}
		// Runs after all highlights, including nested ones, so every knockout from the turn has
		// been collected.
		ReportKnockouts();
	}

	private void RollForAttackHighlightTable(MatchTeam team, float? attackResult, RollCommand rollCommand = null)
	{
		HighlightTable? attackHighlight = team.AttackHighlightTable;
		var highlightChampion = team.DetermineHighlightChampion(attackHighlight.Value, rollCommand?.highlightChampionClass);

		if(highlightChampion == null) {
			return;
		}

		if(attackHighlight.HasValue) {
			RollAndApplyHighlight(attackResult, attackHighlight.Value, highlightChampion, team, rollCommand);
		}
	}

	private void RollForDefenceHighlightTable(MatchTeam team, float? attackResult, RollCommand rollCommand = null)
	{
		HighlightTable? defenceHighlight = team.DefenceHighlightTable;
		var highlightChampion = team.DetermineHighlightChampion(defenceHighlight.Value, rollCommand?.highlightChampionClass);

		if(highlightChampion == null) {
			return;
		}

		if(defenceHighlight.HasValue) {
			RollAndApplyHighlight(attackResult, defenceHighlight.Value, highlightChampion, team, rollCommand);
		}
	}

	/// <summary>
	/// The winner must lead by more than 10 strategy; any gap of 10 or less produces no highlight.
	/// </summary>
	private void StrategyTurn(MatchTeam team1, MatchTeam team2, int lastPhaseRound)
	{
		ClearHighlightRoundStorage(lastPhaseRound);

		var diff = team1.rollTotals.strategy - team2.rollTotals.strategy;

		if(diff > 10) {
			RollForStrategyHighlightTable(team1, diff);
		}
		else if(diff < -10) {
			RollForStrategyHighlightTable(team2, diff);
		}

		ReportKnockouts();
	}

	private void RollForStrategyHighlightTable(MatchTeam team, float? strategyResult, RollCommand rollCommand = null)
	{
		HighlightTable? strategyHighlight = team.StrategyHighlightTable;

		if(strategyHighlight.HasValue) {
			var highlightChampion = team.DetermineHighlightChampion(strategyHighlight.Value, rollCommand?.highlightChampionClass);

			if(highlightChampion == null) {
				return;
			}

			RollAndApplyHighlight(strategyResult, strategyHighlight.Value, highlightChampion, team, rollCommand);
		}
	}

	/// <summary>
	/// Requirements are checked in a fixed order and the first unmet one rejects the highlight.
	/// Inactive champions are counted as total champions minus active ones, and the injured, slowed
	/// and control-effect counts look only at active champions.
	/// </summary>
	private bool IsHighlightValid(Highlight highlight, MatchTeam team, ChampionInstance highlightChampion)
	{
		if(highlight == null)
		{
			return false;
		}

		if(team.activeChampions.Count < highlight.activeChampionsRequirement)
		{
			if(debug)
				MDebug.LogOrange($"[TOURNAMENT MATCH] Discarding highlight '{highlight.id}' because the active champions requirement is not met");
			return false;
		}

		if(team.champions.Count - team.activeChampions.Count < highlight.inactiveChampionsRequirement)
		{
			if(debug)
				MDebug.LogOrange($"[TOURNAMENT MATCH] Discarding highlight '{highlight.id}' because the inactive champions requirement is not met");
			return false;
		}

		if(team.activeChampions.Count(champion => champion.injured) < highlight.injuredFriendlyChampionsRequirement)
		{
			if(debug)
				MDebug.LogOrange($"[TOURNAMENT MATCH] Discarding highlight '{highlight.id}' because the injured friendly champions requirement is not met");
			return false;
		}

		if(team.activeChampions.Count(champion => champion.slowed || champion.immobilised) < highlight.slowedFriendlyChampionsRequirement)
		{
			MDebug.LogOrange($"[TOURNAMENT MATCH] Discarding highlight '{highlight.id}' because the slowed friendly champions requirement is not met");
			return false;
		}

		if(team.activeChampions.Count(champion => champion.slowed || champion.immobilised || champion.stunned || champion.asleep) < highlight.controlEffectedFriendlyChampionsRequirement)
		{
			if(debug)
				MDebug.LogOrange($"[TOURNAMENT MATCH] Discarding highlight '{highlight.id}' because the control-effected friendly champions requirement is not met");
			return false;
		}

		if(highlight.highlightChampClassRequirement != null
		   && !highlight.highlightChampClassRequirement.Contains(highlightChampion.champion.championClass)) {
			if(debug)
				MDebug.LogOrange($"[TOURNAMENT MATCH] Discarding highlight '{highlight.id}' because the highlight champion is the wrong class");
			return false;
		}

		if(highlight.highlightChampionStatRequirementType != null) {
			if(highlightChampion[highlight.highlightChampionStatRequirementType.Value] < highlight.highlightChampionStatRequirementValue) {
				if(debug)
					MDebug.LogOrange($"[TOURNAMENT MATCH] Discarding highlight '{highlight.id}' because the champion stat requirement for {highlight.highlightChampionStatRequirementType.Value} is not met");
				return false;
			}
		}

		// At least one active teammate other than the highlight champion must be of one of the
		// listed classes.
		if(highlight.nonHighlightChampClassRequirement != null) {
			var nonHighlightChampions = team.activeChampions.Where(champion => champion != highlightChampion);
			var nonHighlightChampionClasses = nonHighlightChampions.Select(champion => champion.champion.championClass);
			var anyOfTheClassesAreInTeam = highlight.nonHighlightChampClassRequirement.Intersect(nonHighlightChampionClasses).Any();
			if(!anyOfTheClassesAreInTeam) {
				if(debug)
					MDebug.LogOrange($"[TOURNAMENT MATCH] Discarding highlight '{highlight.id}' because the non highlight champion class requirement is not met");
				return false;
			}
		}

		if(highlight.friendlyTowerActiveRequired) {
			if(!team.towerUnderAttack) {
				if(debug)
					MDebug.LogOrange($"[TOURNAMENT MATCH] Discarding highlight '{highlight.id}' because the requirement for a friendly tower to be under attack is not met");
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Rolls the table up to 20 times until it returns a highlight that passes IsHighlightValid,
	/// then applies that highlight's commands in order. Commands can recurse into this method
	/// through nested RollCommands, and they share the turn's roll mods and used-champion list. If
	/// all 20 rolls fail, nothing is applied.
	/// </summary>
	private void RollAndApplyHighlight(float? rollResult, HighlightTable table, ChampionInstance highlightChampion, MatchTeam team, RollCommand rollCommand = null)
	{
		if (debug)
		{
			MDebug.LogOrange(string.Format("[TOURNAMENT MATCH] Roll and apply highlight; table: {0}; team: {1}, ", table, team.teamName) +
			                 string.Format("roll: {0}; roll command? {1}", rollResult, rollCommand != null));
		}

		if(rollCommand?.highlightChampionClass != null
			  && !rollCommand.highlightChampionClass.Contains(highlightChampion.champion.championClass)) {

			// Normally the required champion selection happens earlier than this, but the roll command can specify
			// a new requirement so we account for that here
			highlightChampion = team.DetermineHighlightChampion(table, rollCommand.highlightChampionClass);

			if(highlightChampion == null) {
				if(debug)
					MDebug.LogCarnation("[TOURNAMENT MATCH] Highlight roll has restrictions on highlight champion class and a suitable champion could not be found!");
				return;
			}
		}

		float rankingsScore = 0;
		Highlight highlight = null;
		int roll = 0;

		for(int i = 0; i < 20; i++) {
			// A nested RollCommand can set the base value and the dice count; otherwise the roll
			// is 3d6, since Random.Range with ints excludes its upper bound, giving 1-6 per die.
			roll = rollCommand?.rollBase ?? 0;

			var d6s = rollCommand?.rollD6s ?? 3;
			for (var j = 0; j < d6s; ++j)
			{
				roll += UnityEngine.Random.Range(1, 7);
			}

			if (rollResult != null)
			{
				// The margin's sign is dropped, so a defence roll with margin -60 gets the same +2
				// as an attack margin of 60.
				var safeResult = Mathf.Abs(rollResult.Value);
				if (safeResult > 100)
				{
					roll += 3;
				}
				else if (safeResult > 50)
				{
					roll += 2;
				}
				else if (safeResult > 20)
				{
					roll += 1;
				}
			}

			roll += highlightChampion.HighlightRollStatBonus(table);
			// Form adds a value in [min(0, m), max(1, m+1)). For example m=2 gives 0-2, m=-2 gives
			// -2-0, and m=0 always gives 0.
			roll += UnityEngine.Random.Range(Mathf.Min(0, highlightChampion.maxHighlightFormModifier), Mathf.Max(1, highlightChampion.maxHighlightFormModifier+1));

			if(activeRollMods.ContainsKey(table)) {
				roll += activeRollMods[table].rollAddition;
				// Addition is applied before multiplication. For example roll 12 with +3 and ×1.5
				// becomes round(22.5), which RoundToInt makes 22.
				roll = Mathf.RoundToInt(roll * activeRollMods[table].rollMultiplication);
			}

			highlight = HighlightRolls.instance.HighlightForValue(table, roll, out rankingsScore);

			if(!IsHighlightValid(highlight, team, highlightChampion)) {
				highlight = null;
			}

			if(highlight != null) {
				break;
			}
		}

		if(debug)
			MDebug.LogOrange($"[TOURNAMENT MATCH] Highlight value: {roll}; table: {table}, highlight: {highlight?.id}");

		if(highlight == null)
		{
			return;
		}

		// These settings persist for the rest of the turn and affect later highlights and nested
		// rolls.
		currHighlightChampion = highlightChampion;
		focusFire = focusFire || highlight.focusFire;
		uniqueHighlightChampions = uniqueHighlightChampions || highlight.activeChampionsRequirement > 1;

		if(!skipTable.HasValue) {
			skipTable = highlight.skipTable;
		}

		if(uniqueHighlightChampions && !table.IsTeamplay()) {
			if(usedHighlightChamps.Contains(highlightChampion)) {
				if(debug)
					MDebug.LogCornflowerBlue("[TOURNAMENT MATCH] Unique assist champion required; selecting new champion...");

				highlightChampion = team.DetermineHighlightChampion(table, rollCommand?.highlightChampionClass);
			}

			if(highlightChampion == null) {
				return;
			}

			usedHighlightChamps.Add(highlightChampion);
		}

		bool assist = false;

		foreach(var command in highlight.commands) {
			if(command is TargetCommand)
				ApplyTargetCommand(command as TargetCommand, highlightChampion, team, ref assist, highlight.nonHighlightChampClassRequirement);

			if(command is RollMod) {
				var rollMod = command as RollMod;
				// Only rolls made later in this turn see the mod; ClearHighlightRoundStorage drops
				// it at the next turn.
				activeRollMods[rollMod.table] = rollMod;
			}

			if(command is RollCommand) {
				var nestedRollCommand = command as RollCommand;

				if(nestedRollCommand.table == HighlightTable.AttackHighlight) {
					RollForAttackHighlightTable(team, rollResult, nestedRollCommand);
				}
				else if(nestedRollCommand.table == HighlightTable.DefenceHighlight) {
					RollForDefenceHighlightTable(team, rollResult, nestedRollCommand);
				}
				else if(nestedRollCommand.table == HighlightTable.StrategyHighlight) {
					RollForStrategyHighlightTable(team, rollResult, nestedRollCommand);
				}
				else {
					RollAndApplyHighlight(null, nestedRollCommand.table, highlightChampion, team, nestedRollCommand);
				}
			}

			if(command is TeamStatMod) {
				var mod = command as TeamStatMod;
				var relevantTeam = playerTeam;

				// The XOR selects playerTeam when a friendly mod comes from the player, or when a
				// hostile mod comes from the CPU; otherwise it selects cpuTeam.
				if(mod.friendlyTeam ^ (team == playerTeam)) {
					relevantTeam = cpuTeam;
				}

				if(mod.stat == TeamStat.MinMomentum) {
					if(relevantTeam == playerTeam) {
						// For the player this caps momentum at statAddition; for the CPU the
						// mirror floors it at -statAddition.
						momentum = Mathf.Min(momentum, mod.statAddition);
					}
					else {
						momentum = Mathf.Max(momentum, -mod.statAddition);
					}
				}
				else {
					relevantTeam.modifiers[mod.stat].Add(new AppliedTeamStatMod(mod));
				}

			}

			if(command is AutoTarget) {
				// Stores the round in which the entry was added; NextRound removes player-team
				// entries from earlier rounds.
				highlightChampion.autoTargeting.Add(new KeyValuePair<RelativeEndTime, int>(
																				 (command as AutoTarget).endTime, roundNum));
			}

		}

		// The lambda reads currHighlightRanking when it runs on the next frame, so the score
		// includes damage dealt by commands and nested rolls applied after this point.
		AnimationHelper.playOnNextFrame(TournamentController.instance, () => {
			var instance = new HighlightInstance {
				table = table,
				highlight = highlight,
				champion = highlightChampion,
				score = currHighlightRanking,
				assist = assist
			};
			NotificationServer.instance.postNotification(GameNotification.MatchHighlight, instance);
		});

		string key = "mvp points for low highlight";

		// Thresholds are checked in rising order so the highest one reached wins: 18 gives low,
		// 19-24 medium and 25 or more high.
		if(roll >= 19) {
			key = "mvp points for medium highlight";
		}

		if(roll >= 25) {
			key = "mvp points for high highlight";
		}

		highlightChampion.points += EnvironmentController.intForKey(key);

		if(goldToDistribute > 0) {
			team.DistributeGoldFromKill(highlightChampion);
		}

		if(!isBackgroundMatch) {
			// Lerp maps a ranking score of 0 to 31 and 1 to 1, then a jitter of -2 to 2 is added
			// and the result is clamped to 1-30. For example 0.5 gives 16±2, which is formatted as
			// two digits, such as "07".
			var commentaryLine = (int)Mathf.Lerp(31, 1, rankingsScore) + UnityEngine.Random.Range(-2, 3);
			commentaryLine = Mathf.Clamp(commentaryLine, 1, 30);
			var prefix = EnvironmentController.stringForKey("highlight commentary string prefix");
			var highlightStr = prefix + commentaryLine.ToString("00");

			NotificationServer.instance.postNotification(GameNotification.ShoutcastFlavourMessage, LocalizationController.stringForKey(highlightStr));
		}
	}

	/// <summary>
	/// Turn score gains the damage capped at the target's remaining toughness, plus 20 for a
	/// knockout. For example 15 damage on 10 toughness adds 10+20=30. A knockout counts as a kill
	/// when at most one champion has featured this turn, and as an assist otherwise.
	/// </summary>
	private void ApplyDamageToTarget(ChampionInstance highlightChampion, ChampionInstance target, int damage, ref bool assist)
	{
		currHighlightRanking += Mathf.Min(damage, target.currToughness);

		target.ApplyDamage(damage);

		if(target.currToughness == 0) {
			if(usedHighlightChamps.Count <= 1) {
				highlightChampion.kills++;
			} else {
				highlightChampion.assists++;
				assist = true;
				highlightChampion.points += EnvironmentController.intForKey("mvp points for assist");
			}
			currHighlightRanking += 20;
		}
	}

	/// <summary>
	/// Returns the team whose opponent could not form a roll, or null when both could. The player's
	/// failure is checked first, so if both fail the CPU is returned.
	/// </summary>
	private MatchTeam CalculateRollTotalsAndActiveChampions()
	{
		var playerFailed = !playerTeam.CalculateRollTotalsAndActiveChampions();
		var cpuFailed = !cpuTeam.CalculateRollTotalsAndActiveChampions();

		if(playerFailed) {
			return cpuTeam;
		}
		else if(cpuFailed) {
			return playerTeam;
		}
		else {
			return null;
		}
	}

	/// <summary>
	/// newFrontLine starts as the proposed front line. Each standing tower that it overshoots
	/// absorbs the overshoot up to its HP, pulling the front back. For example: dominance 20 and
	/// momentum 30 make 50. The tower at 33.33 absorbs 16.67, and the front stops at 33.33.
	/// </summary>
	private bool ApplyTowerDamage()
	{
		float newFrontLine = dominance + momentum;
		bool inTower = false;

		foreach(var tower in towers) {
			if(tower.currentHP == 0) {
				continue;
			}

			// The tower at the front takes damage only if it is not already behind the current
			// dominance; towers already passed are skipped.
			if(tower.position < 0 && momentum < 0 && newFrontLine < tower.position) {
				if(Mathf.Approximately(dominance, tower.position) || tower.position < dominance) {
					float leftOverDamage = tower.position - newFrontLine;
					float trueDamage = tower.Damage(leftOverDamage);

					newFrontLine += trueDamage;

					// True while the front is stopped at a tower that is still standing; NextRound
					// then withholds the teams' dominance modifiers.
					inTower |= tower.currentHP != 0;

					if(tower.currentHP > 0 && !isBackgroundMatch && !fastForward) {
						playTournamentStingSound(isPositive: false, isShort: true, isLong: false);
					}
				}
			}

			if(tower.position > 0 && momentum > 0 && newFrontLine > tower.position) {
				if(Mathf.Approximately(dominance, tower.position) || tower.position > dominance) {
					float leftOverDamage = newFrontLine - tower.position;
					float trueDamage = tower.Damage(leftOverDamage);

					newFrontLine -= trueDamage;

					inTower |= tower.currentHP != 0;

					if(tower.currentHP > 0 && !isBackgroundMatch && !fastForward) {
						playTournamentStingSound(isPositive: true, isShort: true, isLong: false);
					}
				}
			}
		}

		dominance = newFrontLine;

		return inTower;
	}

	/// <summary>
	/// Relies on exact equality, which works because ClampDominanceBehindTowers and tower
	/// absorption set dominance to a tower's exact position. Returns the team that owns that tower.
	/// </summary>
	private MatchTeam teamInTowerZone {
		get  {
			foreach(var tower in towers) {
				if(tower.currentHP > 0 && tower.position == dominance) {
					return tower.position < 0 ? playerTeam : cpuTeam;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Champions due back are respawned before each phase's roll totals are recalculated.
	/// </summary>
	private void PrePhaseUpdate()
	{
		playerTeam.CheckForRespawningChampions();
		cpuTeam.CheckForRespawningChampions();

		if(!isBackgroundMatch) {
			NotificationServer.instance.postNotification(GameNotification.UpdateTeamStatsUINotification);
			NotificationServer.instance.postNotification(GameNotification.UpdateChampionTravelPositionsNotification);
			NotificationServer.instance.postNotification(GameNotification.UpdateTeamWorldUI);
		}
	}

	/// <summary>
	/// A standing tower blocks the front from passing it. Scanning from the base toward the centre
	/// leaves the front at the innermost standing tower: with all player towers up, -80 becomes
	/// -66.67 and then -33.33.
	/// </summary>
	private void ClampDominanceBehindTowers()
	{
		for(var i=0;i<3;++i) {
			if(towers[i].currentHP > 0 && dominance < towers[i].position) {
				dominance = towers[i].position;
			}
		}

		for(var i=3;i<6;++i) {
			if(towers[i].currentHP > 0 && dominance > towers[i].position) {
				dominance = towers[i].position;
			}
		}
	}

	/// <summary>
	/// One full round as a coroutine. Player matches wait for fractionalRound to reach each sixth
	/// of the round before the next step, while background matches run every step in a single call.
	/// The round ends by moving momentum and dominance, damaging towers and checking both bases.
	/// </summary>
	private IEnumerator NextRound()
	{
		var startingRound = roundNum; // This will be the last interval of x.0

		if(!isBackgroundMatch) {
			MDebug.LogRed("[TOURNAMENT MATCH] Next round");
		}

		phase = Phase.FirstAttack;
		inSetupPhase = true;
		PrePhaseUpdate();

		foreach(var champ in playerTeam.champions)
		{
			// Iterates over a copy so entries can be removed from the live list during the loop.
			var championAutoTargeting = champ.autoTargeting.ToList();
			foreach(var target in championAutoTargeting)
			{
				if(target.Value < roundNum)
				{
					champ.autoTargeting.Remove(target);
				}
			}
		}

		MatchTeam winningTeam = CalculateRollTotalsAndActiveChampions();

		if(endOnAllChampionsDead && winningTeam != null) {
			delayEndOfTournament(winningTeam == playerTeam);
			yield break;
		}

		// Ties go to the CPU, which then attacks first and also counts as team1 in the strategy
		// turn.
		var playerHasInitiative = playerTeam.rollTotals.attack > cpuTeam.rollTotals.attack;
		var team1 = playerHasInitiative ? playerTeam : cpuTeam;
		var team2 = playerHasInitiative ? cpuTeam : playerTeam;

		inSetupPhase = false;

		if(!isBackgroundMatch) {
			NotificationServer.instance.postNotification(GameNotification.UpdateTeamWorldUI);

			// Wait for phase time
			while(fractionalRound % 1 < (1.0f / 6.0f)) {
				yield return null;
			}

			// If time ran past into the next round while waiting, the clock is pulled back into
			// this round at 1.2 times the phase mark. For example with startingRound 1 and
			// fractionalRound 1.17, it becomes 0 + 0.2 = 0.2.
			if(roundNum > startingRound) {
				fractionalRound = startingRound - 1 + (1.0f / 6.0f) * 1.2f;
			}
		}

		// The first turn files the previous round's turn storage, so it is tagged roundNum-1.
		AttackDefenceTurn(team1, team2, (roundNum - 1));

		if(!isBackgroundMatch) {
			yield return null;

			NotificationServer.instance.postNotification(GameNotification.UpdateTeamWorldUI);

			// Wait for phase time
			while (fractionalRound % 1 < (2.0f / 6.0f)) {
				yield return null;
			}

			if (roundNum > startingRound) {
				fractionalRound = startingRound - 1 + (2.0f / 6.0f) * 1.2f;
			}
		}

		phase = Phase.CounterAttack;
		PrePhaseUpdate();

		if(!isBackgroundMatch) {
			yield return null;
		}

		winningTeam = CalculateRollTotalsAndActiveChampions();

		if(endOnAllChampionsDead && winningTeam != null) {
			delayEndOfTournament(winningTeam == playerTeam);
			yield break;
		}

		// Wait for phase time
		if(!isBackgroundMatch) {
			NotificationServer.instance.postNotification(GameNotification.UpdateTeamWorldUI);

			while(fractionalRound % 1 < (3.0f/6.0f)) {
				yield return null;
			}

			if(roundNum > startingRound) {
				fractionalRound = startingRound - 1 + (3.0f/6.0f)*1.2f;
			}
		}

		AttackDefenceTurn(team2, team1, roundNum);

		if(!isBackgroundMatch) {
			yield return null;

			NotificationServer.instance.postNotification(GameNotification.UpdateTeamWorldUI);

			while (fractionalRound % 1 < (4.0f / 6.0f)) {
				yield return null;
			}

			if (roundNum > startingRound) {
				fractionalRound = startingRound - 1 + (4.0f / 6.0f) * 1.2f;
			}
		}

		phase = Phase.Objectives;
		PrePhaseUpdate();

		if(!isBackgroundMatch) {
			yield return null;
		}

		winningTeam = CalculateRollTotalsAndActiveChampions();

		if(endOnAllChampionsDead && winningTeam != null) {
			delayEndOfTournament(winningTeam == playerTeam);
			yield break;
		}

		// Wait for phase time
		if(!isBackgroundMatch) {
			NotificationServer.instance.postNotification(GameNotification.UpdateTeamWorldUI);

			while(fractionalRound % 1 < (5.0f/6.0f)) {
				yield return null;
			}

			if(roundNum > startingRound) {
				// 0.9 stands in for the 1.2 multiple used at the earlier marks, which would reach
				// 1.0 at this mark.
				fractionalRound = startingRound - 1 + 0.9f;
			}
		}

		StrategyTurn(team1, team2, roundNum);

		if(!isBackgroundMatch) {
			yield return null;

			NotificationServer.instance.postNotification(GameNotification.UpdateTeamWorldUI);
		}

		// Combined attack plus defence difference sets the momentum step. For example a gap of 60
		// in the CPU's favour gives -30 before clamping, and a gap of 10 or less gives 0.
		float powerDifference = playerTeam.rollTotals.attack + playerTeam.rollTotals.defence - cpuTeam.rollTotals.attack - cpuTeam.rollTotals.defence;
		float absDiff = Mathf.Abs(powerDifference);
		float momentumChange = 0;

		if(absDiff > 150) {
			momentumChange = 50;
		}
		else if(absDiff > 100) {
			momentumChange = 40;
		}
		else if(absDiff > 50) {
			momentumChange = 30;
		}
		else if(absDiff > 25) {
			momentumChange = 20;
		}
		else if(absDiff > 10) {
			momentumChange = 10;
		}

		momentumChange *= Mathf.Sign(powerDifference);
		momentum = Mathf.Clamp(momentum + momentumChange, -30, 30);

		var inTower = ApplyTowerDamage();

		if(!inTower) {
			// Team modifiers move the front only when no tower is holding it.
			dominance += playerTeam.dominanceModifier;
			dominance -= cpuTeam.dominanceModifier;
		}

		ClampDominanceBehindTowers();

		// A grouping position is dropped once the front line passes it toward that team's side.
		if(playerTeam.groupingPosition != null && playerTeam.groupingPosition > dominance) {
			playerTeam.groupingPosition = null;
			playerTeam.groupingEndTime = null;
		}

		if(cpuTeam.groupingPosition != null && cpuTeam.groupingPosition < dominance) {
			cpuTeam.groupingPosition = null;
			cpuTeam.groupingEndTime = null;
		}

		if(!isBackgroundMatch) {
			NotificationServer.instance.postNotification(GameNotification.DominanceChange, new Dictionary<string, float> {
				{ "dominance", dominance },
				{ "momentum", momentum }
			});
		}

		foreach(var champion in playerTeam.champions) {
			// Travelling player champions rejoin once the front reaches or passes their position
			// toward the CPU side; CPU champions mirror this.
			if(champion.travelPosition != null && champion.travelPosition.Value >= dominance) {
				champion.RejoinBattle();
			}
		}

		foreach(var champion in cpuTeam.champions) {
			if(champion.travelPosition != null && champion.travelPosition.Value <= dominance) {
				champion.RejoinBattle();
			}
		}

		// Tower bonuses last one round; they are cleared here and given again only to the team
		// defending a tower at the front.
		playerTeam.towerAttackDamageBonus = playerTeam.towerDefenceToughnessBonus = 0;
		cpuTeam.towerAttackDamageBonus = cpuTeam.towerDefenceToughnessBonus = 0;

		// Rounds away from zero, so momentum 25 grants 3 and -25 grants -3. The CPU receives the
		// negated amount.
		var intMomentum = momentum < 0 ? Mathf.FloorToInt(momentum * 0.1f) : Mathf.CeilToInt(momentum * 0.1f);
		playerTeam.GrantGoldAndLevelUp(intMomentum);
		cpuTeam.GrantGoldAndLevelUp(-intMomentum);

		var towerBonusTeam = teamInTowerZone;

		if(towerBonusTeam != null) {
			// Bonus is (base + round × per-round) × the team's stat multiplier, so it grows the
			// longer the front stays at a tower.
			towerBonusTeam.towerAttackDamageBonus = (EnvironmentController.floatForKey("tower zone attack damage base bonus") +
													 roundNum * EnvironmentController.floatForKey("tower zone attack damage round bonus")) * towerBonusTeam.StatMultiplier(TeamStat.TowerAttack);
			towerBonusTeam.towerDefenceToughnessBonus = (EnvironmentController.floatForKey("tower zone defence toughness base bonus") +
														 roundNum * EnvironmentController.floatForKey("tower zone defence toughness round bonus")) * towerBonusTeam.StatMultiplier(TeamStat.TowerDefence);

			if(debug)
				MDebug.Log("Applying tower bonuses for team " + towerBonusTeam.teamName + ": " + towerBonusTeam.towerAttackDamageBonus + ", " + towerBonusTeam.towerDefenceToughnessBonus);
		}

		playerTeam.dominancePerRound.Add(dominance);
		playerTeam.goldPerRound.Add(playerTeam.champions.Sum(champion => champion.gold));
		playerTeam.xpPerRound.Add(playerTeam.champions.Sum(champion => (champion.level*10)-10+champion.gold));
		playerTeam.killsPerRound.Add(playerTeam.champions.Sum(champion => champion.kills - champion.deaths));

		// The player's base is checked first; delayEndOfTournament acts only on its first call.
		if(towers[0].currentHP <= 0) {
			MDebug.Log("tower zero is destroyed; player lost...");
			delayEndOfTournament(false);
		}
		else if(towers[5].currentHP <= 0) {
			MDebug.Log("tower five is destroyed; player won...");
			delayEndOfTournament(true);
		}

		if(!isBackgroundMatch) {
			NotificationServer.instance.postNotification(GameNotification.UpdateTeamStatsUINotification);
			NotificationServer.instance.postNotification(GameNotification.NewTournamentRound, roundNum);

			if(roundNum == 2) {
				showTuteTwo();
			}
			else if(roundNum >= 10 && Mathf.Abs(dominance) < 65) {
				showTuteFive();
			}
		}

	}

	/// <summary>
	/// Holds the match with narrativePause until the tutorial's completion callback clears it and
	/// stores the seen flag.
	/// </summary>
	void showTuteTwo()
	{
		bool seenTuteTwo = GameStateController.playerBoolForKey("hasShownTournTute_02");
		if(!seenTuteTwo) {
			narrativePause = true;
			TutorialNarrativeController.instance.kickOffNarrativeInTime(
				0,
				"tute_tournament_prep",
				"tute_tournament_prep2_tide",
				() => {
					narrativePause = false;
					GameStateController.setPlayerBoolForKey("hasShownTournTute_02", true);
				},
				showOverPanel: true);
		}
	}
	void showTuteFive()
	{
		// True once nextPlayerRoundIndex() is 1 or more.
		bool sixRoundsIn = TournamentController.instance.nextPlayerRoundIndex() + 1 >= 2;
		bool seenTuteFive = GameStateController.playerBoolForKey("hasShownTournTute_05");
		if(!seenTuteFive && sixRoundsIn) {
			narrativePause = true;
			TutorialNarrativeController.instance.kickOffNarrativeInTime(
				0,
				"tute_tournament_prep",
				"tute_tournament_prep5_skillshots",
				() => {
					narrativePause = false;
					GameStateController.setPlayerBoolForKey("hasShownTournTute_05", true);
				},
				showOverPanel: true);
		}
	}

	/// <summary>
	/// The isInProgress guard makes only the first call take effect. Background matches end at
	/// once; player matches post EndOfTournament and call EndTournament after a delay of 6.
	/// </summary>
	public void delayEndOfTournament(bool won)
	{
		if(isInProgress) {
			isInProgress = false;

			if(isBackgroundMatch) {
				EndTournament(won);
			}
			else {
				NotificationServer.instance.postNotification(GameNotification.EndOfTournament, won);
				AnimationHelper.playAfterDelay(AnimationHelper.instance, 6, () => {
					EndTournament(won);
					NotificationServer.instance.postNotification(GameNotification.EndOfTournamentAfterDelay);
				});
			}
		}
	}

	Action<bool> matchCompletionAction;

	/// <summary>
	/// Clearing the controller's match first makes `current` null, so `inProgress` becomes false
	/// before stats, callbacks and UI run. Each winning champion gets the team-win MVP points
	/// before permanent stats are updated.
	/// </summary>
	private void EndTournament(bool won)
	{
		TournamentController.instance.match = null;

		var winningTeam = won ? playerTeam : cpuTeam;

		foreach(var champion in winningTeam.champions) {
			champion.points += EnvironmentController.intForKey("mvp points for team win");
		}

		if(debug) {
			MDebug.Log("[TOURNAMENT] Updating athlete stats...");
		}

		foreach(var champion in playerTeam.champions) {
			champion.UpdatePermanentStats();
		}

		foreach (var champion in cpuTeam.champions) {
			champion.UpdatePermanentStats();
		}

		matchCompletionAction?.Invoke(won);

		if(!isBackgroundMatch) {
			MenuController.showUI(MenuIdentifier.tournamentPostGamePanel, new Dictionary<string, object> {
				{ "win", won.ToString() },
				{ "match", this }
			});
		}
		else {
			MDebug.Log($"[TOURNAMENT MATCH] Background match completed! did team A win? " + won);
		}
	}

	/// <summary>
	/// Replaces any remaining pause rather than adding to it.
	/// </summary>
	public void EffectPauseForSeconds(float seconds)
	{
		remainingEffectPauseTime = seconds;
	}

	/// <summary>
	/// Called each frame. With nextRound set, time jumps to the middle of the next round, for
	/// example 2.3 becomes 3.5, so the ceiling rises and a NextRound coroutine starts. Otherwise
	/// time advances by deltaTime/secondsPerRound.
	/// </summary>
	public void Update(bool nextRound = false)
	{
		if(playerTeam == null || cpuTeam == null) {
			return;
		}

		if(narrativePause || isPausedByPlayer || OptionsPanel.pauseForTournament) {
			return;
		}

		var deltaTime = Time.deltaTime;

		if(fastForward) {
			// Fast-forward scales every timer below, including skill timers and the effect pause.
			deltaTime *= TournamentController.instance.tournamentFastForwardSpeed;
		}

		// Skill timers keep running during an effect pause, because they are updated before the
		// pause is checked.
		foreach(var champion in playerTeam.champions) {
			champion.UpdateSkillTimer(deltaTime);
		}

		foreach(var champion in cpuTeam.champions) {
			champion.UpdateSkillTimer(deltaTime);
		}

		// The effect pause counts down in seconds, so match time stands still until it runs
		// out.
		if(remainingEffectPauseTime > 0) {
			remainingEffectPauseTime -= deltaTime;
		}
		else {
			var startingRound = Mathf.CeilToInt(fractionalRound);

			if(nextRound) {
				fractionalRound = startingRound + 0.5f;
			}
			else {
				fractionalRound += deltaTime / secondsPerRound;
			}

			// Hard cap: when round 100 is reached the match ends directly as a player win.
			if(startingRound == 100) {
				MDebug.Log("Hit 100 rounds; dominance: " + dominance);
				EndTournament(true);
				return;
			}

			if(!inProgress) {
				return;
			}

			// Starts a new round each time the ceiling rises. At match start, any time above 0
			// lifts the ceiling from 0 to 1, so round 1 begins on the first unpaused frame.
			if(Mathf.CeilToInt(fractionalRound) > startingRound) {
				TournamentController.instance.StartCoroutine(NextRound());
			}
		}
	}

	/// <summary>
	/// Finals take precedence. Otherwise the player's rank compared with the CPU's picks between
	/// the two other loops, with equal ranks taking the second.
	/// </summary>
	public void playTournamentMusicLoop()
	{
		if(TournamentController.instance.hasReachedFinals()) {
			NotificationServer.instance.postNotification(thirdPartySFX.PlaySoundKeyNotification, "MUSIC_tournament_03_loop");
		}
		else if(playerTeam.team.rank >= cpuTeam.team.rank) {
			NotificationServer.instance.postNotification(thirdPartySFX.PlaySoundKeyNotification, "MUSIC_tournament_02_loop");
		}
		else {
			NotificationServer.instance.postNotification(thirdPartySFX.PlaySoundKeyNotification, "MUSIC_tournament_01_loop");
		}
	}

	/// <summary>
	/// Builds a sound key from its parts; for example a positive short sting outside the finals
	/// with the player's rank at least the CPU's gives "FX_tournament_02_sting_positive_short". A
	/// long sting always uses the _01 set.
	/// </summary>
	public void playTournamentStingSound(bool isPositive, bool isShort, bool isLong)
	{
		var stringBuilder = new StringBuilder();

		stringBuilder.Append("FX_tournament");

		if(isLong) {
			stringBuilder.Append("_01");
		}
		else if(TournamentController.instance.hasReachedFinals()) {
			stringBuilder.Append("_03");
		}
		else if(playerTeam.team.rank >= cpuTeam.team.rank) {
			stringBuilder.Append("_02");
		}
		else {
			stringBuilder.Append("_01");
		}

		stringBuilder.Append("_sting");

		if(isPositive) {
			stringBuilder.Append("_positive");
		}
		else {
			stringBuilder.Append("_negative");
		}

		if(isShort) {
			stringBuilder.Append("_short");
		}
		if(isLong) {
			stringBuilder.Append("_long");
		}

		NotificationServer.instance.postNotification(thirdPartySFX.PlaySoundKeyNotification, stringBuilder.ToString());
		NotificationServer.instance.postNotification(GameNotification.TournamentSmallEvent);
	}
}
