/*
 * Declares enums for team stats, stat metrics, higher-or-lower comparison, narrative event types,
 * phases and pronouns.
 */
using UnityEngine;

public enum TeamStat
{
    Attack,
    Defence,
    Strategy,
    TowerAttack,
    TowerDefence,
    Dominance,
    MinMomentum
}

public enum StatMetric
{
    /// <summary>
    /// The underlying ints rise from veryNegative at 0 to veryPositive at 4, matching the declared
    /// order.
    /// </summary>
    veryNegative,
    negative,
    average,
    positive,
    veryPositive
}

public enum StatHigherLower
{
    ThisOrHigher,
    ThisOrLower,
}

public enum NarrativeEventType
{
    ActOfGod,
    Harmful,
    Helpful
}

public enum Phase
{
    FirstAttack,
    CounterAttack,
    Objectives,
}
public enum StatPronoun
{
    neutral, feminine, masc
}
