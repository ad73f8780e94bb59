using System;
using System.Collections.Generic;
using System.Linq;
using HighlightUtils;
using UnityEngine;

public class MatchTeam
{
    private static TournamentMatch match => TournamentMatch.current;


    public MatchTeam(Team team, Color color)
    {
        this.team = team;
        teamName = team.teamName;
        this.color = color;


        // Each of the five lane slots is filled first by the athlete whose stateID matches that
        // slot. If there is none, the fallback is the athlete whose lanePosition equals the slot
        // index, 0 to 4 in the order listed.
        List<Athlete> athletes = new[]
                                 {
                                     team.topLane, team.midLane, team.bottomLane, team.supportLane,
                                     team.roamLane
                                 }
                                .Select((stateID, lane) =>
                                            team.getCurrentAthletesOnTeam()
                                                .FirstOrDefault(athlete => athlete.stateID == stateID)
                                         ??
                                         // Possible NRE in `FirstOrDefault` if the team has any null athletes!
                                         team.getCurrentAthletesOnTeam()
                                             .FirstOrDefault(athlete => (int)athlete.lanePosition == lane))
                               .ToList();

        if (athletes.Any(athlete => athlete == null))
        {
            MDebug.LogError("Ended up with a null athlete when starting match. The team is " +
                            team.teamName + "; the lineup is: " +
                            String.Join(", ", athletes.Select(a => a?.conjurerName ?? "null").ToArray()));
            // apparently Linq is lazy sometimes, and won't find null references when first enumerating the array, and
            // potentially only realises the list has a null in it when doing other stuff
            // (in this case at `.Average()` .Select().Where()` later on down, making a confusing error trace)
            try { athletes = athletes.Where(athlete => athlete != null).ToList(); }
            catch { MDebug.LogError("All athletes are null. Populating with random athletes..."); }
        }

        // sometimes a team manages to not have 5 athletes despite this not supposed to be a thing.
        // HERE WE GO!!!
        while (athletes.Count < 5)
        {
            Athlete athlete = null;
            // With no athlete free, the draw is from every athlete. Draws again only when an
            // athlete with a champion is already in the lineup. A champion-less duplicate is
            // accepted as it comes.
            do athlete = AthleteRoster.instance.availableAthletes().PickRandom() ??
                         AthleteRoster.instance.getAllAthletes().PickRandom();
            while (athlete != null && (athlete.champion != null && athletes.Contains(athlete)));
            athletes.Add(athlete);
        }

        champions = athletes.Select(athlete => new ChampionInstance(athlete.champion, athlete, this)).ToList();
        // Maps each teamplay stat from -100..100 onto 0..0.3 and averages the three lowest, so the
        // weakest players set the bonus. For example, 100, 100, 0, -100 and 50 become 0.3, 0.3,
        // 0.15, 0 and 0.225. The lowest three average to 0.125.
        teamplayBonus = athletes.Select(athlete => athlete.getStats().itemWithKey("teamplay").statValue.Map(-100, 100, 0, 0.3f))
                                .OrderBy(stat => stat)
                                .Where((stat, index) => index < 3)
                                .Average();

        // teamStatModifiers : create empty dictionary of teamstat > mod list object to hold stats.
        modifiers = Enum.GetValues(typeof(TeamStat)).Cast<TeamStat>()
                        .ToDictionary(stat => stat, stat => new List<AppliedTeamStatMod>());
    }

    public Team team;
    public List<ChampionInstance> champions;

    public List<ChampionInstance> activeChampions;


    public float teamplayBonus;
    public float? groupingPosition;
    public ActualEndTime? groupingEndTime;

    public List<float> dominancePerRound = new List<float>();
    public List<float> goldPerRound      = new List<float>();
    public List<float> xpPerRound        = new List<float>();
    public List<float> killsPerRound     = new List<float>();

    public RollTotals rollTotals;

    #region Calculated Scores and weights

    public string teamName; // used on pistol animation

    public float attackScore =>
        (activeChampions.Sum(champion => champion.attackContribution) * (1f + teamplayBonus) + towerAttackDamageBonus) *
            StatMultiplier(TeamStat.Attack);

    public float defenceScore =>
        (activeChampions.Sum(champion => champion.defenceContribution) * (1f + teamplayBonus) +
            towerDefenceToughnessBonus) *
            StatMultiplier(TeamStat.Defence);

