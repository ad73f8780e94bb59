/// <summary>
/// Pairs a team index with the number of wins it has recorded.
/// </summary>
public class TeamWins
{
    public int teamIndex;
    public int wins;

    public TeamWins(int team, int winCount)
    {
        teamIndex = team;
        wins = winCount;
    }
}
