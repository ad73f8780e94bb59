/*
 * Holds one round of fixtures, stored in a GameStateList keyed "FixRnd" plus the round index. The
 * constructor restores the round, and every method that changes it saves it. Fixtures that include
 * the player are inserted at the front. reconcileRound is a coroutine that runs a supplied
 * function on each assigned, unfinished fixture and saves after each one. It then marks league
 * rankings dirty and recalculates the finals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class FixtureRound
{
    public int roundIndex;
    public List<Fixture> fixturesInRound = new List<Fixture>(5);

    private GameStateList stateList;

    public FixtureRound(int index)
    {
        roundIndex = index;
        // The saved layout is a reconciled flag, a count, then four ints per fixture. The flag
        // must be read to move past it, but hasBeenReconciled is always recomputed from the
        // fixtures.
        stateList = new GameStateList("FixRnd" + index, false);
        var savedReconciled = stateList.nextBool();
        var count = stateList.nextInt(0);
        for (int loop = 0; loop < count; ++loop)
        {
            var teamA = stateList.nextInt(-1);
            var teamB = stateList.nextInt(-1);
            var winner = stateList.nextInt(-1);
            var loser = stateList.nextInt(-1);
            // save is false here, so restoring the round does not rewrite the data it is reading.
            addFixture(new Fixture(teamA, teamB, winner, loser), false);
        }
    }

    public void clear()
    {
        fixturesInRound.Clear();
        saveState();
    }

    public bool teamIsInRound(int teamIndex)
    {
        return fixturesInRound.Any(fixture => fixture.teamA == teamIndex || fixture.teamB == teamIndex);
    }

    /// <summary>
    /// Any fixture counts, including the unassigned placeholders added by preload.
    /// </summary>
    public bool hasBeenLoaded()
    {
        return fixturesInRound.Count > 0;
    }

    public bool hasBeenReconciled
    {
        // True only when the round is not empty and every fixture has both a winner and a loser.
        // An empty round reports false.
        get { return fixturesInRound.Count > 0 && !fixturesInRound.Exists(fixture => !fixture.isReconciled()); }
    }

    public void saveState()
    {
        stateList.reset();
        stateList.pushState(hasBeenReconciled);
        var count = fixturesInRound.Count;
        stateList.pushState(count);
        for (int loop = 0; loop < count; ++loop)
        {
            stateList.pushState(fixturesInRound[loop].teamA);
            stateList.pushState(fixturesInRound[loop].teamB);
            stateList.pushState(fixturesInRound[loop].winner);
            stateList.pushState(fixturesInRound[loop].loser);
        }
        stateList.save();
    }

    /// <summary>
    /// Each placeholder goes through addFixture with save set to true, so the round is saved once
    /// per placeholder.
    /// </summary>
    public void preload(int count)
    {
        for (int index = 0; index < count; index++)
        {
            addFixture(new Fixture(-1, -1, -1, -1),true);
        }
    }

    /// <summary>
    /// A player fixture goes to index 0, so if two are added, the later one ends up in front.
    /// </summary>
    public void addFixture(Fixture f, bool save = true)
    {
        if(f.teamA == TeamController.PlayerTeamFixtureIndex || f.teamB == TeamController.PlayerTeamFixtureIndex)
        {
            fixturesInRound.Insert(0, f);
        }
        else
        {
            fixturesInRound.Add(f);
        }
        if(save) saveState();
    }

    public void playerDidWinRound(bool didWin)
    {
        for (int f = 0; f < fixturesInRound.Count; ++f)
        {
            fixturesInRound[f].playerWins(didWin);
        }
        saveState();
    }

    public bool isFullyAssigned()
    {
        for (int f = 0; f < fixturesInRound.Count; ++f)
        {
            if (fixturesInRound[f].isAssigned() == false)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Yields one frame before each fixture, then starts reconcileFunction through
    /// TournamentController and waits for it to finish. Fixtures that are unassigned or already
    /// decided are skipped.
    /// </summary>
    public IEnumerator reconcileRound(Func<FixtureRound,Fixture,IEnumerator> reconcileFunction = null)
    {
        for (int f = 0; f < fixturesInRound.Count; ++f)
        {
            yield return null;
            var thisFixture = fixturesInRound[f];
            if (thisFixture.isAssigned() && !thisFixture.isReconciled())
            {
                MDebug.LogLtBlue($"[TOURNAMENTS] Running background match  #{roundIndex + 1}-{f}");
                yield return TournamentController.instance.StartCoroutine(reconcileFunction(this,thisFixture));
                saveState();
            }
        }
        LeagueManager.instance.markRankingsDirty();
        FixtureController.instance.calculateFinals(false);
        saveState();
    }

    /// <summary>
    /// teamWins is indexed by team index. Winners of -1 and ids at or past the list length are
    /// skipped; for example, winner 3 with a list of length 3 is ignored. addLossesToList works the
    /// same way for losers.
    /// </summary>
    public void addWinsToList(List<int> teamWins)
    {
        for (int index = 0; index < fixturesInRound.Count; ++index)
        {
            var id = fixturesInRound[index].winner;
            if (id < 0 || teamWins.Count <= id) continue;
            teamWins[id] += 1;
        }
    }

    public void addLossesToList(List<int> teamLosses)
    {
        for (int index = 0; index < fixturesInRound.Count; ++index)
        {
            var id = fixturesInRound[index].loser;
            if (id < 0 || teamLosses.Count <= id) continue;
            teamLosses[id] += 1;
        }
    }

    public string description()
    {
        var desc = $"ROUND {roundIndex}:\n";
        for (int index = 0; index < fixturesInRound.Count; ++index)
        {
            desc += "   " + fixturesInRound[index].description() + "\n";
        }
        return desc;
    }
}