    public float strategyScore =>
        activeChampions.Sum(champion => champion.strategyContribution) * (1f + teamplayBonus) *
            StatMultiplier(TeamStat.Strategy);

    public bool towerUnderAttack =>
        match.towers.Any(tower => match.dominance == tower.position &&
                                  tower.position > 0 == (this == match.cpuTeam));

    public float towerAttackDamageBonus, towerDefenceToughnessBonus;

    public static int RollFromStat(float stat)
    {
        // One six-sided die per 5 points of stat, rounded. A stat of 23 gives 4.6, so 5 dice and a
        // total from 5 to 30. A stat of 12 gives 2.4, so 2 dice.
        int rollCount = Mathf.RoundToInt(stat * .2f);
        if (rollCount <= 0)
        {
            if (TournamentMatch.debug) MDebug.LogWarning("Bad stat roll value - zero or negative! Using a single die...");
            // Zero, negative or tiny stats still roll one die, so the total is never below 1.
            rollCount = 1;
        }

        return Enumerable.Range(0, rollCount)
                         .Sum(n => UnityEngine.Random.Range(1, 7));
    }

    public float StatMultiplier(TeamStat stat)
    {
        var multiplier = 1f;
        // Modifiers multiply together rather than add. Mods of 1.2 and 0.5 give 0.6, and no mods
        // gives 1.
        foreach (AppliedTeamStatMod mod in modifiers[stat]) { multiplier *= mod.mod.statMultiplication; }

        return multiplier;
    }

    public Dictionary<TeamStat, List<AppliedTeamStatMod>>
        modifiers; // the holder of team modifiers so that each can have an active time

    public int dominanceModifier => modifiers[TeamStat.Dominance].Sum(mod => mod.mod.statAddition);
    public Color color;

    public struct RollTotals
    {
        public float attack, defence, strategy;

        public RollTotals(MatchTeam team)
        {
            // I need to deal with the player dominance modifiers this
            // way the player can't loop the next level with the same object
            foreach (KeyValuePair<TeamStat, List<AppliedTeamStatMod>> teamStat in team.modifiers)
            {
                // Iterates over a copy so expired modifiers can be removed from the live list
                // without breaking the enumeration.
                foreach (AppliedTeamStatMod appliedMod in teamStat.Value.ToList())
                {
                    // Expired modifiers are dropped before the scores are read, so the roll below
                    // only sees modifiers still in effect.
                    if (appliedMod.endTime.IsPast(false)) teamStat.Value.Remove(appliedMod);
                }
            }

            attack = RollFromStat(team.attackScore);
            defence = RollFromStat(team.defenceScore);
            strategy = RollFromStat(team.strategyScore);
        }
    }

    #endregion Calculated Scores and weights

    public void CheckForRespawningChampions()
    {
        foreach (ChampionInstance champion in champions)
        {
            // Conjure applies status effects to characters instantly, so there is no
            // problem for respawning effects taking over one turn to go live. We can
            // just call this simple method instead of a method for the first turn
            // that avoids applying immobile status effects
            champion.InterPhaseUpdate();
        }
    }

    public bool CalculateRollTotalsAndActiveChampions()
    {
        // Only champions with toughness above zero count toward scores, highlight weights and
        // targeting until this is next called.
        activeChampions = champions.Where(champion => champion.currToughness > 0).ToList();
        // The scores summed inside RollTotals read activeChampions, so the list has to be rebuilt
        // first.
        rollTotals = new RollTotals(this); // NOTE: this must be after ACTIVE CHAMPIONS

        // return false if no active champions (all KO'd)
        if (activeChampions.Count == 0) return false;

        // all accounted for! can continue.
        return true;
    }

    #region Highlight selection

    // selected highlights:
    public HighlightTable AttackHighlightTable
    {
        get
        {
            HighlightTable? tableType;

            do
            {
                // The roll covers 1 + teamplayBonus while the named weights share only the first
                // 1. Everything past them falls to teamplay, so a higher bonus means more teamplay
                // highlights. With a bonus of 0.2, damage 0.5 and mobility 0.2, control covers 0.7
                // to 1.0 and teamplay covers 1.0 to 1.2.
                var weight = UnityEngine.Random.Range(0, 1f + teamplayBonus);
                if (weight < DamageAttackWeight) tableType = HighlightTable.AttackDamage;
                else
                {
                    weight -= DamageAttackWeight;
                    if (weight < MobilityAttackWeight) tableType = HighlightTable.AttackMobility;
                    else
                    {
                        weight -= MobilityAttackWeight;
                        if (weight < 1 - DamageAttackWeight - MobilityAttackWeight)
                            tableType = HighlightTable.AttackControl;
                        else tableType = HighlightTable.AttackTeamplay;
                    }
                }
            } while (tableType == match.skipTable);

            return tableType.Value;
        }
    }

