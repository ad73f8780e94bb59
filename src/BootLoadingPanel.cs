using UnityEngine;

/// <summary>
/// The loading screen shown while the game boots; closeBootUI takes it away once booting is done.
/// </summary>
public class BootLoadingPanel : MonoBehaviour {

	public static void closeBootUI() {
		foreach (BootLoadingPanel panel in FindObjectsOfType<BootLoadingPanel>()) {
			MDebug.Log("[BootLoadingPanel] Closing the boot UI");
			panel.gameObject.SetActive(false);
		}
	}
}
