using System;

/// <summary>
/// A calculated time that something will end
/// </summary>
[Serializable]
public struct ActualEndTime
{
    public int round;
    public Phase endAfterPhase;
    public bool endWhenApplied;
    public bool endOnTeamAttackPhase;
    public bool endAfterInitiativeRoll;  // used for "focus casting initiative" as it lasts until the next initiative roll
    public int numPhases;

    public ActualEndTime(int round, Phase endAfterPhase, bool endWhenApplied = false, int numPhases = 3, bool endOnTeamAttackPhase = false, bool endAfterInitiativeRoll = false)
    {
        this.round = round;
        this.endAfterPhase = endAfterPhase;
        this.endWhenApplied = endWhenApplied;
        this.numPhases = numPhases;
        this.endOnTeamAttackPhase = endOnTeamAttackPhase;
        this.endAfterInitiativeRoll = endAfterInitiativeRoll;
    }

    public ActualEndTime(RelativeEndTime relativeEndTime, int numPhases = 3)
    {
        this.numPhases = numPhases;
        // By default the end is one round later at the same phase, which gives a full round from
        // now.
        this.round = TournamentMatch.current.roundNum + 1;
        this.endAfterPhase = TournamentMatch.current.phase;
        this.endWhenApplied = false;
        this.endOnTeamAttackPhase = false;
        endAfterInitiativeRoll = false;
        switch (relativeEndTime)
        {
            case RelativeEndTime.FirstUseInRound: break;
            case RelativeEndTime.NextAttackDefencePhase:
                if (TournamentMatch.current.phase == Phase.FirstAttack)
                {
                    this.endAfterPhase = Phase.CounterAttack;
                    this.round = TournamentMatch.current.roundNum;
                }
                else
                {
                    this.endAfterPhase = Phase.FirstAttack;
                }
                break;
            case RelativeEndTime.NextAttackPhase:
                if (TournamentMatch.current.phase == Phase.FirstAttack)
                {
                    this.endAfterPhase = Phase.CounterAttack;
                    this.round = TournamentMatch.current.roundNum;
                }
                else
                {
                    this.endAfterPhase = Phase.FirstAttack;
                }
                this.endOnTeamAttackPhase = true;
                break;
            case RelativeEndTime.NextAttackPhaseNextInitiative:
                if (TournamentMatch.current.phase == Phase.FirstAttack)
                {
                    // Applied during FirstAttack, the effect ends at the next initiative roll instead
                    // of at a phase.
                    this.endAfterInitiativeRoll = true;
                }
                else
                {
                    this.endAfterPhase = Phase.FirstAttack;
                }
                break;
            case RelativeEndTime.NextStrategyPhase:
                this.endAfterPhase = Phase.Objectives;
                // Ending during Objectives pushes the end to the next round's Objectives, so it is
                // never already over when applied.
                this.round = TournamentMatch.current.roundNum + ((TournamentMatch.current.phase == Phase.Objectives) ? 1 : 0);
                // A one-phase window makes the effect current only during that Objectives phase.
                this.numPhases = 1;
                break;
            case RelativeEndTime.ThisRound:
                this.endAfterPhase = Phase.Objectives;
                this.round = TournamentMatch.current.roundNum + ((TournamentMatch.current.phase == Phase.Objectives) ? 1 : 0);
                break;
            case RelativeEndTime.FullRound: break;
        }
    }

    public bool isCurrent(bool inTeamAttackPhase = false)
    {
        // have to handle end of round because had one instance when setup phase for new round had not identified end of ending for this one yet
        if (TournamentMatch.current.roundNum >= this.round && this.endAfterInitiativeRoll && !TournamentMatch.current.inSetupPhase)        // current round but past inititiative roll
        {
            return false;
        }
        // Phases are flattened into one counter at three per round, so the constant 3 must match
        // the number of Phase values counted per round; the default numPhases of 3 is a full
        // round's worth.
        int currentPhase = TournamentMatch.current.roundNum * 3 + (int)TournamentMatch.current.phase;
        int endPhase = this.round * 3 + (int)this.endAfterPhase;
        // The effect is current only inside a window of numPhases phases ending at endPhase. For
        // example, round 2 ending after phase 1 gives endPhase 7, and with numPhases 3 it covers
        // phases 5 to 7.
        return currentPhase <= endPhase && currentPhase > endPhase-this.numPhases; 
    }
    public bool IsPast(bool inTeamAttackPhase = false)
    {
        // have to handle end of round because had one instance when setup phase for new round had not identified end of ending for this one yet
        if (TournamentMatch.current.roundNum >= this.round && this.endAfterInitiativeRoll && !TournamentMatch.current.inSetupPhase)        // current round but past inititiative roll
        {
            return true;
        }
       int currentPhase = TournamentMatch.current.roundNum * 3 + (int)TournamentMatch.current.phase;
        int endPhase = this.round * 3 + (int)this.endAfterPhase;
        return (currentPhase > endPhase );
    }

}
