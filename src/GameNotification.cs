/// <summary>
/// Names of the match notifications; each is the name its observers use.
/// </summary>
public static class GameNotification {

	/// <summary>
	/// Each value repeats its constant's name exactly, so a name logged or written as a literal
	/// matches the constant, and renaming a value changes which observers hear it.
	/// </summary>
	public const string ShoutcastMessage = "ShoutcastMessage";
	public const string ShoutcastFlavourMessage = "ShoutcastFlavourMessage";
	public const string MatchHighlight = "MatchHighlight";
	public const string UpdateTeamStatsUINotification = "UpdateTeamStatsUINotification";
	public const string UpdateChampionTravelPositionsNotification = "UpdateChampionTravelPositionsNotification";
	public const string UpdateTeamWorldUI = "UpdateTeamWorldUI";
	public const string DominanceChange = "DominanceChange";
	public const string NewTournamentRound = "NewTournamentRound";
	public const string EndOfTournament = "EndOfTournament";
	/// <summary>
	/// This is a separate name from EndOfTournament, and the two strings differ, so each needs its
	/// own observer.
	/// </summary>
	public const string EndOfTournamentAfterDelay = "EndOfTournamentAfterDelay";
	public const string TournamentSmallEvent = "TournamentSmallEvent";
}
