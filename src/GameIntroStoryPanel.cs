/*
 * When the panel finishes moving in, plays a popup sound at once, then on the next frame starts
 * the intro narrative with a callback that opens TeamNameAndLogo.
 */
using UnityEngine;

public class GameIntroStoryPanel : MonoBehaviour
{
	public void panelDidMoveIn()
	{
		AnimationHelper.playOnNextFrame(this, delegate
		{
			NarrativeController.showNarrative("intro_story", "tute_intro_story", delegate
			{
				MenuController.showUI("TeamNameAndLogo");
			});
		});

		NotificationServer.instance.postNotification("PlaySoundKeyNotification", "UI_popup_normal");
	}
}
