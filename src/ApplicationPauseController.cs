using UnityEngine;

/// <summary>
/// Once booting is done, tells the game when the application comes back from the background, with
/// ApplicationDidRefreshFromAwayNotification.
/// </summary>
public class ApplicationPauseController : MonoBehaviour {

	bool hasBooted;

	public void appDidCompleteBooting() {
		hasBooted = true;
	}

	void OnApplicationPause(bool paused) {
		if (hasBooted && !paused) {
			MDebug.Log("[ApplicationPauseController] Back from away");
			NotificationServer.instance.postNotification("ApplicationDidRefreshFromAwayNotification");
		}
	}
}
