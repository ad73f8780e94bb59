// Plain stand-in for the Standalone File Browser package (SFB), not the package: this host shows no
// dialogs, so a folder panel opens nowhere and comes back as a dismissed one.
using UnityEngine;

namespace SFB {
	public static class StandaloneFileBrowser {
		/// <summary>The chosen folders; none, as when the player closes the panel.</summary>
		public static string[] OpenFolderPanel(string title, string directory, bool multiselect) {
			Debug.Log("[StandaloneFileBrowser] No folder panel on this host: \"" + title + "\" was dismissed");
			return new string[0];
		}
	}
}
