using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small timed actions, each run as a coroutine on the host it is given, so that the host's StopCoroutine
/// (with the Coroutine returned) or StopAllCoroutines cancels it. The live instance is also a host of its own
/// for actions that outlive their caller, and it holds the named curves.
/// </summary>
public class AnimationHelper : SingletonMono<AnimationHelper> {

	public static Coroutine playOnNextFrame(MonoBehaviour host, Action action) {
		return playAfterFrames(host, 1, action);
	}

	public static Coroutine playAfterFrames(MonoBehaviour host, int frames, Action action) {
		return host.StartCoroutine(afterFrames(frames, action));
	}

	public static Coroutine playAfterDelay(MonoBehaviour host, float seconds, Action action) {
		return host.StartCoroutine(afterDelay(seconds, action));
	}

	/// <summary>
	/// Runs the action once the condition holds, checking each frame from now.
	/// </summary>
	public static Coroutine playWhenTrue(MonoBehaviour host, Func<bool> condition, Action action) {
		return host.StartCoroutine(whenTrue(condition, action));
	}

	public static Coroutine playWhenFalse(MonoBehaviour host, Func<bool> condition, Action action) {
		return host.StartCoroutine(whenTrue(() => !condition(), action));
	}

	/// <summary>
	/// Calls onValue with a value running from 0 to 1 over the duration (ending on 1, at once for a duration of
	/// 0), then the completion.
	/// </summary>
	public static Coroutine lerpMe(MonoBehaviour host, float duration, Action<float> onValue, Action completion = null) {
		return host.StartCoroutine(lerp(duration, onValue, completion));
	}

	public static float lerpNoClamp(float from, float to, float t) {
		return from + (to - from) * t;
	}

	static IEnumerator afterFrames(int frames, Action action) {
		for (int i = 0; i < frames; i++) {
			yield return null;
		}
		action();
	}

	static IEnumerator afterDelay(float seconds, Action action) {
		yield return new WaitForSeconds(seconds);
		action();
	}

	static IEnumerator whenTrue(Func<bool> condition, Action action) {
		while (!condition()) {
			yield return null;
		}
		action();
	}

	static IEnumerator lerp(float duration, Action<float> onValue, Action completion) {
		for (float elapsed = 0; elapsed < duration; elapsed += Time.deltaTime) {
			float t = elapsed / duration;
			onValue(t);
			yield return null;
		}
		onValue(1);
		if (completion != null) {
			completion();
		}
	}
}
