/*
 * Settings live in a string dictionary that is filled on first access or by an explicit load; each
 * typed getter looks the key up, logs a warning when it is missing, and parses with the invariant
 * culture, giving 0 or an empty string when the key is absent or unparsable.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's settings by key, read from Resources/settings: one "key = value" a line (keys may hold
/// spaces), # starts a comment. Values added at run time join them.
/// </summary>
public static class EnvironmentController {

	static Dictionary<string, string> values;

	static Dictionary<string, string> settings {
		get {
			if (values == null) {
				load();
			}
			return values;
		}
	}

	/// <summary>
	/// Replaces the whole dictionary, so values added at run time are dropped on reload; with no
	/// file it stays empty, not null, so the lazy getter does not retry.
	/// </summary>
	public static void load() {
		values = new Dictionary<string, string>();
		TextAsset file = Resources.Load<TextAsset>("settings");
		if (file == null) {
			MDebug.LogError("[EnvironmentController] No settings file");
			return;
		}
		foreach (string rawLine in file.text.Split('\n')) {
			string line = rawLine.Trim();
			int equals = line.IndexOf('=');
			if (line.Length == 0 || line.StartsWith("#") || equals < 0) {
				continue;
			}
			// Splits at the first equals sign, so "a b = x=y" gives key "a b", value "x=y"; a
			// repeated key keeps its last value.
			values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
		}
		MDebug.Log("[EnvironmentController] " + values.Count + " settings");
	}

	public static void addEnvironmentValueForKey(string key, string value) {
		settings[key] = value;
	}

	static string valueForKey(string key) {
		if (settings.TryGetValue(key, out var value)) {
			return value;
		}
		MDebug.LogWarning("[EnvironmentController] No setting " + key);
		return null;
	}

	public static string stringForKey(string key) {
		return valueForKey(key) ?? string.Empty;
	}

	public static int intForKey(string key) {
		return int.TryParse(valueForKey(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : 0;
	}

	public static float floatForKey(string key) {
		return float.TryParse(valueForKey(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : 0f;
	}

	public static bool boolForKey(string key) {
		return MathfExtensions.parseBool(valueForKey(key));
	}

	public static string fullVersionString() {
		return stringForKey("bundleversion");
	}
}
