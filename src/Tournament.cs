/*
 * Serializable tournament data: a key for the localized title, lead-up days, win and loss prizes
 * and its fixture round, which counts as complete only once reconciled.
 */
using System;
using UnityEngine;

[Serializable]
public class Tournament
{
    public string key;
    public int daysLeadingUpTo;
    public int winningPrize;
    public int losingPrize;

    public FixtureRound tournamentRound;

    public string localizedTitle()
    {
        return LocalizationController.stringForKey($"round_title_{key}");
    }

    public bool tournamentHasBeenCompleted()
    {
        if (tournamentRound == null)
        {
            return false;
        }

        return tournamentRound.hasBeenReconciled;
    }
}
