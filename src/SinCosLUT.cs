using UnityEngine;

/// <summary>
/// Sine read from a table of one turn instead of worked out each time; angles in radians, between
/// table steps the nearest step.
/// </summary>
public class SinCosLUT {

	const int steps = 4096;
	static SinCosLUT defaultInstance;
	float[] table = new float[steps];

	public static SinCosLUT GetDefaultInstance() {
		if (defaultInstance == null) {
			defaultInstance = new SinCosLUT();
		}
		return defaultInstance;
	}

	SinCosLUT() {
		for (int i = 0; i < steps; i++) {
			table[i] = Mathf.Sin(i * 2f * Mathf.PI / steps);
		}
	}

	public float Sin(float radians) {
		int index = Mathf.RoundToInt(radians * steps / (2f * Mathf.PI)) % steps;
		return table[index < 0 ? index + steps : index];
	}
}