    public HighlightTable DefenceHighlightTable
    {
        get
        {
            HighlightTable? tableType = null;

            do
            {
                // Same layout as the attack table: toughness, mobility and support, then control
                // up to 1, then teamplay for the teamplayBonus overflow.
                var weight = UnityEngine.Random.Range(0, 1f + teamplayBonus);
                if (weight < ToughnessDefenceWeight) tableType = HighlightTable.DefenceToughness;
                else
                {
                    weight -= ToughnessDefenceWeight;
                    if (weight < MobilityDefenceWeight) tableType = HighlightTable.DefenceMobility;
                    else
                    {
                        weight -= MobilityDefenceWeight;
                        if (weight < SupportDefenceWeight) tableType = HighlightTable.DefenceSupport;
                        else
                        {
                            weight -= SupportDefenceWeight;
                            if (weight < 1 - ToughnessDefenceWeight - MobilityDefenceWeight - SupportDefenceWeight)
                                tableType = HighlightTable.DefenceControl;
                            else tableType = HighlightTable.DefenceTeamplay;
                        }
                    }
                }
            } while (tableType == match.skipTable);

            return tableType.Value;
        }
    }

    public HighlightTable StrategyHighlightTable
    {
        get
        {
            HighlightTable? tableType = null;

            do
            {
                // Objectives take their share and mobility fills the rest of the first 1. Only the
                // teamplayBonus overflow reaches teamplay.
                float weight = UnityEngine.Random.Range(0, 1f + teamplayBonus);
                if (weight < ObjectivesStrategyWeight) tableType = HighlightTable.StrategyObjectives;
                else
                {
                    weight -= ObjectivesStrategyWeight;
                    if (weight < 1 - ObjectivesStrategyWeight) tableType = HighlightTable.StrategyMobility;
                    else tableType = HighlightTable.StrategyTeamplay;
                }
            } while (tableType == match.skipTable);

            return tableType.Value;
        }
    }

    /// <summary>
    /// These weights are fractions of the matching contribution sum across active champions, so
    /// each one on its own lies between 0 and 1 when contributions are built from these stats.
    /// </summary>
    private float DamageAttackWeight =>
        activeChampions.Sum(c => c.damage) / activeChampions.Sum(c => c.attackContribution);

    private float MobilityAttackWeight =>
        activeChampions.Sum(c => c.mobility) * .5f / activeChampions.Sum(c => c.attackContribution);

    private float ToughnessDefenceWeight =>
        activeChampions.Sum(c => c.currToughness) / activeChampions.Sum(c => c.defenceContribution);

    private float MobilityDefenceWeight =>
        activeChampions.Sum(c => c.mobility) * .5f / activeChampions.Sum(c => c.defenceContribution);

    private float SupportDefenceWeight =>
        activeChampions.Sum(c => c.support) / activeChampions.Sum(c => c.defenceContribution);

    private float ObjectivesStrategyWeight =>
        activeChampions.Sum(c => c.objectives) / (float)activeChampions.Sum(c => c.strategyContribution);

    /// <summary>Determines the champion associated with a playable highlight.</summary>
    /// <param name="highlightTable">The type of highlight we're getting a champion for.</param>
    /// <param name="classRestriction">Optional restricted class for rerolling highlight and champions, null allows all.</param>
    /// <returns>The Champion this highlight is pointing at.</returns>
    public ChampionInstance DetermineHighlightChampion(HighlightTable highlightTable,
                                                       List<ChampionClass> classRestriction = null)
    {
        // Teamplay highlights pick any active champion with equal odds, with no stat weighting and
        // no used-champion filter.
        if (highlightTable.IsTeamplay()) return activeChampions.PickRandom();
        return SelectChampionForStat(highlightTable.Stat(),
                                     match.uniqueHighlightChampions && !highlightTable.IsTeamplay(), classRestriction);
    }

