/// <summary>
/// Names of the stadium light notifications.
/// </summary>
public static class LightNotification {

	public const string TournamentLightsFlash = "TournamentLightsFlash";
}
