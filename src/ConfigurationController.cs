using System.IO;
using UnityEngine;

/// <summary>
/// Configuration kept on the device. sandblastCachedNarrative deletes the cached narrative sheets
/// (files named "narrativesheets_…", the names the narrativeSheet command gives) under the data folder,
/// so the narrative is read again from the game's own files.
/// </summary>
public static class ConfigurationController {

	public static void sandblastCachedNarrative() {
		string folder = Application.persistentDataPath;
		if (!Directory.Exists(folder)) {
			return;
		}
		foreach (string file in Directory.GetFiles(folder, "narrativesheets_*")) {
			MDebug.Log("[ConfigurationController] Deleting cached narrative " + file);
			File.Delete(file);
		}
	}
}
