/*
 * Stores highlight definitions per table and picks one by a weighted roll. At boot, HighlightRolls
 * registers a defineHighlight handler with the command dispatcher. Each dispatched definition is
 * parsed into a Highlight and appended to its table's list in arrival order, and that order is the
 * order HighlightForValue walks. Extensions supplies the lowercase enum parser used by all the
 * parsers, and maps each table to its champion stat and to its attack, defence or strategy group.
 */
using System.Collections.Generic;
using System;
using HighlightUtils;

namespace HighlightUtils {
	public static class Extensions {
		/// <summary>
		/// Compares text to each enum name lowercased, so text must already be lowercase and match
		/// exactly. With no match it logs an error and returns default(T) instead of throwing.
		/// </summary>
		public static T EnumParse<T> (this string text) {
			Array values = Enum.GetValues(typeof( T ));

			foreach (var check in values) {
				if (check.ToString().ToLower() == text) {
					return (T) check;
				}
			}
			MDebug.LogError(string.Format("Could not parse {0} enum value '{1}'", typeof( T ).Name, text));
			return default( T );
		}

		/// <summary>
		/// Tables not listed, such as the teamplay and highlight tables, fall back to Damage.
		/// </summary>
		public static ChampionStat Stat (this HighlightTable table) {
			switch (table) {
				case HighlightTable.AttackDamage:
					return ChampionStat.Damage;
				case HighlightTable.AttackMobility:
					return ChampionStat.Mobility;
				case HighlightTable.DefenceMobility:
					return ChampionStat.Mobility;
				case HighlightTable.StrategyMobility:
					return ChampionStat.Mobility;
				case HighlightTable.AttackControl:
					return ChampionStat.Control;
				case HighlightTable.DefenceControl:
					return ChampionStat.Control;
				case HighlightTable.DefenceToughness:
					return ChampionStat.CurrToughness;
				case HighlightTable.DefenceSupport:
					return ChampionStat.Support;
				case HighlightTable.StrategyObjectives:
					return ChampionStat.Objectives;
			}
			return ChampionStat.Damage;
		}

		public static bool IsTeamplay (this HighlightTable table) {
			return table == HighlightTable.AttackTeamplay || table == HighlightTable.DefenceTeamplay || table == HighlightTable.StrategyTeamplay;
		}

		public static bool IsAttack (this HighlightTable table) {
			return (table == HighlightTable.AttackTeamplay || table == HighlightTable.AttackDamage || table == HighlightTable.AttackControl || table == HighlightTable.AttackMobility || table == HighlightTable.AttackHighlight);
		}

		public static bool IsDefence (this HighlightTable table) {
			return (table == HighlightTable.DefenceControl || table == HighlightTable.DefenceHighlight || table == HighlightTable.DefenceMobility || table == HighlightTable.DefenceSupport || table == HighlightTable.DefenceTeamplay || table == HighlightTable.DefenceToughness);
		}

		public static bool IsStrategy (this HighlightTable table) {
			return (table == HighlightTable.StrategyHighlight || table == HighlightTable.StrategyMobility || table == HighlightTable.StrategyObjectives || table == HighlightTable.StrategyTeamplay);
		}
	}
}
public class HighlightRolls : SingletonMono<HighlightRolls>, IBootable
{	
	// parsed data
	private Dictionary<HighlightTable, List<Highlight>> tables = new Dictionary<HighlightTable, List<Highlight>>();

	/// <summary>
	/// Only registers the handler and completes at once; the tables fill as defineHighlight
	/// commands are dispatched.
	/// </summary>
	public void bootstrap (Action completion) {
		CommandDispatch.dispatcher.registerFunction("defineHighlight", DefineHighlight);
		completion();
	}

	public bool shouldCallBootstrapDidComplete () {
		return false;
	}

	public void bootstrapDidComplete (Action completion) {
	}

	#region Dispatcher Functions
	private void DefineHighlight (Command command) {
		Highlight highlight = new Highlight(command);
		HighlightTable table = command[1].EnumParse<HighlightTable>();
		if (!tables.ContainsKey(table)) tables[table] = new List<Highlight>();
		tables[table].Add(highlight);
	}
	#endregion
	
	/// <summary>
	/// Subtracts weights in list order until the remaining value fits within an entry's weight. For
	/// weights 3, 5, 2 and value 6: 6 is over 3, leaving 3 at index 1; 3 is within 5, so index 1 is
	/// picked and the position is 1/2 = 0.5. Returns null for an unknown table or a "none" entry.
	/// </summary>
	public Highlight HighlightForValue (HighlightTable tableID, int value, out float highlightPosition) {
		highlightPosition = 0f;
		if (!tables.ContainsKey(tableID)) return null;

		int index = 0;
		List<Highlight> table = tables[tableID];
		// The index bound keeps the walk in range, so a value above the total weight lands on the
		// last entry.
		while (value > table[index].weight && index < table.Count - 1) {
			value -= table[index++].weight;
		}
		if (table[index].id == "none") return null;

		// The first entry maps to 0 and the last to 1.
		highlightPosition = (float) index / (table.Count - 1);	// normalized position of this highlight
		return table[index];
	}
}
