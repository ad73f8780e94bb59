using UnityEngine;


/// <summary>
/// For use with the Team Management > Stadium screen
/// </summary>
public class StadiumScreenTextureOffset : MonoBehaviour
{

	/// <summary>
	/// Scrolls the material's main texture in a sine wave and speeds up as tournament rounds go on.
	/// </summary>
	[Header("Visuals")]
	public Material material;

	[Header("Movement")]
	public Vector2 speed = Vector3.one;
	public Vector2 magnitude = Vector3.one;

	[Header("Animation Speed Ramp up")]
	public AnimationCurve rampUpCurve;

	// private variables
	private float phase;
	private Vector2 position = Vector2.zero;
	public bool randomTweakage = true;
	/// <summary>
	/// With the default 30, round 15 feeds 0.5 into rampUpCurve, and any round from 30 on feeds 1.
	/// </summary>
	public float maxSpeedMultiplier = 2.0f,
		roundAtSpeedMax = 30;
	private SinCosLUT sinCosLUT = SinCosLUT.GetDefaultInstance();

	// Use this for initialization
	private void Start()
	{
		if (randomTweakage)
		{
			// Randomises phase and shifts speed and magnitude by up to ±10% so several screens
			// don't move in step.
			phase = Random.Range(-25f, 25f);
			speed.x += Random.Range(-speed.x * 0.1f, speed.x * 0.1f);
			speed.y += Random.Range(-speed.y * 0.1f, speed.y * 0.1f);
			magnitude.x += Random.Range(-magnitude.x * 0.1f, magnitude.x * 0.1f);
			magnitude.y += Random.Range(-magnitude.y * 0.1f, magnitude.y * 0.1f);
		}
	}

	// Update is called once per frame
	private void Update()
	{
		if (DeviceInfo.deviceQuality == DeviceInfo.QualityLevel.LOW)
		{
			// On low quality the component turns itself off for good; it does not come back if the
			// quality setting changes.
			enabled = false;
		}
		else
		{
			// if tournament paused no animation
			if (OptionsPanel.pauseForTournament == false &&
				(TournamentMatch.current == null ||
				TournamentMatch.current.isPausedByPlayer == false))
			{

				// this will run when a tournament is happening only
				if (TournamentMatch.current != null)
				{
					// The curve output lerps the phase rate from 1x to maxSpeedMultiplier; with a
					// linear curve, round 15 of 30 and max 2 give 1.5x.
					float percentageToMaxSpeed = rampUpCurve.Evaluate(Mathf.Clamp01(TournamentMatch.current.roundNum / roundAtSpeedMax));
					float tweakageMultiplier = Mathf.Lerp(1f, maxSpeedMultiplier, percentageToMaxSpeed);
					phase += Time.deltaTime * tweakageMultiplier;
				}
				// game is not on tournament play
				else
				{
					phase += Time.deltaTime;		// this is a visual effect so we can't stop at game menu
				}

				position.x = sinCosLUT.Sin(phase * speed.x) * magnitude.x;
				position.y = sinCosLUT.Sin(phase * speed.y) * magnitude.y;

				// Writes to the shared material, so every renderer using it scrolls too.
				material.SetTextureOffset("_MainTex", position);
			}
		}
	}
}