    private ChampionInstance SelectChampionForStat(ChampionStat stat, bool excludeUsed = false,
                                                   List<ChampionClass> classRestriction = null)
    {
        List<ChampionInstance> candidates = activeChampions;

        if (excludeUsed) candidates = activeChampions.Where(c => !match.usedHighlightChamps.Contains(c)).ToList();

        if (classRestriction != null)
        {
            if (TournamentMatch.debug)
                MDebug.Log("[TOURNAMENT MATCH] Looking for a champion that meets reroll class restrictions...");
            candidates = candidates.Where(c => classRestriction.Contains(c.champion.championClass)).ToList();
        }

        // Roulette selection. Each candidate's chance is its stat times its highlight multiplier,
        // divided by the total. With values 3, 1 and 0, the first is picked 75% of the time and
        // the last never.
        float totalStat = candidates.Sum(champion => champion[stat] * champion.highlightSelectionMultiplier);
        float randomValue = UnityEngine.Random.Range(0, totalStat);

        foreach (ChampionInstance champion in candidates)
        {
            if (randomValue < champion[stat] * champion.highlightSelectionMultiplier) return champion;
            randomValue -= champion[stat] * champion.highlightSelectionMultiplier;
        }

        // Reached when nothing is picked, such as when the candidate list is empty.
        return null;
    }

    #endregion Highlight selection


    #region Target selection

    public List<ChampionInstance> SelectTargets(int numTargets, int modifier,
                                                TargetSelectMode selectMode, ChampionInstance highlightChampion = null,
                                                List<ChampionClass> classRequirement = null)
    {
        if (TournamentMatch.debug)
            MDebug.LogChatreuse(
                $"[TOURNAMENT MATCH] SelectTargets; num: {numTargets}; modifier: {modifier}; mode: {selectMode}");

        // create a list to store the selected targets
        var selectedTargets = new List<ChampionInstance>();

        // check if the current selection mode is unique (no duplicates)
        bool modeIsUnique = selectMode == TargetSelectMode.Unique || selectMode == TargetSelectMode.Weakest ||
                            selectMode == TargetSelectMode.UniqueJustKilled ||
                            selectMode == TargetSelectMode.UniqueInjured || selectMode == TargetSelectMode.UniqueInactive;

        // create a list of candidates based on the current mode
        List<ChampionInstance> candidates =
            selectMode == TargetSelectMode.UniqueJustKilled ? match.justKilled : activeChampions;

        // filter candidates based on specific conditions for each selection mode
        if (selectMode == TargetSelectMode.Support)
            candidates =
                candidates.Where(champion => champion.champion.championClass == ChampionClass.support).ToList();

        if ((selectMode == TargetSelectMode.NonHighlight || selectMode == TargetSelectMode.MatchNonHighlightRequirement) &&
            highlightChampion != null)
            candidates = candidates.Where(champion => champion != highlightChampion).ToList();

        if (selectMode == TargetSelectMode.NonUniqueInjured || selectMode == TargetSelectMode.UniqueInjured)
            candidates = candidates.Where(champion => champion.injured).ToList();

        if (selectMode == TargetSelectMode.NonUniqueSlowed)
            candidates = candidates.Where(champion => champion.slowed || champion.immobilised).ToList();

        if (selectMode == TargetSelectMode.UniqueInactive)
            candidates = champions.Where(champion => champion.currToughness == 0).ToList();

        if (classRequirement != null && classRequirement.Count > 0)
            candidates = candidates.Where(champion => classRequirement.Contains(champion.champion.championClass))
                                   .ToList();

        // sort the candidates based on their targetSelectionValue property
        List<ChampionInstance> selectionPool =
            candidates.OrderByDescending(champion => champion.targetSelectionValue).ToList();
        if (selectMode == TargetSelectMode.Weakest)
            selectionPool = candidates.OrderBy(champion => champion.targetSelectionValue).ToList();


        float totalTargetSelectionValue = selectionPool.Sum(champion => champion.targetSelectionValue);

        var outerLoop = 0;
        var innerLoop = 0;

        // Never asks for more targets than the pool holds, so unique modes can be satisfied.
        while (selectedTargets.Count < Mathf.Min(selectionPool.Count, numTargets))
        {
            // assume this is the target until told otherwise by the mode
            ChampionInstance nextTarget = null;

            // anti infinite loop stuff, let's count our attempts just in case it goes wrong
            outerLoop++;
            innerLoop = 0;

            // inner loop is for stopping an infinite loop in the specific target check
            do
            {
                // apply additional random target size to figure out what is affected by the modifier
                float adjustedTargetSelectionValue = Mathf.Clamp(modifier + UnityEngine.Random.Range(0, totalTargetSelectionValue), 0, totalTargetSelectionValue);

                // focus target should have priority over auto teamplay.
                if (match.focusTarget != null && !selectedTargets.Contains(match.focusTarget) &&
                    selectionPool.Contains(match.focusTarget))
                {
                    // selected target is a focus target and not selected already.
                    nextTarget = match.focusTarget;
                    if (TournamentMatch.debug)
                        MDebug.LogChatreuse(
                            $"[TOURNAMENT MATCH] Focus targeting: {match.focusTarget.name}");
                }
                else
                {
                    // search for the auto teamplay target - they had better not get removed from the pool.
                    ChampionInstance autoTarget = selectionPool.FirstOrDefault(champion => champion.autoTargeting.Count > 0);

                    if (autoTarget != null && !selectedTargets.Contains(autoTarget))
                    {
                        nextTarget = autoTarget;
                        if (TournamentMatch.debug)
                            MDebug.LogChatreuse(
                                $"[TOURNAMENT MATCH] Auto targeting: {autoTarget.name}");
                    }
                    else
                    {
                        // do things the normal way
                        foreach (ChampionInstance target in selectionPool)
                        {
                            // compare the current random value to see if need to cycle to the next character
                            if (adjustedTargetSelectionValue <= target.targetSelectionValue)
                            {
                                nextTarget = target;
                                break;
                            }

                            // if not, subtract the champions selection value from the current value and move on.
                            adjustedTargetSelectionValue -= target.targetSelectionValue;
                        }

                        // Only roulette attempts count toward the 1000-try cap, not focus or auto
                        // picks.
                        innerLoop++;
                    }
                }

                // also, if this is a unique selection mode, see if this has already been chosen.
                // if it has, go again :)
            } while (innerLoop < 1000 && (nextTarget == null || (modeIsUnique && selectedTargets.Contains(nextTarget))));

            if (innerLoop >= 1000)
            {
                MDebug.Log("inner loop hit 1000");
                // No fitting target within the cap: the targets found so far are returned.
                if (nextTarget == null || (modeIsUnique && selectedTargets.Contains(nextTarget))) break;
            }

            selectedTargets.Add(nextTarget);

            if (nextTarget == null)
                MDebug.LogError("Next target is null; wut");

            if (TournamentMatch.debug)
                MDebug.LogChatreuse($"[TOURNAMENT MATCH] Added target: {nextTarget.name}");

            // Hard stop after 100 targets added, whatever numTargets asks for.
            if (outerLoop == 100)
            {
                MDebug.Log("outer loop hit 100");
                break;
            }
        }

        if (TournamentMatch.debug)
            MDebug.LogChatreuse(
                $"[TOURNAMENT MATCH] Completed selecting targets ({selectedTargets.Count} selected)");

        return selectedTargets;
    }

