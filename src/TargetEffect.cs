/*
 * Declares enums for effect kinds, friendly, enemy or highlight target groups, and target
 * selection modes.
 */
using UnityEngine;

public enum TargetEffectType
{
    ApplyDamage,
    Inactive,
    StatMod,
    StatChange,
    MultiplyNextDamage,
    Stun,
    Slow,
    Sleep,
    DispelStun,
    DispelSlow,
    DispelSleep,
    Respawn,
    SetFocusTarget,
}

public enum TargetGroup
{
    Friendly,
    Enemy,
    Highlight,
}

/// <summary>
/// Eleven selection modes; NonUnique is 0, so an unset field of this type defaults to it.
/// </summary>
public enum TargetSelectMode
{
    NonUnique,
    Unique,
    Weakest,
    UniqueJustKilled,
    NonUniqueInjured,
    UniqueInjured,
    NonUniqueSlowed,
    UniqueInactive,
    Support,
    NonHighlight,
    MatchNonHighlightRequirement,
}
