/*
 * Runs the streaming facility's loop. Every tick it visits each seated athlete who is not too
 * tired and rolls each stat increase against a chance reduced by negative rest. It schedules every
 * decrease, then makes one more roll for a money payout. calculateMoney grows with fame raised to
 * a clout-based exponent and with the size of the average attitude, and the payout is paid and
 * recorded as streaming income after a delay. Unlike counselling, all athletes are served within
 * the same tick, and the loop continues while the meta lists any increase or decrease.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StreamingUpgradeSection : UpgradeSection
{
	/// <summary>
	/// Counts payouts over the coroutine's life; only every third payout, starting with the first,
	/// plays the pay effect.
	/// </summary>
	private int payDropsCount;

	public override IEnumerator updateStats()
	{
		// Both lists are read once; the while condition tests these same lists on every tick.
		List<UpgradeStatEffectMeta> statIncreases = currentMeta.statIncreases;
		List<UpgradeStatEffectMeta> statDecreases = currentMeta.statDecreases;

		while (statIncreases.Count > 0 || statDecreases.Count > 0)
		{
			for (int i = 0; i < athleteSlots.Count; i++)
			{
				if (TimeController.instance.gamePaused == true)
				{
					continue;
				}

				Athlete athlete = athleteSlots[i].currentAthlete();

				if (currentMeta == null || athlete == null)
				{
					continue;
				}

				if (tooTiredToTrain(athlete))
				{
					continue;
				}

				float randomShowGainValue = EnvironmentController.floatForKey("randomShowGainValue");
				float startingTimeDelayPercentage = Random.Range(0, randomShowGainValue);
				float timeDelay = FacilityController.instance.secondsPerTrainingTick * startingTimeDelayPercentage;

				if (TimeController.instance.gamePaused == false)
				{
					for (int j = 0; j < statIncreases.Count; j++)
					{
						float changeChance = FacilityController.instance.getStatChangeChance(statIncreases[j].statAffected, athlete);
						float rest = athlete.valueForStat("rest");

						if (rest < 0)
						{
							// Negative rest scales the chance down linearly. Rest -50 gives 1 +
							// (-50/200) = 0.75, so a 0.8 chance becomes 0.6, and rest -200 brings
							// it to zero. Rest of zero or more leaves the chance unchanged.
							changeChance *= 1 + (rest / 200f);
						}

						float randomChance = Random.Range(0f, 1f);

						if (randomChance > changeChance)
						{
							continue;
						}

						Transform statParent = athleteSlots[i].athleteFigure.statDisplayParent;
						string stat = statIncreases[j].statAffected;
						int statIndex = j;
						// Decided when the delayed callback runs, so a stat that maxes out in the
						// meantime shows the maxed icon and is not incremented.
						bool maxed;

						AnimationHelper.playAfterDelay(this, timeDelay, () =>
                        {
                            if (athlete.hasMaxedStat(stat))
							{
								maxed = true;
								FeedbackManager.instance.showStatIcon(statParent, stat, maxed);
							}
							else
							{
								maxed = false;
								FeedbackManager.instance.showStatIcon(statParent, stat, maxed);
								athlete.incrementStat(statIncreases[statIndex].statAffected, statIncreases[statIndex].rateAffected);
							}
						});

						timeDelay += timeDelayBetweenStatVisuals;
						// Increases here pass true to the headspace check, while decreases, and
						// all counselling changes, pass false.
						checkForHeadspaceEvents(stat, true, athlete);
					}

					for (int j = 0; j < statDecreases.Count; j++)
					{
						string stat = statDecreases[j].statAffected;
						int statIndex = j;
						AnimationHelper.playAfterDelay(this, timeDelay, () =>
                        {
							athlete.incrementStat(statDecreases[statIndex].statAffected, -statDecreases[statIndex].rateAffected);
						});

						timeDelay += timeDelayBetweenStatVisuals;
						checkForHeadspaceEvents(stat, false, athlete);
					}

					float moneyChangeChance = FacilityController.instance.getStatChangeChance("money", athlete);

					float restValue = athlete.valueForStat("rest");

					if (restValue < 0)
					{
						moneyChangeChance *= 1 + (restValue / 200f);
					}

					float moneyRandomChance = Random.Range(0f, 1f);

					// A failed money roll skips only this athlete's payout; the stat changes
					// already scheduled above still run.
					if (moneyRandomChance > moneyChangeChance)
					{
						continue;
					}

					Transform theParent = athleteSlots[i].athleteFigure.statDisplayParent;
					string theStat = "money";

					AnimationHelper.playAfterDelay(this, timeDelay, () =>
                    {
						// Money is computed when the callback fires, after the earlier,
						// shorter-delayed stat changes for this athlete have landed.
						int amount = calculateMoney(athlete);
						FeedbackManager.instance.showMoneyFeedback(theParent, theStat, false, amount);

						// Counts 0, 3, 6 and so on play the effect; the counter is bumped after
						// the test.
						bool playFX = (payDropsCount % 3 == 0);
						payDropsCount++;
						TeamController.instance.getPaid(amount, playFX);
						FinanceRecords.RecordStreamingIncome(amount);
					});

					timeDelay += timeDelayBetweenStatVisuals;
				}
			}

			yield return new WaitForSeconds(FacilityController.instance.secondsPerTrainingTick);
		}

		MDebug.LogCarnation("[Stats Updating] We have broken out of our loop");
	}

	private int calculateMoney(Athlete theAthlete)
	{
		float fameCloutExponentDivisor = EnvironmentController.floatForKey("fameCloutExponentDivisor");
		float moneyBehaviourDivisor = EnvironmentController.floatForKey("moneyBehaviourDivisor");
		float cloutExponentBase = EnvironmentController.floatForKey("cloutExponentBase");
		float cloutExponentDivisor = EnvironmentController.floatForKey("cloutExponentDivisor");
		int moneyEarned = 0;

		float theirClout = theAthlete.valueForStat("clout");
		// Higher clout raises the exponent: for example, base 1, divisor 0.5 and clout 60 give 1 +
		// 0.6 × 0.5 = 1.3.
		float theirExponent = cloutExponentBase + (theirClout / 100) * cloutExponentDivisor;

		float theirFame = theAthlete.valueForStat("fame");
		float theirProGenderEquality = theAthlete.valueForStat("pro gender equality");
		float theirProGenderDivesity = theAthlete.valueForStat("pro gender diversity");
		float theirProRacialDiversity = theAthlete.valueForStat("pro racial diversity");
		float theirAntiAbleism = theAthlete.valueForStat("anti-ableism");
		float theirAntiElitism = theAthlete.valueForStat("anti-elitism");

		// Plain mean of the five attitude stats; the sign is later dropped by Mathf.Abs, so a
		// strongly negative average pays as much as an equally positive one.
		float averageAttitudeValue = (theirProGenderEquality + theirProGenderDivesity + theirProRacialDiversity + theirAntiAbleism + theirAntiElitism) / 5;

		// Fame is clamped to 0–100 before the power. For example, fame 50 with exponent 1.3 gives
		// about 161.7. With fameCloutExponentDivisor 10, average 20 and moneyBehaviourDivisor 100,
		// that is 16.17 × 1.2 ≈ 19.4.
		double poweredFame = System.Math.Pow(Mathf.Clamp(theirFame, 0, 100), theirExponent);
		double finalValue = poweredFame / fameCloutExponentDivisor * (1 + (Mathf.Abs(averageAttitudeValue) / moneyBehaviourDivisor));

		// Mathf.RoundToInt rounds to the nearest integer, with exact halves going to the even
		// value, so 19.4 pays 19.
		moneyEarned = Mathf.RoundToInt((float)finalValue);

		return moneyEarned;
	}
}
