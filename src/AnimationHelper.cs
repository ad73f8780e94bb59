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

	Dictionary<AnimationCurveType, AnimationCurve> curves = new Dictionary<AnimationCurveType, AnimationCurve>();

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
		return host.StartCoroutine(lerp(duration, null, onValue, completion));
	}

	/// <summary>
	/// As lerpMe, with the value shaped by the curve (which may leave 0..1 on the way).
	/// </summary>
	public static Coroutine lerpMe(MonoBehaviour host, float duration, AnimationCurve curve, Action<float> onValue, Action completion = null) {
		return host.StartCoroutine(lerp(duration, curve, onValue, completion));
	}

	public static float lerpNoClamp(float from, float to, float t) {
		return from + (to - from) * t;
	}

	public AnimationCurve curveWithType(AnimationCurveType type) {
		AnimationCurve curve;
		if (!curves.TryGetValue(type, out curve)) {
			curve = makeCurve(type);
			curves[type] = curve;
		}
		return curve;
	}

	static AnimationCurve makeCurve(AnimationCurveType type) {
		switch (type) {
			case AnimationCurveType.popFromZeroAndReturn:
				// Overshoots to 1.2 and settles back on 1.
				return new AnimationCurve(new Keyframe(0, 0, 3, 3), new Keyframe(0.6f, 1.2f, 0, 0), new Keyframe(1, 1, 0, 0));
			case AnimationCurveType.Expo_easeInOut:
				return sampledCurve(t => t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : (2 - Mathf.Pow(2, -20 * t + 10)) / 2);
			default:
				return AnimationCurve.EaseInOut(0, 0, 1, 1);
		}
	}

	/// <summary>
	/// A curve through 21 points of the function, its tangents taken from the neighbouring points.
	/// </summary>
	static AnimationCurve sampledCurve(Func<float, float> function) {
		const int steps = 20;
		Keyframe[] keys = new Keyframe[steps + 1];
		for (int i = 0; i <= steps; i++) {
			float t = (float)i / steps;
			float before = Mathf.Max(0, t - 0.5f / steps);
			float after = Mathf.Min(1, t + 0.5f / steps);
			float tangent = (function(after) - function(before)) / (after - before);
			keys[i] = new Keyframe(t, Mathf.Clamp01(function(t)), tangent, tangent);
		}
		return new AnimationCurve(keys);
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

	static IEnumerator lerp(float duration, AnimationCurve curve, Action<float> onValue, Action completion) {
		for (float elapsed = 0; elapsed < duration; elapsed += Time.deltaTime) {
			float t = elapsed / duration;
			onValue(curve != null ? curve.Evaluate(t) : t);
			yield return null;
		}
		onValue(curve != null ? curve.Evaluate(1) : 1);
		if (completion != null) {
			completion();
		}
	}
}
