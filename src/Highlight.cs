/*
 * Parses highlight definitions into typed commands and requirement fields. The Highlight
 * constructor reads the id, weight and commentary from a dispatched Command, then splits the
 * attribute argument on ';'. Each entry has its brackets and spaces removed and is matched by
 * prefix. A match either sets a flag or requirement field, or builds a RollMod, RollCommand,
 * AutoTarget or TeamStatMod; anything unmatched becomes a TargetCommand, which splits its effect
 * list into TargetEffect objects. Each command parser catches and logs its own exceptions, so a
 * malformed entry keeps the fields set before the failure and leaves the rest at their defaults
 * instead of aborting.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using HighlightUtils;
using System.Globalization;

/// <summary>
/// Base type with no members, so Highlight.commands can hold every command kind in one list.
/// </summary>
public abstract class HighlightCommand {
	protected HighlightCommand () {
	}
}

public class TargetCommand : HighlightCommand {
	public readonly TargetSelectMode	selectMode;
	public readonly TargetGroup			target;
	public readonly int					numTargets;
	public readonly List<TargetEffect>	effects			= new List<TargetEffect>();
	public readonly string				rawCommand;

	/// <summary>
	/// Text before the first ':' gives the target group and, unless the group is Highlight, a
	/// select mode and a target count. Text after it is split on ',' and each piece becomes a
	/// TargetEffect. Anything after a second ':' is ignored.
	/// </summary>
	public TargetCommand (string commandText) {
		rawCommand = commandText;
		try {
			string	[]	targetAndEffects	= commandText.Split(':');
			string	[]	targetingInfo		= targetAndEffects[0].Split(',');

			target = targetingInfo[0].Trim().EnumParse<TargetGroup>();
			// For the Highlight group, selectMode and numTargets keep their default values.
			if (target != TargetGroup.Highlight) {
				selectMode = targetingInfo[1].Trim().EnumParse<TargetSelectMode>();
				numTargets = int.Parse(targetingInfo[2].Trim());
			}
			string	[]	tokens	= targetAndEffects[1].Split(new[] { ',' } );
			foreach (string effectText in tokens) {
				effects.Add(new TargetEffect(effectText));
			}
		} catch (System.Exception ex) {
			// A failure partway through keeps whatever target fields and effects were already set.
			// The command still exists and is still logged as parsed when parseDebug is on.
			MDebug.LogError("Could not parse target command: " + commandText + "; " + ex.Message);
		}
		if (Highlight.parseDebug) MDebug.Log("Parsed target command: " + commandText);
	}

	public override string ToString () {
		return string.Format("TargetCommand( \"{0}\" )", rawCommand);
	}
}

public class RollCommand : HighlightCommand {
	public readonly HighlightTable		table;
	public readonly int					rollBase;
	public readonly int					rollD6s;
	public readonly string				rawCommand;
	public			List<ChampionClass>	highlightChampionClass;

	/// <summary>
	/// The first comma field (the "roll" keyword) is not read. tokens[1] names the table, an
	/// optional tokens[2] gives the roll, and an optional tokens[3] gives '/'-separated class
	/// names.
	/// </summary>
	public RollCommand (string commandText) {
		rawCommand = commandText;
		try {
			string [] tokens = commandText.Split(new[] { ',' });
			table = tokens[1].EnumParse<HighlightTable>();

			// With no roll spec, the roll defaults to base 0 plus three dice.
			if (tokens.Length == 2) {
				rollBase = 0;
				rollD6s = 3;
			} else {
				// Splitting on both '+' and 'd' means "4+2d6" gives ["4","2","6"]: rollBase 4,
				// rollD6s 2, and the last piece unused.
				string [] rollComponents = tokens[2].Split(new[] { '+', 'd' } );
				rollBase = int.Parse(rollComponents[0]);
				rollD6s = int.Parse(rollComponents[1]);

				// The class filter is only read when a roll spec comes before it; otherwise
				// highlightChampionClass stays null.
				if (tokens.Length > 3) {
					highlightChampionClass = new List<ChampionClass>();
					string [] classRequirements = tokens[3].Split(new[] { '/' } );
					for (int i = 0; i < classRequirements.Length; i++) {
						highlightChampionClass.Add(classRequirements[i].EnumParse<ChampionClass>());
					}
				}
			}
		} catch (System.Exception ex) {
			MDebug.LogError("Could not parse roll command: " + commandText + "; " + ex.Message);
		}
		if (Highlight.parseDebug) MDebug.Log("Parsed roll command: " + commandText);
	}

	public override string ToString () {
		return string.Format("RollCommand( \"{0}\" )", rawCommand);
	}
}

public class AutoTarget : HighlightCommand {
	public readonly RelativeEndTime	endTime;
	public readonly string			rawCommand;

	public AutoTarget (string commandText) {
		rawCommand = commandText;
		try {
			string [] tokens = commandText.Split(new[] { ',' } );
			// Only the second comma field is read, as the relative end time; later fields are
			// ignored.
			endTime = tokens[1].EnumParse<RelativeEndTime>();
		} catch (System.Exception ex) {
			MDebug.LogError("Could not parse auto target command: " + commandText + "; " + ex.Message);
		}
		if (Highlight.parseDebug) MDebug.Log("Parsed auto target command: " + commandText);
	}

	public override string ToString () {
		return string.Format("AutoTarget( \"{0}\" )", rawCommand);
	}
}

public class RollMod : HighlightCommand {
	public readonly HighlightTable	table;
	public readonly int				rollAddition;
	public readonly float			rollMultiplication = 1f;
	public readonly string			rawCommand;

	/// <summary>
	/// Takes "+n", "-n" or "*f". Only the field named by the sign is set, so an additive mod leaves
	/// the multiplier at 1 and a multiplicative one leaves the addition at 0.
	/// </summary>
	public RollMod (string commandText) {
		rawCommand = commandText;
		try {
			string [] tokens = commandText.Split(new[] { ',' } );
			table = tokens[1].EnumParse<HighlightTable>();

			if (tokens[2][0] == '+') {
				rollAddition = int.Parse(tokens[2].Substring(1));
			} else if (tokens[2][0] == '-'){
				rollAddition = -int.Parse(tokens[2].Substring(1));
			} else if (tokens[2][0] == '*') {
				rollMultiplication = float.Parse(tokens[2].Substring(1), CultureInfo.InvariantCulture);
			} else {
				// An unknown sign throws here and is logged, leaving the mod neutral: add 0,
				// multiply 1. An empty tokens[2] fails on the index and has the same result.
				throw new System.Exception();
			}
		} catch (System.Exception ex) {
			MDebug.LogError("Could not parse roll mod command: " + commandText + "; " + ex.Message);
		}
		if (Highlight.parseDebug) MDebug.Log("Parsed roll mod command: " + commandText);
	}

	public override string ToString () {
		return string.Format("RollMod( \"{0}\" )", rawCommand);
	}
}

public class TeamStatMod : HighlightCommand {
	public readonly bool			friendlyTeam;
	public readonly TeamStat		stat;
	public readonly int				statAddition;
	public readonly float			statMultiplication	= 1f;
	public readonly RelativeEndTime	endTime;
	public readonly string			rawCommand;

	/// <summary>
	/// Fields are side, stat, change and an optional end time. The side counts as friendly only
	/// when it is exactly "friendly"; any other text gives false.
	/// </summary>
	public TeamStatMod (string commandText) {
		rawCommand = commandText;
		try {
			string [] tokens = commandText.Split(new[] { ',' } );

			friendlyTeam = tokens[1] == "friendly";
			stat = tokens[2].EnumParse<TeamStat>();

			// Unlike RollMod, an unrecognised sign here is ignored without logging, leaving
			// addition 0 and multiplier 1.
			if (tokens[3][0] == '+') {
				statAddition = int.Parse(tokens[3].Substring(1));
			} else if (tokens[3][0] == '-'){
				statAddition = -int.Parse(tokens[3].Substring(1));
			} else if (tokens[3][0] == '*') {
				statMultiplication = float.Parse(tokens[3].Substring(1), CultureInfo.InvariantCulture);
			}
			// Without a fifth field, endTime keeps its default value.
			if (tokens.Length > 4) {
				endTime = tokens[4].EnumParse<RelativeEndTime>();
			}
		} catch (System.Exception ex) {
			MDebug.LogError("Could not parse team stat mod: " + commandText + "; " + ex.Message);
		}
		if (Highlight.parseDebug) MDebug.Log("Parsed team stat mod: " + commandText);
	}
}

public class TargetEffect {
	public readonly TargetEffectType	type;
	public readonly ChampionStat		stat;
	public readonly float				statMultiplication	= 1f;
	public readonly int					statAddition;	// also damage; also duration
	public readonly RelativeEndTime		endTime;
	public readonly string				rawCommand;

	/// <summary>
	/// Builds an effect directly, without parsing; name is stored as rawCommand, so ToString shows
	/// it.
	/// </summary>
	public TargetEffect (TargetEffectType type, ChampionStat stat, float multiplication, int addition, RelativeEndTime endTime, string name) {
		this.type = type;
		this.stat = stat;
		this.statMultiplication = multiplication;
		this.statAddition = addition;
		this.endTime = endTime;
		this.rawCommand = name;
	}

	/// <summary>
	/// Fields are separated by '='; the first names the effect type and the rest depend on it. For
	/// example, "statmod=damage=*1.5" gives type StatMod, stat Damage, statMultiplication 1.5 and
	/// the default endTime.
	/// </summary>
	public TargetEffect (string commandText) {
		rawCommand = commandText;
		try {
			string [] tokens = commandText.Split(new[] { '=' } );
			type = tokens[0].Trim().EnumParse<TargetEffectType>();
			
			// Types without a case here, such as the dispels, Respawn and SetFocusTarget, read
			// nothing beyond the type.
			switch (type) {
				case TargetEffectType.StatMod:
				case TargetEffectType.StatChange:
					stat = tokens[1].EnumParse<ChampionStat>();

					if (tokens[2][0] == '+') {
						statAddition = int.Parse(tokens[2].Substring(1));
					} else if (tokens[2][0] == '-'){
						statAddition = -int.Parse(tokens[2].Substring(1));
					} else if (tokens[2][0] == '*') {
						statMultiplication = float.Parse(tokens[2].Substring(1), CultureInfo.InvariantCulture);
					}
					if (tokens.Length > 3) {
						endTime = tokens[3].EnumParse<RelativeEndTime>();
					}
					break;
				case TargetEffectType.ApplyDamage:
					statAddition = int.Parse(tokens[1]);
					break;
				case TargetEffectType.Inactive:
					endTime = tokens[1].EnumParse<RelativeEndTime>();
					break;
				case TargetEffectType.MultiplyNextDamage:
					// Any '*' is stripped, so "2" and "*2" both give a multiplier of 2.
					statMultiplication = float.Parse(tokens[1].Replace("*", string.Empty), CultureInfo.InvariantCulture);
					if (tokens.Length > 2) {
						endTime = tokens[2].EnumParse<RelativeEndTime>();
					}
					break;
				case TargetEffectType.Stun:
				case TargetEffectType.Slow:
				case TargetEffectType.Sleep:
					// The amount goes in statAddition; Commentary reports it for Slow and ignores
					// it for Stun and Sleep.
					statAddition = int.Parse(tokens[1]);
					if (tokens.Length > 2) {
						endTime = tokens[2].EnumParse<RelativeEndTime>();
					}
					break;
			}
		} catch (System.Exception ex) {
			MDebug.LogError("Could not parse target effect: " + commandText + "; " + ex.Message);
		}
		if (Highlight.parseDebug) MDebug.Log("Parsed highlight effect: " + commandText);
	}

	/// <summary>
	/// Returns one line naming the champion and the targets. It returns null when targets is blank
	/// or the effect is MultiplyNextDamage. For types with no case, for a StatChange on any stat
	/// besides CurrToughness, Tilt or Choke, and for a toughness change of zero or less, the result
	/// is just the champion name and a trailing space.
	/// </summary>
	public string Commentary (string highlightChampion, string targets) {
		if (string.IsNullOrWhiteSpace(targets)) return null;
		
		StringBuilder commentary = new StringBuilder();
		commentary.Append(highlightChampion + " ");
		switch (type) {
			case TargetEffectType.ApplyDamage: {
				commentary.Append("deals " + statAddition + " damage to " + targets);
				break;
			}
			case TargetEffectType.DispelSleep: {
				commentary.Append("dispels sleep on " + targets);
				break;
			}
			case TargetEffectType.DispelSlow: {
				commentary.Append("dispels slow on " + targets);
				break;
			}
			case TargetEffectType.DispelStun: {
				commentary.Append("dispels stun on " + targets);
				break;
			}
			case TargetEffectType.Inactive: {
				commentary.Append("forces " + targets + " out of lane");
				break;
			}
			case TargetEffectType.MultiplyNextDamage: {
				return null;
			}
			case TargetEffectType.Respawn: {
				commentary.Append("resurrects " + targets);
				break;
			}
			case TargetEffectType.SetFocusTarget: {
				commentary.Append("focuses fire on " + targets);
				break;
			}
			case TargetEffectType.Sleep: {
				commentary.Append("puts " + targets + " to sleep");
				break;
			}
			case TargetEffectType.Slow: {
				commentary.Append("slows or immobilises " + targets + " by " + statAddition);
				break;
			}
			case TargetEffectType.Stun: {
				commentary.Append("stuns " + targets);
				break;
			}
			case TargetEffectType.StatChange: {
				switch (stat) {
					case ChampionStat.CurrToughness: {
						if (statAddition > 0) {
							commentary.Append("heals " + statAddition + " on " + targets);
						}
						break;
					}
					case ChampionStat.Tilt: {
						commentary.Append("increases tilt for " + targets);
						break;
					}
					case ChampionStat.Choke: {
						commentary.Append("increases choke for " + targets);
						break;
					}
				}
				break;
			}
			case TargetEffectType.StatMod: {
				// Only the multiplier is printed, so an additive StatMod prints "*1".
				commentary.Append("modifies stat " + stat + " on " + targets + " by *" + statMultiplication);
				break;
			}
			default: {
				break;
			}
		}
		return commentary.ToString();
	}

	public override string ToString () {
		return string.Format("TargetEffect( \"{0}\" )", rawCommand);
	}
}

public class Highlight
{
	public readonly	int							weight;
	public readonly string						id;
	public readonly string						commentary;
	/// <summary>
	/// Defaults to 1 when no activechampionsrequirement entry is given; the other counts default to
	/// 0.
	/// </summary>
	public readonly int							activeChampionsRequirement		= 1;
	public readonly int							inactiveChampionsRequirement;
	public readonly int							injuredFriendlyChampionsRequirement;
	public readonly int							slowedFriendlyChampionsRequirement;
	public readonly int							controlEffectedFriendlyChampionsRequirement;
	public readonly bool						focusFire;
	public readonly bool						friendlyTowerActiveRequired;
	public readonly HighlightTable?				skipTable;
	public readonly List<ChampionClass>			highlightChampClassRequirement;
	public readonly List<ChampionClass>			nonHighlightChampClassRequirement;
	public readonly List<ChampionClass>			activeChampClassRequirement;
	public readonly ChampionStat?				highlightChampionStatRequirementType;
	public readonly int							highlightChampionStatRequirementValue;
	public readonly List<HighlightCommand>		commands						= new List<HighlightCommand>();
	public readonly string						rawCommand;

	/// <summary>
	/// Arguments are read by index: [1] the table (read by HighlightRolls.DefineHighlight), [2] the
	/// id, [3] the weight, [4] the attribute list and [5] the commentary. An id of "none" stops
	/// parsing at once, leaving weight 0, no commentary and no commands; HighlightForValue returns
	/// null when it lands on such an entry.
	/// </summary>
	public Highlight (Command command) {
		rawCommand = command.joinedArgs(1);
		id = command[2];
		if (id == "none") {
			return;
		}
		weight = int.Parse(command[3]);
		commentary = command[5];

		var attributes = command[4].Split(new[] { ';' } );

		foreach (var att in attributes) {
			// Removing brackets and spaces makes "[roll, x]" and "roll,x" parse the same. Case is
			// left as it is, so entries must be lowercase for both the prefix tests and EnumParse
			// to match.
			string actualAttribute = att.Replace("[", string.Empty).Replace("]", string.Empty).Replace(" ", string.Empty);
			if (actualAttribute.Length == 0) continue;

			var attBits = actualAttribute.Split(new [] { ',' } );

			// Order matters: "rollmod" is tested before "roll" because "roll" is a prefix of it.
			// Each command receives the whole entry, keyword included, while the requirement
			// branches read the comma fields in attBits.
			if (actualAttribute.StartsWith("focusfire")) focusFire = true;
			else if (actualAttribute.StartsWith("friendlytoweractiverequirement")) friendlyTowerActiveRequired = true;
			else if (actualAttribute.StartsWith("rollmod")) commands.Add(new RollMod(actualAttribute));
			else if (actualAttribute.StartsWith("roll")) commands.Add(new RollCommand(actualAttribute));
			else if (actualAttribute.StartsWith("autotarget")) commands.Add(new AutoTarget(actualAttribute));
			else if (actualAttribute.StartsWith("teamstatmod")) commands.Add(new TeamStatMod(actualAttribute));
			else if (actualAttribute.StartsWith("highlightchamprequirement")) highlightChampClassRequirement = ClassList(attBits);
			else if (actualAttribute.StartsWith("nonhighlightchamprequirement")) nonHighlightChampClassRequirement = ClassList(attBits);
			else if (actualAttribute.StartsWith("activechampclassrequirement")) activeChampClassRequirement = ClassList(attBits);
			else if (actualAttribute.StartsWith("highlightchampionstatrequirement")) {
				// The entry takes the form "highlightchampionstatrequirement,stat,value".
				highlightChampionStatRequirementType = attBits[1].EnumParse<ChampionStat>();
				highlightChampionStatRequirementValue = int.Parse(attBits[2]);
			}
			else if (actualAttribute.StartsWith("activechampionsrequirement")) activeChampionsRequirement = int.Parse(attBits[1]);
			else if (actualAttribute.StartsWith("inactivechampionsrequirement")) inactiveChampionsRequirement = int.Parse(attBits[1]);
			else if (actualAttribute.StartsWith("friendlydamagedtargetrequirement")) injuredFriendlyChampionsRequirement = int.Parse(attBits[1]);
			else if (actualAttribute.StartsWith("friendlyslowedtargetrequirement")) slowedFriendlyChampionsRequirement = int.Parse(attBits[1]);
			else if (actualAttribute.StartsWith("friendlycontroleffectrequirement")) controlEffectedFriendlyChampionsRequirement = int.Parse(attBits[1]);
			else if (actualAttribute.StartsWith("skiptable")) skipTable = attBits[1].EnumParse<HighlightTable>();
			else commands.Add(new TargetCommand(actualAttribute));
		}
		if (parseDebug) MDebug.Log("Parsed highlight: " + command.joinedArgs(0));
	}

	/// <summary>
	/// Skips tokens[0], the attribute keyword, and parses each remaining field as a class. An
	/// unknown name adds the default ChampionClass, because EnumParse logs instead of throwing.
	/// </summary>
	private List<ChampionClass> ClassList (string[] tokens) {
		List<ChampionClass> ret = new List<ChampionClass>();
		for (int i = 1; i < tokens.Length; i++) {
			ret.Add(tokens[i].EnumParse<ChampionClass>());
		}
		return ret;
	}

	public override string ToString () {
		return string.Format("Highlight( \"{0}\" )", rawCommand);
	}

	/// <summary>
	/// One shared switch read by every parser in this file; when on, each item is logged as parsed
	/// even if its parse failed.
	/// </summary>
	public static bool parseDebug = false;
}
