/// <summary>
/// The reading direction of the current language.
/// </summary>
public enum LocalizedLanguageDirection {
	LeftToRight,
	RightToLeft
}
