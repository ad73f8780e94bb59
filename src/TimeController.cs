using UnityEngine;

/// <summary>
/// The game's pause: while gamePaused is set the game clock, stat ticks and training stand still.
/// </summary>
public class TimeController : SingletonMono<TimeController> {

	bool paused;

	public bool gamePaused {
		get { return paused; }
		set {
			if (paused != value) {
				MDebug.Log("[TimeController] gamePaused " + value);
			}
			paused = value;
		}
	}
}
