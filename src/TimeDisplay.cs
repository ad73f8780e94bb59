using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The clock in the top bar: shows the game time of day each time GameTimeManager posts UpdateTimeDisplays.
/// </summary>
public class TimeDisplay : MonoBehaviour {

	public Text timeLabel;

	void OnEnable() {
		NotificationServer.instance.addObserver(gameObject, "UpdateTimeDisplays", updateTime);
	}

	void OnDisable() {
		NotificationServer.instance.removeObserver(gameObject, "UpdateTimeDisplays");
	}

	void updateTime() {
		GameTimeManager clock = GameTimeManager.instance;
		timeLabel.text = string.Format("{0}:{1:00} {2}", clock.timeToDisplay(), clock.minutesToDisplay(), clock.getMeridiem());
	}
}
