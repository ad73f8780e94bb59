using System;
using UnityEngine;

/// <summary>
/// A curve that shapes the rolls of the stat, or of the stat grouping, that id names.
/// </summary>
[Serializable]
public class StatCurves {
	public string id;
	public AnimationCurve curve;
}
