/*
 * Drives one draggable athlete token: it shows the athlete's portrait, wellbeing and distress bars
 * and headspace figure, and switches a canvas Animator between default, detail-reveal and
 * detail-hide clips. NotificationServer observers open or close the detail panel and refresh the
 * bars. A drag starts with pickup, which frees the current slot, and ends with setSlot;
 * moveBackToPreviousSlot instead asks lastSlot to take the figure back. isPickedUp is shared with
 * the delayed hide callback, so a panel is not hidden while the figure is held again.
 */
using UnityEngine;
using UnityEngine.UI;

public class AthleteFigure : MonoBehaviour {

    public Athlete currentAthlete;

    public AthletePortraitCardDisplay portraitCard;
    public Transform statDisplayParent;
    public Transform statusDisplayParent;

    public Animator canvasAnimator;
    public Text nameLabel;
    public Text headspaceAmount;
    public BasicFillImageRectangle wellbeingBar;
    public BasicFillImageRectangle distressBar;
    /// <summary>
    /// Set only by setSlot; pickup and moveBackToPreviousSlot dereference it, so setSlot must have
    /// run first.
    /// </summary>
    public AthleteSlot lastSlot { get; private set; }
    /// <summary>
    /// True from pickup until the next setSlot.
    /// </summary>
    private bool isPickedUp;
    public float draggingOffset = 0.5f;

    void Awake() {
        NotificationServer.instance.addObserver(gameObject, "DisplayAthleteFigureHeadSpace", displayDetails);
        NotificationServer.instance.addObserver(gameObject, "CloseAthleteFigureHeadSpace", closeDetails);
        NotificationServer.instance.addObserver(gameObject, "UpdateTeamTrainingStatsUINotification", statNotificationUpdateHeadspaceBars);
        isPickedUp = false;
    }

    void OnEnable() {
        // Bars restart empty on every enable; setAthlete or a stats notification then fills them
        // to the athlete's real values.
        setStatBar(wellbeingBar, 0, 0.05f);
        setStatBar(distressBar, 0, 0.05f);
    }

    public void setAthlete(Athlete athlete) {
        // Execution continues after the log: the null is stored and passed to the portrait card,
        // and updateHeadspaceBars then returns early.
        if (athlete == null) { MDebug.LogError("[AthleteFigure] We are setting an null athlete on the athlete figure"); }

        currentAthlete = athlete;
        portraitCard.setPortrait(athlete);

        updateHeadspaceBars();
    }

    public void updatePosition(Vector3 newPos) {
        // Only x and z are taken from newPos; the figure keeps its own local height.
        Vector3 localPos = transform.localPosition;
        localPos.x = newPos.x;
        localPos.z = newPos.z;
        transform.localPosition = localPos;
    }

    public void pickup() {
        tryPlayAthleteMoveSound("UI_training_athlete_grab");
        NotificationServer.instance.postNotification("TrainingAthletePickedUp", currentAthlete);
        NotificationServer.instance.postNotification("CloseAthleteFigureHeadSpace");
        NotificationServer.instance.postNotification("resetTeamSummaryToggle");
        // The slot is freed at grab time, so a dragged athlete holds no slot, but lastSlot still
        // points at it for moveBackToPreviousSlot.
        lastSlot.freeSlot();

        //Play the slide out animation after the pickup animation plays
        AnimationHelper.playAfterDelay(this, 0.15f, () => {
            canvasAnimator.CrossFade("AthleteTenplate_DetailReveal", 0.05f);
        });
        
        isPickedUp = true;
    }

    public void setSlot(AthleteSlot slot, bool playSound = true) {
        StopAllCoroutines();

        lastSlot = slot;
        if (playSound) { tryPlayAthleteMoveSound("UI_training_athlete_dropped"); }

        // If the reveal clip is playing on layer 0, the panels are hidden after a delay; otherwise
        // the figure crossfades straight to the default clip.
        var clips = canvasAnimator.GetCurrentAnimatorClipInfo(0);
        if (clips.Length > 0 && clips[0].clip.name == "AthleteTenplate_DetailReveal") {
            hideDetailPanels();
        } else {
            canvasAnimator.CrossFade("AthleteTenplate_Default", 0.05f); 
        }

        isPickedUp = false;
    }

