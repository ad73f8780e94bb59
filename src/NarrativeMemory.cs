/*
 * Declares style, sexuality and highlight-table enums, plus KeyHighlight, a serializable record
 * that ties a round and a team to a list of bubbles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum Style
{
    feminine,
    masc,
    androgynous
}

public enum Sexuality
{
    asexual,
    aromantic,
    bisexual,
    homosexual,
    pansexual,
    heterosexual,
}

public enum HighlightTable
{
    AttackDamage,
    AttackMobility,
    AttackControl,
    AttackTeamplay,
    DefenceMobility,
    DefenceControl,
    DefenceToughness,
    DefenceSupport,
    DefenceTeamplay,
    StrategyMobility,
    StrategyObjectives,
    StrategyTeamplay,
    SelectTarget,
    AttackHighlight,
    DefenceHighlight,
    StrategyHighlight,
}

[Serializable]
public struct KeyHighlight
{
    public int round;
    public MatchTeam team;
    /// <summary>
    /// A struct's list field starts null, so default(KeyHighlight) has no bubbles list until one is
    /// assigned.
    /// </summary>
    public List<BubbleContents> bubbles;
}
