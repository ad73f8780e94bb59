using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves its panel in and out: a slide from hiddenOffset to the place the view gives it, over moveDuration.
/// MenuController knows a panel by its mover.
/// </summary>
public class PanelMover : MonoBehaviour {

	public string panelName;
	public Vector3 hiddenOffset = new Vector3(0, -1080, 0);
	public float moveDuration = 0.25f;

	Vector3 shownPosition;
	bool hasShownPosition;
	Coroutine moving;
	Action whenMoved;

	public bool isMoving() {
		return moving != null;
	}

	public void moveIn(Action completion) {
		move(hiddenOffset, Vector3.zero, completion);
	}

	public void moveOut(Action completion) {
		move(Vector3.zero, hiddenOffset, completion);
	}

	/// <summary>
	/// Ends a move under way at once, at its end, and runs what waited for it.
	/// </summary>
	public void finishMove() {
		if (moving == null) {
			return;
		}
		StopCoroutine(moving);
		moving = null;
		Action completion = whenMoved;
		whenMoved = null;
		if (completion != null) {
			completion();
		}
	}

	// A coroutine dies with its object's deactivation: a move cut short that way ends there.
	void OnDisable() {
		finishMove();
	}

	void move(Vector3 fromOffset, Vector3 toOffset, Action completion) {
		finishMove();
		if (!hasShownPosition) {
			shownPosition = transform.localPosition;
			hasShownPosition = true;
		}
		whenMoved = completion;
		moving = StartCoroutine(slide(fromOffset, toOffset));
	}

	IEnumerator slide(Vector3 fromOffset, Vector3 toOffset) {
		// A move takes one frame at least, so it never ends inside the call that starts it.
		float elapsed = 0;
		do {
			transform.localPosition = shownPosition + Vector3.Lerp(fromOffset, toOffset, moveDuration > 0 ? elapsed / moveDuration : 0);
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		} while (elapsed < moveDuration);
		transform.localPosition = shownPosition + toOffset;
		moving = null;
		Action completion = whenMoved;
		whenMoved = null;
		if (completion != null) {
			completion();
		}
	}
}
