/*
 * Makes a group of candidate buttons act like a radio set. Pressing one disables it and broadcasts
 * its athlete, and each listening button whose athlete differs goes back to its normal,
 * interactable state.
 */
using UnityEngine;
using SVGImporter;
using UnityEngine.UI;

public class AthleteCandidateButton : MonoBehaviour
{
    public AthleteDetail athleteDisplay;
    public SVGButton theButton;
    public Animator buttonAnimator;

    void Awake()
    {
        NotificationServer.instance.addObserver(gameObject, "ActivateAthleteCandidate", ActivateAthlete);
    }

    public void DisableButton()
    {
        buttonAnimator.SetTrigger("Disabled");

        theButton.interactable = false;
        NotificationServer.instance.postNotification("ActivateAthleteCandidate", athleteDisplay.athlete());
    }

    public void ActivateAthlete(object note)
    {
        Athlete candidate = note as Athlete;

        // The athletes are compared by reference, so a button stays disabled only if it holds the
        // same Athlete object.
        if (athleteDisplay.athlete() != candidate)
        {
            buttonAnimator.SetTrigger("Normal");

            theButton.interactable = true;
        }
    }
}
