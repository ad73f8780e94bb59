using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The part of the match that carries out a highlight's target commands: who is picked and what
/// each effect does to them.
/// </summary>
public partial class TournamentMatch
{
	/// <summary>
	/// Picks the command's targets (the highlight champion itself, or champions of the rolling team
	/// or of its opponent) and applies each effect to every target, with its commentary in a
	/// watched match. The highlight champion's lane skill biases the pick, as a skill shot's does.
	/// In a focus-fire highlight the first enemies picked give the focus target for the rest of the
	/// round.
	/// </summary>
	private void ApplyTargetCommand(TargetCommand command, ChampionInstance highlightChampion, MatchTeam team, ref bool assist, List<ChampionClass> nonHighlightClassRequirement)
	{
		List<ChampionInstance> targets;

		if(command.target == TargetGroup.Highlight) {
			targets = new List<ChampionInstance> { highlightChampion };
		}
		else {
			MatchTeam targetTeam = command.target == TargetGroup.Friendly ? team : (team == playerTeam ? cpuTeam : playerTeam);
			var classRequirement = command.selectMode == TargetSelectMode.MatchNonHighlightRequirement ? nonHighlightClassRequirement : null;
			targets = targetTeam.SelectTargets(command.numTargets, Mathf.RoundToInt(highlightChampion.laneSkill / 3f), command.selectMode, highlightChampion, classRequirement);
			targets.RemoveAll(target => target == null);

			if(focusFire && focusTarget == null && command.target == TargetGroup.Enemy && targets.Count > 0) {
				focusTarget = PickRandomFromCollection(targets, 1)[0];
			}
		}

		if(debug)
			MDebug.LogChatreuse($"[TOURNAMENT MATCH] {command} on {string.Join(", ", targets.Select(target => target.name).ToArray())}");

		foreach(var effect in command.effects) {
			foreach(var target in targets) {
				ApplyTargetEffect(effect, highlightChampion, target, ref assist);
			}

			// A damage multiplier is spent by the damage that follows it.
			if(effect.type == TargetEffectType.ApplyDamage) {
				highlightChampion.multiplyNextDamage = 1f;
			}

			if(!isBackgroundMatch) {
				var commentary = effect.Commentary(colorNameOf(highlightChampion), string.Join(", ", targets.Select(colorNameOf).ToArray()));
				if(commentary != null) {
					NotificationServer.instance.postNotification(GameNotification.ShoutcastMessage, commentary);
				}
			}
		}
	}

	/// <summary>
	/// Stun and sleep last the effect's number of rounds; a slow takes that much mobility. Damage
	/// only lands on a champion still standing, scaled by the highlight champion's next-damage
	/// multiplier.
	/// </summary>
	private void ApplyTargetEffect(TargetEffect effect, ChampionInstance highlightChampion, ChampionInstance target, ref bool assist)
	{
		switch(effect.type) {
			case TargetEffectType.ApplyDamage:
				if(target.currToughness > 0) {
					ApplyDamageToTarget(highlightChampion, target, Mathf.RoundToInt(effect.statAddition * highlightChampion.multiplyNextDamage), ref assist);
				}
				break;
			case TargetEffectType.Inactive:
				target.StartTravelling();
				break;
			case TargetEffectType.StatMod:
				target.modifiers[effect.stat].Add(new AppliedEffect(effect));
				break;
			case TargetEffectType.StatChange:
				target[effect.stat] = Mathf.RoundToInt((target[effect.stat] + effect.statAddition) * effect.statMultiplication);
				if(effect.stat == ChampionStat.CurrToughness && effect.statAddition > 0) {
					highlightChampion.heals++;
				}
				break;
			case TargetEffectType.MultiplyNextDamage:
				target.multiplyNextDamage = effect.statMultiplication;
				break;
			case TargetEffectType.Stun:
				target.stun = new ActualEndTime(roundNum + effect.statAddition, phase);
				break;
			case TargetEffectType.Sleep:
				target.sleep = new ActualEndTime(roundNum + effect.statAddition, phase);
				break;
			case TargetEffectType.Slow:
				target.ApplySlow(effect.statAddition);
				break;
			case TargetEffectType.DispelStun:
				target.stun = null;
				break;
			case TargetEffectType.DispelSlow:
				target.slow = target.immobilise = null;
				break;
			case TargetEffectType.DispelSleep:
				target.sleep = null;
				break;
			case TargetEffectType.Respawn:
				if(target.currToughness == 0) {
					target.ForceRejoin();
				}
				break;
			case TargetEffectType.SetFocusTarget:
				focusTarget = target;
				break;
		}
	}
}
