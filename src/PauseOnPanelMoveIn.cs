/*
 * Pauses the game whenever the panel it sits on moves in.
 */
using UnityEngine;

public class PauseOnPanelMoveIn : MonoBehaviour
{
	public void panelWillMoveIn()
	{
		TimeController.instance.gamePaused = true;
	}
}
