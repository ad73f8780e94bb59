using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, from the localization table (Resources/Localization/table: "key&lt;TAB&gt;text" lines,
/// "\n" for a line break, # comments). The table holds one language, read left to right.
/// </summary>
public class LocalizationController : SingletonMono<LocalizationController> {

	public bool languageHasBeenSet;

	Dictionary<string, string> texts = new Dictionary<string, string>();

	protected override void Awake() {
		base.Awake();
		loadTable();
	}

	/// <summary>
	/// The text for the key; a key missing from the table is logged and comes back as it is.
	/// </summary>
	public static string stringForKey(string key) {
		string text;
		if (key != null && instance.texts.TryGetValue(key, out text)) {
			return text;
		}
		MDebug.LogWarning("[LocalizationController] No text for key " + key);
		return key;
	}

	public static LocalizedLanguageDirection layoutDirection() {
		return LocalizedLanguageDirection.LeftToRight;
	}

	void loadTable() {
		TextAsset asset = Resources.Load<TextAsset>("Localization/table");
		if (asset == null) {
			MDebug.LogError("[LocalizationController] There is no localization table");
			return;
		}
		foreach (string line in asset.text.Split('\n')) {
			string row = line.TrimEnd('\r');
			int tab = row.IndexOf('\t');
			if (row.StartsWith("#") || tab <= 0) {
				continue;
			}
			texts[row.Substring(0, tab)] = row.Substring(tab + 1).Replace("\\n", "\n");
		}
		languageHasBeenSet = true;
	}
}
