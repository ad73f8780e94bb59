/*
 * Drives the stage lights from tournament notifications. After subscribing in Awake the object
 * hides itself. It is shown when the lights turn on, where the On trigger is followed by Off after
 * durationForLights seconds. Flash notifications set whether flashing loops, and the
 * end-of-tournament notice stops looping and hides it again.
 */
using UnityEngine;

public class DynamicLightsAnimator : MonoBehaviour
{
    public Animator stageLightsAnimator;

    public float durationForLights = 2f;

    private void Awake()
    {
        NotificationServer.instance.addObserver(gameObject, "TournamentLightsActivate", lightsOnTransition);
        NotificationServer.instance.addObserver(gameObject, "TournamentLightsFlash", flashLights);
        NotificationServer.instance.addObserver(gameObject, "EndOfTournamentAfterDelay", reset);

        gameObject.SetActive(false);
    }

    private void lightsOnTransition()
    {
        gameObject.SetActive(true);

        if (stageLightsAnimator == null)
        {
            return;
        }
        stageLightsAnimator.SetTrigger("On");
        AnimationHelper.playAfterDelay(this, durationForLights, () => { stageLightsAnimator.SetTrigger("Off"); });
    }

    private void flashLights(object note)
    {
        // The notification payload must be a boxed bool, or the cast throws.
        bool loop = (bool) note;
        stageLightsAnimator.SetTrigger("Flash");
        stageLightsAnimator.SetBool("LoopFlash", loop);
    }

    private void reset()
    {
        stageLightsAnimator.SetBool("LoopFlash", false);
        gameObject.SetActive(false);
    }
}
