using System;
using UnityEngine;

/// <summary>
/// A move-in between two poses of its object: the front pose (the view's place plus frontOffset) and the end
/// pose (the view's place). moveToFront and moveToEnd snap; goForward plays from the front to the end.
/// </summary>
public class SimpleAnimator : MonoBehaviour {

	public Vector3 frontOffset;
	public float duration = 0.5f;

	Vector3 endPosition;
	bool hasEndPosition;
	bool atFront;
	Coroutine playing;

	public void moveToFront() {
		stop();
		atFront = true;
		transform.localPosition = endPose() + frontOffset;
	}

	public void moveToEnd() {
		stop();
		atFront = false;
		transform.localPosition = endPose();
	}

	public void goForward(Action completion = null) {
		stop();
		Vector3 from = transform.localPosition;
		Vector3 to = endPose();
		atFront = false;
		bool finished = false;
		Coroutine started = AnimationHelper.lerpMe(this, duration, value => {
			transform.localPosition = Vector3.Lerp(from, to, value);
		}, () => {
			finished = true;
			playing = null;
			if (completion != null) {
				completion();
			}
		});
		// A zero duration has already finished here.
		if (!finished) {
			playing = started;
		}
	}

	public bool isAtFront() {
		return atFront;
	}

	public bool animationIsPlaying() {
		return playing != null;
	}

	// A coroutine dies with its object's deactivation: so does the animation.
	void OnDisable() {
		stop();
	}

	Vector3 endPose() {
		if (!hasEndPosition) {
			endPosition = transform.localPosition;
			hasEndPosition = true;
		}
		return endPosition;
	}

	void stop() {
		if (playing != null) {
			StopCoroutine(playing);
			playing = null;
		}
	}
}