    #endregion Target selection

    public void GrantGoldAndLevelUp(int relativeLaneControl)
    {
        foreach (ChampionInstance champion in champions) champion.GrantGoldAndLevelUp(relativeLaneControl);
    }

    public void DistributeGoldFromKill(ChampionInstance highlightChampion)
    {
        // give half of the reward to the highlight champion
        int goldGained = Mathf.CeilToInt(match.goldToDistribute * .5f);

        highlightChampion.gold += goldGained;
        match.goldToDistribute -= goldGained;
        // give the other half evenly to the rest of the team, cycling from the middle (bc normal people think in human index) site

        // first get the index of the highlight one
        var highlightIndex = champions.IndexOf(highlightChampion);

        // lazy way of making sure it all goes in, it's an expensive loop so only use it when needed
        // its primary purpose for my stupidity it to avoid subtracting champs rep gain when they take max steps on armour/shields.


        while (match.goldToDistribute > 0)
        {
            for (int i = 1; i <= 4; i++)
            {
                if (highlightIndex - i >= 0)
                {
                    champions[highlightIndex - i].gold++;
                    match.goldToDistribute--;
                    // The break only leaves the for loop. The while condition then ends
                    // distribution once the pool is empty.
                    if (match.goldToDistribute == 0) break;
                }

                if (highlightIndex + i <= 4)
                {
                    champions[highlightIndex + i].gold++;
                    match.goldToDistribute--;
                    if (match.goldToDistribute == 0) break;
                }
            }
        }
    }
}
