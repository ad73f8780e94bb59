/*
 * Keeps athlete figures in the room in step with the team roster and lets the player drag them
 * between upgrade sections. loadRoom runs once until unloadRoom resets it. It finds the room
 * camera and restores each section's saved state. Once the team controller reports ready, it
 * spawns one figure per roster athlete, seating it in whichever section claims its stateID or else
 * in the fallback section. Two notifications switch dragging on and off; while it is on, Update
 * turns mouse presses into pickup, drag and drop, each found by a raycast against its own physics
 * layer, with drag state kept in fields shared by these methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomController : SingletonMono<RoomController> {
    /// <summary>
    /// Sections that hold seated figures; every load, save, highlight and lookup loops over this
    /// list in order.
    /// </summary>
    public List<UpgradeSection> upgradeSections;
    public AthleteFigure athleteTemplate;
    [Tooltip("Name of facility to assign athletes to first")]
    public UpgradeSection automaticUpgradeToAssignTo;
    /// <summary>
    /// Figures spawned by this controller; a count of zero is what lets assignAthletesToSlots spawn
    /// a fresh set.
    /// </summary>
    private List<AthleteFigure> athleteFigures = new List<AthleteFigure>();
    private Camera theCamera;
    internal bool athleteWasPickedUp;
    /// <summary>
    /// When set, Update skips moving the held figure, so whoever picked it up must call
    /// updateDraggedAthlete itself.
    /// </summary>
    private bool testbotPickedUpAthlete;
    private AthleteFigure athletePickedUp;
    private UpgradeSection upgradeSectionSelected;
    /// <summary>
    /// True only while the pointer is over a section with a free slot for the held athlete;
    /// dropAthlete seats the figure only then.
    /// </summary>
    private bool upgradeSelectionHighlighted;
    /// <summary>
    /// Lets input run while the game is paused; cleared at the end of every drag, so it must be set
    /// again for each placement.
    /// </summary>
    public bool canFinishPlacingAthlete;
    public float timeDisplayAthleteDetails = 2.5f;


    public bool canMoveAthletes { get; private set; }

    private bool hasLoadedRoom;
    public void loadRoom() {
        // Guards against registering the observers and spawning figures twice; unloadRoom clears
        // it.
        if (!hasLoadedRoom) {
            hasLoadedRoom = true;
            theCamera = GameObject.FindGameObjectWithTag("RoomCamera").GetComponent<Camera>();
            emptyAthleteSlots();
            athleteFigures.Clear();
            for (int i = 0; i < upgradeSections.Count; i++) {
                upgradeSections[i].loadState();
            }
            NotificationServer.instance.addObserver(this.gameObject, "StartMovingAthletes", () => { canMoveAthletes = true; });
            NotificationServer.instance.addObserver(this.gameObject, "StopMovingAthletes", () => { canMoveAthletes = false; });
            // Spawning waits until the team controller is ready, since the roster is read from it.
            AnimationHelper.playWhenTrue(this, () => TeamController.instance.isReady, loadInAthletes);
        }
    }

    private void loadInAthletes() {
        var roster = TeamController.instance.currentRoster();
        for (int i = 0; i < roster.Count; i++) {
            bool wasAssignedToUpgrade = false;
            var figure = Instantiate(RoomController.instance.athleteTemplate, Vector3.zero, Quaternion.identity, this.transform);
            figure.setAthlete(roster[i]);
            athleteFigures.Add(figure);
            for (int j = 0; j < upgradeSections.Count; j++) {
                // The inner loop does not stop at the first match, so each section claiming the
                // stateID seats the same figure; this path passes true, while the other seating
                // paths pass false.
                if (upgradeSections[j].shouldLoadAthleteIntoSection(roster[i].stateID)) {
                    upgradeSections[j].seatAthlete(figure, true);
                    wasAssignedToUpgrade = true;
                }
            }
            if (!wasAssignedToUpgrade) {
                automaticUpgradeToAssignTo.seatAthlete(figure, true);
            }
        }
    }

    public void unloadRoom() {
        emptyAthleteSlots();
        cleanupAthleteDragState();
        athleteFigures.Clear();
        NotificationServer.instance.removeObserver(this.gameObject, "StartMovingAthletes");
        NotificationServer.instance.removeObserver(this.gameObject, "StopMovingAthletes");
        hasLoadedRoom = false;
    }

    public void assignAthletesToSlots() {
        var roster = TeamController.instance.currentRoster();
        // Runs only when no figures exist yet and the roster is not empty, so calling it again
        // after figures are spawned does nothing.
        if (athleteFigures.Count == 0 && roster.Count > 0) {
            emptyAthleteSlots();
            for (int i = 0; i < roster.Count; i++) {
                bool wasAssignedToUpgrade = false;
                var figure = Instantiate(RoomController.instance.athleteTemplate, Vector3.zero, Quaternion.identity, this.transform);
                figure.setAthlete(roster[i]);
                athleteFigures.Add(figure);
                for (int j = 0; j < upgradeSections.Count; j++) {
                    if (upgradeSections[j].shouldLoadAthleteIntoSection(roster[i].stateID)) {
                        upgradeSections[j].seatAthlete(figure, false);
                        wasAssignedToUpgrade = true;
                    }
                }
                if (!wasAssignedToUpgrade) {
                    automaticUpgradeToAssignTo.seatAthlete(figure, false);
                }
            }
        }
    }

    public void returnAthletesToCouch() {
        for (int i = 0; i < upgradeSections.Count; i++) {
            // Every section's slots are freed before any figure is reseated in the fallback
            // section.
            upgradeSections[i].freeUpSlots();
        }
        // Destroyed figures compare equal to null under Unity's object equality, so they are
        // dropped before being reseated.
        athleteFigures.RemoveAll(athleteFigure => athleteFigure == null);
        for (int j = 0; j < athleteFigures.Count; j++) {
            var athleteFigure = athleteFigures[j];
            automaticUpgradeToAssignTo.seatAthlete(athleteFigure, true);
        }
        cleanupAthleteDragState();
        AthleteDisplayAnimator.ClearSelectedAthleteDisplay();
    }

    public void assignNewAthlete(Athlete athlete) {
        // The duplicate check looks at sections, not athleteFigures, so an athlete already seated
        // anywhere gets no second figure.
        if(isAthleteAlreadySomewhere(athlete.stateID)) return;
        var newFigure = Instantiate(RoomController.instance.athleteTemplate, Vector3.zero, Quaternion.identity, this.transform);
        newFigure.setAthlete(athlete);
        athleteFigures.Add(newFigure);
        automaticUpgradeToAssignTo.seatAthlete(newFigure, false); 
    }


    public void saveRoom() {
        for (int i = 0; i < upgradeSections.Count; i++) {
            upgradeSections[i].saveState();
        }
    }

    public bool isAthleteAlreadySomewhere(int athleteId) {
        for (int i = 0; i < upgradeSections.Count; i++) {
            if(upgradeSections[i].isAthleteInThisSection(athleteId))
                return true;
        }

        return false;
    }

    public void emptyAthleteSlots() {
        for (int i = 0; i < upgradeSections.Count; i++) {
            upgradeSections[i].emptyAthleteSlots();
        }
    }

    public void removeAthlete(Athlete athlete) {
        for (int i = 0; i < athleteFigures.Count; i++) {
            // Matched by stateID; the figure leaves the list, and afterwards any section holding
            // that athlete drops it.
            if (athlete.stateID == athleteFigures[i].currentAthlete.stateID) {
                athleteFigures.Remove(athleteFigures[i]);
            }
        }

        for (int i = 0; i < upgradeSections.Count; i++)
        {
            if (upgradeSections[i].isAthleteInThisSection(athlete.stateID))
            {
                upgradeSections[i].removeAthleteFromSection(athlete.stateID);
            }
        }
    }

    public AthleteFigure getAthleteFigure(int stateID) {
        for (int i = 0; i < athleteFigures.Count; i++) {
            // Returns the first figure whose athlete has this stateID, or null if none does.
            if (stateID == athleteFigures[i].currentAthlete.stateID)
                return athleteFigures[i];
        }
        return null;
    }

    private void Update() {
        if (canMoveAthletes) {
            // While paused, input is ignored unless canFinishPlacingAthlete lets the current
            // placement finish.
            if (TimeController.instance.gamePaused && !canFinishPlacingAthlete) {
                return;
            }
            Vector3 screenPosition = Input.mousePosition;
            // Order within a frame: a press tries a pickup, a release drops whatever is held, and
            // a figure still held follows the mouse.
            if (Input.GetMouseButtonDown(0)) {
                tryToPickupAthlete(screenPosition);
            }
            if (Input.GetMouseButtonUp(0)) {
                if (athleteWasPickedUp) {
                    dropAthlete();
                }
            }
            if (athleteWasPickedUp && !testbotPickedUpAthlete) {
                updateDraggedAthlete(screenPosition);
            }
        }
    }

    public void tryToPickupAthlete(Vector3 pos, bool testbotPickedUp=false) {
        // The flag is written before the held check, so a call while a figure is already held
        // still changes whether Update drags it.
        testbotPickedUpAthlete = testbotPickedUp;
        if (athleteWasPickedUp) {
            return;
        }
        RaycastHit hit;
        Ray ray = theCamera.ScreenPointToRay(pos);
        // Only colliders on layer 8 within 100 units are tested, and a hit counts only if its tag
        // is Athlete.
        int mask = 1 << 8;
        if (Physics.Raycast(ray, out hit, 100f, mask)) {
            if (hit.transform.tag == "Athlete") {
                athletePickedUp = hit.transform.GetComponent<AthleteFigure>();
                athletePickedUp.pickup();
                athleteWasPickedUp = true;
            }
        }
    }

    public void updateDraggedAthlete(Vector3 pos) {
        RaycastHit hit;
        Ray ray = theCamera.ScreenPointToRay(pos);
        // Rays test layer 13 for the point to move to; if the ray misses, the figure stays put but
        // section highlighting still updates.
        int mask = 1 << 13;
        if (Physics.Raycast(ray, out hit, 100f, mask)) {
            Vector3 moveTo = hit.point;
            // Shifts the target point along x by the figure's own offset before moving it.
            moveTo.x += athletePickedUp.draggingOffset;
            athletePickedUp.updatePosition(moveTo);
        }
        lookForNewAthleteLocation(pos);
    }

    public void dropAthlete() {
        // The figure is seated only when a section is highlighted, non-null and still has a slot
        // for this athlete; every other case sends it back to its previous slot.
        if (upgradeSelectionHighlighted) {
            if (upgradeSectionSelected == null) {
                athletePickedUp.moveBackToPreviousSlot();
            } else if (upgradeSectionSelected.slotAvailable(athletePickedUp.currentAthlete)) {
                if (athletePickedUp != null) {
                    upgradeSectionSelected.seatAthlete(athletePickedUp, false);
                } else {
                    MDebug.LogError("[RoomController] The athlete we had picked up was null!", null);
                }
            } else {
                athletePickedUp.moveBackToPreviousSlot();
            }
        } else {
            athletePickedUp.moveBackToPreviousSlot();
        }
        // Drag state is cleared and all highlights switched off whatever the outcome.
        cleanupAthleteDragState();
        for(int i = 0; i < upgradeSections.Count; i++) {
            upgradeSections[i].turnOffHighlights();
        }
    }

    private void cleanupAthleteDragState() {
        athleteWasPickedUp = false;
        athletePickedUp = null;
        canFinishPlacingAthlete = false;
    }

    private void lookForNewAthleteLocation(Vector3 pos) {
        RaycastHit hit;
        Ray ray = theCamera.ScreenPointToRay(pos);
        // Rays test layer 9; a hit counts as a target only if that object carries an
        // UpgradeSection.
        int mask = 1 << 9;
        if (Physics.Raycast(ray, out hit, 100f, mask)) {
            upgradeSectionSelected = hit.transform.GetComponent<UpgradeSection>();
            // A layer 9 hit without that component clears the highlighted flag and returns without
            // touching any highlights.
            if (upgradeSectionSelected == null) {
                upgradeSelectionHighlighted = false;
                return;
            }
            if (upgradeSectionSelected != null) {
                if (upgradeSectionSelected.slotAvailable(athletePickedUp.currentAthlete)) {
                    // Every other section's highlight is switched off so only the selected one
                    // shows its next free slot.
                    for (int i = 0; i < upgradeSections.Count; i++) {
                        if (upgradeSections[i] == upgradeSectionSelected)
                            continue;
                        upgradeSections[i].turnOffHighlights();
                    }
                    upgradeSelectionHighlighted = true;
                    upgradeSectionSelected.highlightNextAvailableSlot(athletePickedUp.currentAthlete);
                } else {
                    upgradeSelectionHighlighted = false;
                    for (int i = 0; i < upgradeSections.Count; i++) {
                        upgradeSections[i].turnOffHighlights();
                    }
                    // A full section is forgotten, so a drop now sends the figure back.
                    upgradeSectionSelected = null;
                }
            }
        } else {
            // Missing every section clears the selection and all highlights.
            upgradeSelectionHighlighted = false;
            upgradeSectionSelected = null;
            for (int i = 0; i < upgradeSections.Count; i++) {
                upgradeSections[i].turnOffHighlights();
            }
        }
    }
}
