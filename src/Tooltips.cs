/*
 * Shows one shared tooltip for whichever object last asked, using the bottom box while the
 * tournaments panel is up and the top box otherwise. Show and Hide start coroutines that fade it
 * with SmoothDamp; one show and one hide routine are tracked at a time, and each call stops the
 * other's routine.
 */
using System.Collections;
using UnityEngine;

public class Tooltips : SingletonMono<Tooltips>
{
    [Header("UI Elements")]
    public TooltipElement topTooltip;
    public TooltipElement bottomTooltip;

    [Header("Configuration - Appear")]
    public float appearDelay;
    public float appearDuration = 0.25f;

    [Header("Configuration - Hide")]
    public float hideDelay;
    public float hideDuration = 0.125f;

    private GameObject showingTipForObject = null;

    private Coroutine showRoutine;
    private Coroutine hideRoutine;

    private float velocity;
    private TooltipElement currentTooltip;

    public void Show(string header, string desc, Color colour, GameObject associatedObject) {
        if (RoomTransition.instance.isTransitioning) {
            return;
        }

        if (MenuController.instance.panelIsMoving()) {
            return;
        }

        if (hideRoutine != null) {
            StopCoroutine(hideRoutine);
            hideRoutine = null;
        }

        bool isTournaments = MenuController.panelIsShowing("tournamentsPanel");
        if (isTournaments) {
            currentTooltip = bottomTooltip;
            topTooltip.hide();
        } else {
            currentTooltip = topTooltip;
            bottomTooltip.hide();
        }

        showingTipForObject = associatedObject;

        // A show that is already running is not restarted, so its text and colour stay as they
        // were when it started; a tooltip fully shown takes the new text and colour at once.
        if (currentTooltip.getCurrentFadeAlpha() < 1 && showRoutine == null) {
			showRoutine = StartCoroutine(appear(header, desc, colour));
        } else if (showRoutine == null) {
            currentTooltip.configure(header, desc, colour);
        }
	}

	public void Hide(GameObject context)
	{
		// A hide from any object other than the one last shown for is ignored, so leaving an old
		// target cannot close a newer tooltip.
		if(showingTipForObject == context) {
			if(showRoutine != null) {
				StopCoroutine(showRoutine);
				showRoutine = null;
			}
            
			showingTipForObject = null;

			if(currentTooltip.getCurrentFadeAlpha() > 0 && hideRoutine == null) {
				// hideRoutine first holds the delayed call and then the fade itself, so Show can
				// stop either stage; if the tooltip is fully shown, hide() waits hideDelay once
				// more.
				hideRoutine = AnimationHelper.playAfterDelay(this, hideDelay, () =>
				{
					hideRoutine = StartCoroutine(hide());
				});
			}
		}
	}

	private IEnumerator appear(string header, string message, Color color)
	{
		// A partly visible tooltip is faded down before the new text goes in; from hidden it waits
		// appearDelay in real time, unaffected by time scale.
		if(currentTooltip.getCurrentFadeAlpha()> 0) {
			while(currentTooltip.getCurrentFadeAlpha() > 0.01f) {
				currentTooltip.updateFadeAlpha(Mathf.SmoothDamp(currentTooltip.getCurrentFadeAlpha(), 0, ref velocity, hideDuration));
				yield return null;
			}
		} else {
			yield return new WaitForSecondsRealtime(appearDelay);
		}

		currentTooltip.configure(header, message, color);

		while(currentTooltip.getCurrentFadeAlpha() < 1f) {
			currentTooltip.updateFadeAlpha(Mathf.SmoothDamp(currentTooltip.getCurrentFadeAlpha(), 1, ref velocity, appearDuration));
			yield return null;
		}
		// Pins alpha at exactly 1, which Show's check and the equality test in hide() rely on.
		currentTooltip.updateFadeAlpha(1);
		showRoutine = null;
    }

    private IEnumerator hide()
    {
        if (currentTooltip.getCurrentFadeAlpha() == 1) {
            yield return new WaitForSecondsRealtime(hideDelay);
        }

        // velocity is shared with appear, and this fade stops at 0.01; hiding both boxes
        // afterwards sets alpha to exactly 0.
        while (currentTooltip.getCurrentFadeAlpha() > 0.01f) {
            currentTooltip.updateFadeAlpha(Mathf.SmoothDamp(currentTooltip.getCurrentFadeAlpha(), 0, ref velocity, hideDuration));
            yield return null;
        }

        hideRoutine = null;

        topTooltip.hide();
        bottomTooltip.hide();
    }
}
