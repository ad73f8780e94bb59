using System.Globalization;

/// <summary>
/// Number helpers: a linear remap (not clamped) and forgiving parsers that give the default when the text
/// does not parse.
/// </summary>
public static class MathfExtensions {

	public static float Map(this float value, float inMin, float inMax, float outMin, float outMax) {
		if (inMax == inMin) {
			return outMin;
		}
		return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
	}

	public static int parseInt(this string text, int defaultValue = 0) {
		if (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result)) {
			return result;
		}
		if (text != null && float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var asFloat)) {
			return (int)asFloat;
		}
		return defaultValue;
	}

	/// <summary>A number that is already one: its whole part.</summary>
	public static int parseInt(this float value, int defaultValue = 0) {
		return (int)value;
	}

	public static float parseFloat(this string text, float defaultValue = 0f) {
		if (text != null && float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var result)) {
			return result;
		}
		return defaultValue;
	}

	public static bool parseBool(this string text, bool defaultValue = false) {
		if (string.IsNullOrEmpty(text)) {
			return defaultValue;
		}
		switch (text.Trim().ToLowerInvariant()) {
			case "true": case "yes": case "1": return true;
			case "false": case "no": case "0": return false;
			default: return defaultValue;
		}
	}
}
