/*
 * Trains each seated athlete on their single lowest stat across the "attitudes" and "traits"
 * groupings, one slot at a time. For the current athlete, each tick schedules delayed icons and
 * increments only for increases aimed at that worst stat, plus the meta's decreases. This repeats
 * until the stat reaches 100, no increase targets it, or the athlete is too tired. Only then does
 * the coroutine move to the next slot, so athletes are served in turn rather than together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CounsellingUpgradeSection : UpgradeSection
{
	public override IEnumerator updateStats()
	{
		for (int i = 0; i < athleteSlots.Count; i++)
		{
			Athlete athlete = athleteSlots[i].currentAthlete();

			if (athlete == null)
			{
				continue;
			}

			List<string> attitudes = StatManager.getStatIdsForGrouping("attitudes");
			List<string> traits = StatManager.getStatIdsForGrouping("traits");			

			string worstStat = string.Empty;
			// Starting at 100 means a stat becomes worst only when strictly below 100. Ties keep
			// the first one found, and attitudes are checked before traits. For example, attitudes
			// at 40 and 40 with a trait at 35 picks the trait.
			float worstStatValue = 100f;

			for(int j = 0; j < attitudes.Count; j++)
			{
				float value = athlete.valueForStat(attitudes[j]);
				if(value < worstStatValue)
				{
					worstStatValue = value;
					worstStat = attitudes[j];
				}
			}

			for(int j = 0; j < traits.Count; j++)
			{
				float value = athlete.valueForStat(traits[j]);
				if(value < worstStatValue)
				{
					worstStatValue = value;
					worstStat = traits[j];
				}
			}
						
			MDebug.LogCarnation("[Counselling Slot] our worst stat is " + worstStat + " with a value of " + worstStatValue);

			if (currentMeta == null)
			{
				MDebug.LogError("We have a null meta for the " + upgradeKey + " slot!");
			}

			List<UpgradeStatEffectMeta> statIncreases = currentMeta.statIncreases;
			List<UpgradeStatEffectMeta> statDecreases = currentMeta.statDecreases;

			// Each pass runs one training tick. An athlete too tired to train, or whose worstStat no
			// increase raises, is passed over so the later seated athletes are still reached.
			while (athlete.valueForStat(worstStat) < 100f && statIncreases.Exists(increase => increase.statAffected == worstStat) && !tooTiredToTrain(athlete))
			{
				// Each tick's visuals start at a random fraction of the tick length; with
				// randomShowGainValue 0.5 and a 2 s tick, the start falls between 0 and 1 s.
				float randomShowGainValue = EnvironmentController.floatForKey("randomShowGainValue");
                float startingTimeDelayPercentage = Random.Range(0, randomShowGainValue);
                float timeDelay = FacilityController.instance.secondsPerTrainingTick * startingTimeDelayPercentage;

				// Increment our stats one by one along with the visual cue, pausing here to do so
				for (int j = 0; j < statIncreases.Count; j++)
				{
					if (TimeController.instance.gamePaused == true)
					{
						continue;
					}

					if (athlete == null)
					{
						continue;
					}

					if(statIncreases[j].statAffected != worstStat)
					{
						continue;
					}

					if (tooTiredToTrain(athlete))
					{
						continue;
					}

					if(athleteSlots[i].athleteFigure == null)
					{
						continue;
					}

					// Each matching increase applies only with probability changeChance: a roll of
					// 0.7 against a chance of 0.6 skips it for this tick.
					float changeChance = FacilityController.instance.getStatChangeChance(statIncreases[j].statAffected, athlete);
					float randomChance = Random.Range(0f, 1f);

					if(randomChance > changeChance)
					{
						continue;
					}

					Transform statParent = athleteSlots[i].athleteFigure.statDisplayParent;
				
					// When dealing with non-money stats
					string stat = statIncreases[j].statAffected;
					bool maxed = false;
					// Copied into locals so the delayed lambda captures this iteration's values
					// instead of the shared loop variable j.
					int statIndex = j;

					AnimationHelper.playAfterDelay(this, timeDelay, () =>
					{
						FeedbackManager.instance.showStatIcon(statParent, stat, maxed);
						athlete.incrementStat(statIncreases[statIndex].statAffected, statIncreases[statIndex].rateAffected);
					});

					// Each scheduled visual pushes the next one later by
					// timeDelayBetweenStatVisuals, so the icons appear staggered.
					timeDelay += timeDelayBetweenStatVisuals;
					// The headspace check runs now, at scheduling time, not when the delayed
					// increment actually lands.
					checkForHeadspaceEvents(stat, false, athlete);
				}

				// Decrement our stats one by one along with the visual cue, pausing here to do so
				for (int j = 0; j < statDecreases.Count; j++)
				{
					if (TimeController.instance.gamePaused == true)
					{
						continue;
					}

					if (athlete == null)
					{
						continue;
					}

					if (tooTiredToTrain(athlete))
					{
						continue;
					}

					if (athleteSlots[i].athleteFigure == null)
					{
						continue;
					}

					string stat = statDecreases[j].statAffected;
					int statIndex = j;
					AnimationHelper.playAfterDelay(this, timeDelay, () =>
                    {
						athlete.incrementStat(statDecreases[statIndex].statAffected, -statDecreases[statIndex].rateAffected);
					});

					timeDelay += timeDelayBetweenStatVisuals;
					checkForHeadspaceEvents(stat, false, athlete);
				}

				// One wait per tick for this athlete; the next slot is only reached once this
				// while loop exits.
				yield return new WaitForSeconds(FacilityController.instance.secondsPerTrainingTick);
			}
		}
	}
}
