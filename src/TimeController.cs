using UnityEngine;

/// <summary>
/// The game's pause: while gamePaused is set the game clock, stat ticks and training stand still. The game starts
/// paused, as it is on the main menu after a game is unloaded, until a screen of play unpauses it.
/// </summary>
public class TimeController : SingletonMono<TimeController> {

	bool paused = true;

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
