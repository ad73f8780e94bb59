/// <summary>
/// iOS helpers. canOpenDodgyURL asks iOS whether a URL that only a modified device opens can be
/// opened; other systems have no such check, so there it is false.
/// </summary>
public static class MiOSUtilities {

	public static bool canOpenDodgyURL() {
		return false;
	}
}
