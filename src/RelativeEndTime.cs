/*
 * Names seven relative end points, with implicit values 0 through 6 in order.
 */
using UnityEngine;

public enum RelativeEndTime
{
    FirstUseInRound,
    NextAttackDefencePhase,
    NextAttackPhase,
    NextStrategyPhase,
    ThisRound,
    FullRound,
    NextAttackPhaseNextInitiative
}
