using System;
using UnityEngine;

/// <summary>
/// Pops a transform: its scale swells to the given factor and returns over the duration. The popper rides on
/// the popped object.
/// </summary>
public class BoingPopper : MonoBehaviour {

	bool popping;

	/// <summary>
	/// True when a pop started; false while one is still running on that transform, or when it is inactive.
	/// </summary>
	public static bool boingPop(Transform target, float scale, float duration, Action completion) {
		if (!target.gameObject.activeInHierarchy) {
			return false;
		}
		BoingPopper popper = target.GetComponent<BoingPopper>();
		if (popper == null) {
			popper = target.gameObject.AddComponent<BoingPopper>();
		}
		if (popper.popping) {
			return false;
		}
		popper.popping = true;
		Vector3 restingScale = target.localScale;
		AnimationHelper.lerpMe(popper, duration, value => {
			// Up to the full factor at the middle, and back.
			target.localScale = restingScale * Mathf.Lerp(1, scale, 1 - Mathf.Abs(value * 2 - 1));
		}, () => {
			popper.popping = false;
			if (completion != null) {
				completion();
			}
		});
		return true;
	}
}
