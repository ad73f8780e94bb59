/*
 * Describes one match between two team indices and its result, with -1 marking an unassigned team
 * or an undecided result. The player's side is the one equal to
 * TeamController.PlayerTeamFixtureIndex. playerWins sets the result only for the player's fixture,
 * while reconcile sets it for any fixture from a given winner.
 */
using UnityEngine;

public class Fixture
{
    public int teamA;
    public int teamB = 1;
    public int winner = -1;
    public int loser = -1;

    public Fixture(int a, int b, int win = -1, int lose = -1)
    {
        teamA = a;
        teamB = b;
        winner = win;
        loser = lose;
    }

    public bool isPlayerFixture()
    {
        if (teamA == TeamController.PlayerTeamFixtureIndex || teamB == TeamController.PlayerTeamFixtureIndex)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A fixture counts as assigned once both teams are set to a value other than -1.
    /// </summary>
    public bool isAssigned()
    {
        return (teamA != -1 && teamB != -1);
    }

    public bool isReconciled()
    {
        return (winner != -1 && loser != -1);
    }

    /// <summary>
    /// Does nothing for a fixture that does not include the player, so a whole round can be passed
    /// through it.
    /// </summary>
    public void playerWins(bool didWin)
    {
        if (isPlayerFixture() == false) return;
        if (didWin)
        {
            if (teamA == TeamController.PlayerTeamFixtureIndex)
            {
                winner = teamA;
                loser = teamB;
            }
            else
            {
                winner = teamB;
                loser = teamA;
            }
        }
        else
        {
            if (teamA == TeamController.PlayerTeamFixtureIndex)
            {
                winner = teamB;
                loser = teamA;
            }
            else
            {
                winner = teamA;
                loser = teamB;
            }
        }
    }

    /// <summary>
    /// Does not check that winningTeam is in the fixture; any value other than teamA makes teamA
    /// the loser. For example, teams 2 and 5 with reconcile(7) record winner 7 and loser 2.
    /// </summary>
    public void reconcile(int winningTeam)
    {
        winner = winningTeam;
        if (teamA == winner)
        {
            loser = teamB;
        }
        else
        {
            loser = teamA;
        }
    }

    public string description()
    {
        return string.Format("{0} v {1}; winner {2}", teamA, teamB, winner);
    }
}
