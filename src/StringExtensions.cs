using System;

/// <summary>
/// Case-sensitive prefix and suffix tests that compare characters as they are, with no culture rules.
/// </summary>
public static class StringExtensions {

	public static bool StartsWithFast(this string text, string prefix) {
		return text.StartsWith(prefix, StringComparison.Ordinal);
	}

	public static bool EndsWithFast(this string text, string suffix) {
		return text.EndsWith(suffix, StringComparison.Ordinal);
	}
}