    private void hideDetailPanels() {
        // The callback re-checks at fire time: it does nothing if the default clip is already
        // playing or the figure was picked up again meanwhile, and posts HideHomeBaseAthleteDetail
        // only when it actually hides.
        AnimationHelper.playAfterDelay(this, RoomController.instance.timeDisplayAthleteDetails, () => {
            var clips = canvasAnimator.GetCurrentAnimatorClipInfo(0);
            if (clips.Length > 0 && clips[0].clip.name != "AthleteTenplate_Default" && isPickedUp == false) {
                canvasAnimator.CrossFade("AthleteTenplate_DetailHide", 0.05f);
                NotificationServer.instance.postNotification("HideHomeBaseAthleteDetail", currentAthlete);
            }
        });
    }

    public void moveBackToPreviousSlot() {
        tryPlayAthleteMoveSound("UI_training_athlete_reset");

        //That athlete can't be null while we are trying to move back to the previous slot.
        lastSlot.assignAthlete(this, true);
    }

    /// <summary>
    /// Parameterless wrapper so the observer can call updateHeadspaceBars with its default 0.25 s
    /// lerp.
    /// </summary>
    private void statNotificationUpdateHeadspaceBars() {
        updateHeadspaceBars();
    }

    public void updateHeadspaceBars(float lerpTime = 0.25f) {
        if (currentAthlete == null) { return; }

        setStatBar(wellbeingBar, currentAthlete.percentageValueForStat("wellbeing"), lerpTime);
        setStatBar(distressBar, currentAthlete.percentageValueForStat("distress"), lerpTime);
        // The text uses the raw headspace statValue, while the bars use percentage values.
        headspaceAmount.text = TeamSummaryPanel.posNegStatString(currentAthlete.getStats().itemWithKey("headspace").statValue);
    }

    private void setStatBar(BasicFillImageRectangle theBar, float perc, float lerpTime) {
        // Unassigned bar references are skipped.
        if (theBar == null) { return; }
        theBar.setFillValue(perc, lerpTime);
    }

    private void tryPlayAthleteMoveSound(string key) {
        // While athletes cannot be moved, the move happens without sound.
        if (RoomController.instance.canMoveAthletes) {
            NotificationServer.instance.postNotification("PlaySoundKeyNotification", key);
        }
    }

    /// <summary>
    /// Toggles per athlete: a note for this athlete reveals a closed panel and hides an open one,
    /// and a note for another athlete hides this panel if it is open. Example: figure A open, note
    /// for B gives a hide.
    /// </summary>
    void displayDetails(object note) {
        if (!canvasAnimator.isActiveAndEnabled) { return; }
        Athlete athlete = note as Athlete;
        if (currentAthlete == athlete && !isDetailPanelRevealed()) {
            canvasAnimator.CrossFade("AthleteTenplate_DetailReveal", 0.05f);
            
        } else if (currentAthlete == null || isDetailPanelRevealed()) {
            canvasAnimator.CrossFade("AthleteTenplate_DetailHide", 0.05f);
        }
    }

    void closeDetails() {
        if (!canvasAnimator.isActiveAndEnabled) { return; }

        if (currentAthlete == null || isDetailPanelRevealed()) {
            canvasAnimator.CrossFade("AthleteTenplate_DetailHide", 0.05f);
        }
    }

    /// <summary>
    /// Only the first current clip on layer 0 is checked.
    /// </summary>
    bool isDetailPanelRevealed() {
        var clips = canvasAnimator.GetCurrentAnimatorClipInfo(0);
        if (clips == null || clips.Length == 0) { return false; }

        if (clips.Length > 0 && clips[0].clip.name == "AthleteTenplate_DetailReveal") {
            return true;
        }
        return false;
    }
}
