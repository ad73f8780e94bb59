/*
 * Cycles the game between paused, half speed and normal speed, and shows the matching label. The
 * state lives in TimeController.gamePaused and GameTimeManager.halfSpeed. Pause is checked first,
 * so it takes precedence over half speed.
 */
using UnityEngine;

public class ChangeSpeed : MonoBehaviour
{
	public GameObject pausedLabel;
	public GameObject halfSpeedLabel;
	public GameObject normalSpeedLabel;
	
    /// <summary>
    /// Syncs the labels with the current speed state each time the object is enabled.
    /// </summary>
    void OnEnable()
    {
		if (TimeController.instance.gamePaused)
		{
			pausedLabel.SetActive(true);
			halfSpeedLabel.SetActive(false);
			normalSpeedLabel.SetActive(false);
		}
		else if (GameTimeManager.instance.halfSpeed)
		{
			pausedLabel.SetActive(false);
			halfSpeedLabel.SetActive(true);
			normalSpeedLabel.SetActive(false);
		}
		else 
		{
			pausedLabel.SetActive(false);
			halfSpeedLabel.SetActive(false);
			normalSpeedLabel.SetActive(true);
		}
    }

    /// <summary>
    /// Each press moves paused to half speed, half speed to normal, and normal to paused. Leaving
    /// pause always lands on half speed, whatever the speed was before pausing.
    /// </summary>
    public void toggleGameSpeed()
    {
    	if (TimeController.instance.gamePaused)
    	{
    		TimeController.instance.gamePaused = false;
			GameTimeManager.instance.halfSpeed = true;

    		pausedLabel.SetActive(false);
			halfSpeedLabel.SetActive(true);
			normalSpeedLabel.SetActive(false);
    	}
    	else if (GameTimeManager.instance.halfSpeed)
    	{
			GameTimeManager.instance.halfSpeed = false;

    		pausedLabel.SetActive(false);
			halfSpeedLabel.SetActive(false);
			normalSpeedLabel.SetActive(true);
    	}
    	else 
    	{
    		TimeController.instance.gamePaused = true;

    		pausedLabel.SetActive(true);
			halfSpeedLabel.SetActive(false);
			normalSpeedLabel.SetActive(false);
    	}
    }
}
