/*
 * A single seat in the scene that holds at most one athlete figure. assignAthlete moves the figure
 * onto the slot's own transform, links the figure back to the slot, records the athlete's stateID
 * and switches on the optional monitor. freeSlot undoes the bookkeeping and posts
 * "FreeSlotTriggered", and clearSelf also destroys the figure first. Occupancy and availability
 * depend only on whether athleteFigure is set. shouldLoadAthleteHere compares against the stored
 * currentAthleteId instead.
 */
using UnityEngine;

public class AthleteSlot : MonoBehaviour
{
    /// <summary>
    /// Filled lazily with this slot's own transform on the first assignAthlete call, and nothing
    /// else in this class sets it.
    /// </summary>
    private Transform seatingPosition;

    public AthleteFigure athleteFigure;
    /// <summary>
    /// Holds the seated athlete's stateID, or -1 after freeSlot. shouldLoadAthleteHere compares
    /// against this value, not against the live figure.
    /// </summary>
    public int currentAthleteId;

    public GameObject slotHighlight;
	public Animator slotHighlightAnimator;
    
    public MonitorActivation monitorActivation;

    private void Start()
    {
        // Slots start with their highlight hidden, whatever state the highlight object was saved
        // in.
        slotHighlight.SetActive(false);
    }

    public void assignAthlete(AthleteFigure figure, bool isResetting = false)
    {
        // Assign our reference to our Athlete Seating Position that we want to use as placment
        if (seatingPosition == null)
        {
            seatingPosition = transform;
        }

        // If for somereason the athlete we're trying to seat is null, quit out!
        if (figure == null)
        {
            MDebug.LogError("[AthleteSlot] Attempting to seat a null athlete! Returning...");
            return;
        }

        // Move our athlete to this slot's seat
        athleteFigure = figure;
        athleteFigure.transform.position = seatingPosition.position;

        // The second argument is the negation of isResetting, so a reset placement passes false
        // here.
        athleteFigure.setSlot(this, !isResetting);
        currentAthleteId = figure.currentAthlete.stateID;

        if(monitorActivation != null)
        {
            monitorActivation.activateMonitor(true);
        }

        // Any highlight shown before seating is turned off once the slot holds a figure.
        hideHighlight();
    }

    public bool isAthleteHere(int athleteId)
    {
        if (athleteFigure == null)
        {
            return false;
        }

        // Reads the live figure's athlete, unlike shouldLoadAthleteHere, which uses the stored id.
        if (athleteId == athleteFigure.currentAthlete.stateID)
        {
            return true;
        }

        return false;
    }

    public bool isOccupied()
    {
        if(athleteFigure == null)
        {
            return false;
        }

        return true;
    }

	/// <summary>
	/// Base rule: the slot is free whenever no figure is seated. The athlete argument is ignored
	/// here and only matters to overrides such as AthleteLaneSlot.
	/// </summary>
	public virtual bool isAvailable(Athlete athlete = null)
	{
		if(athleteFigure == null)
		{
			return true;
		}

		return false;
	}

    public bool shouldLoadAthleteHere(int athleteId)
    {
        if (currentAthleteId == athleteId)
        {
            return true;
        }

        return false;
    }

    public void clearSelf()
    {
        if (athleteFigure != null)
        {
            athleteFigure.gameObject.SetActive(false);
            // The whole figure goes, so it no longer hears the figures' notifications.
            DestroyImmediate(athleteFigure.gameObject);
        }

        // Runs after the figure is destroyed, so the free notification is posted once the figure
        // is already gone.
        freeSlot();
    }

    public void freeSlot()
    {
        athleteFigure = null;
        currentAthleteId = -1;

		        if(monitorActivation != null)
        {
            monitorActivation.activateMonitor(false);
        }

        // Posted on every call, including from clearSelf and when the slot was already empty.
        NotificationServer.instance.postNotification("FreeSlotTriggered");
    }

    public void showHighlight()
    {
        slotHighlight.SetActive(true);

		// The animator is optional; without it, only the highlight object is toggled.
		if(slotHighlightAnimator == null)
        {
            return;
        }

        slotHighlightAnimator.CrossFade("SlotFadeIn", 0.05f);
    }

    public void hideHighlight()
    {
        slotHighlight.SetActive(false);
        
		if(slotHighlightAnimator == null)
        {
            return;
        }

        slotHighlightAnimator.CrossFade("SlotFadeOut", 0.05f);
    }

    /// <summary>
    /// Returns null for an empty slot, which the upgrade sections check before touching the
    /// athlete.
    /// </summary>
    public Athlete currentAthlete()
    {
        if(athleteFigure == null)
        {
            return null;
        }

        return athleteFigure.currentAthlete;
    }
}
