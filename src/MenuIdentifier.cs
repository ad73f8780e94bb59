/// <summary>
/// Panels named in code rather than by string; each one's name is the panel's name.
/// </summary>
public enum MenuIdentifier {
	tournamentPostGamePanel
}
