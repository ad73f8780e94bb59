/*
 * Fades a full-screen canvas group to black and back. fadeToBlack raises alpha from 0 to 1;
 * fadeToClear blocks input, lowers alpha, then calls completion. isGoingBetweenDays stays true
 * while the panel is visible or blocking.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransitionPanel : SingletonMono<TransitionPanel>{
  public CanvasGroup fadeCanvasGroup;

  [Header("Fade Time")]
  public float fadeToBlackTime = 2;
  public float fadeToClearTime = 1.5f;

  public bool isGoingBetweenDays{
    get{
      return fadeCanvasGroup.alpha > 0 || fadeCanvasGroup.blocksRaycasts == true; 
    }
  }
  protected override void Awake(){
    fadeCanvasGroup.alpha = 0;
    fadeCanvasGroup.blocksRaycasts = false;
    base.Awake();
  }
  
  public void fadeToBlack(){
    MDebug.LogRed("[TransitionPanel] fading to black - starting");
    AnimationHelper.lerpMe(this, fadeToBlackTime, (alpha) => {
      fadeCanvasGroup.alpha = alpha; 
    }, () => {
      MDebug.LogRed("[TransitionPanel] fading to black - complete!");
    });
  }

  public void fadeToClear(System.Action completion){
    // Stops coroutines running on this panel before the new fade starts.
    StopAllCoroutines();
    fadeCanvasGroup.blocksRaycasts = true;
    MDebug.LogBlue("[TransitionPanel] fading up again - starting");
    AnimationHelper.lerpMe(this, fadeToClearTime, (alpha) => {
      fadeCanvasGroup.alpha = 1 - alpha; 
    }, () => {
      fadeCanvasGroup.alpha = 0;
      completion();
      MDebug.LogBlue("[TransitionPanel] fading up again - complete!");
      // Raycasts stay blocked until the frame after completion has run.
      AnimationHelper.playOnNextFrame(this, () => {
        fadeCanvasGroup.blocksRaycasts = false;
      });
    });
  }
}
