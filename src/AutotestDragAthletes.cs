/*
 * Drives a simulated finger that either presses a random button or drags an athlete in the room
 * view onto an upgrade section or a random spot. A drag runs as a chain of finger-move callbacks:
 * startDrag moves to a target, and tryPickupAthlete asks RoomController to pick up. The drop move
 * then calls updateDragAction on each step and endDrag at the end. isDragging is set at the start
 * and cleared on a failed pickup, on drop or by panelWillMoveIn, and while set it blocks new
 * actions.
 */
using UnityEngine;

public class AutotestDragAthletes : AutotestTask {
	public AutotestLootButton pickButtonTask;
	public PanelMover myPanelMover;

	Camera roomCamera;
	Vector2 canvasSize;
	bool isDragging;
	const float DragDuration = 0.4f;
	const float ChanceForDragAction = 0.5f;
	const float ChanceForRandomPickup = 0.5f;
	const float ChanceForRandomDrop = 0.25f;

	public void panelWillMoveIn() {
		isDragging = false;
	}

	public override void queueTasks() {
		if(isInteractionBlocked()){
			return;
		}
		AutotestController.instance.queueWait();

		// When Random.value is above 0.5 a drag starts, otherwise a button is pressed; waits are
		// queued on both sides.
		if(UnityEngine.Random.value > ChanceForDragAction) {
			AutotestController.instance.queueTask(startDrag);
		} else {
			AutotestController.instance.queueTask(justPickAButton);
		}
		AutotestController.instance.queueWait();
	}

	public override void fillActionList() {
		if(isInteractionBlocked()){
			return;
		}
		actions.Add(new AutotestAction("Drag Athlete", startDrag));
		actions.Add(new AutotestAction("Pick Random Button", justPickAButton));
	}

	void justPickAButton() {
		if(isInteractionBlocked()){
			return;
		}

		pickButtonTask.pickButton();
	}

	void startDrag() {
		if(isInteractionBlocked()){
			return;
		}
		// The camera and canvas size are cached on the first drag. getPositionFromWorld depends on
		// them, so it must not run before this point.
		if(roomCamera == null) {
			roomCamera = GameObject.FindGameObjectWithTag("RoomCamera").GetComponent<Camera>();
			var rt = MenuController.instance.GetComponent<RectTransform>();
			canvasSize = rt.sizeDelta;
		}
		isDragging = true;
		// Half the time the pickup aims at a random point rather than at an athlete.
		Vector2 whereToDrag = UnityEngine.Random.value < ChanceForRandomPickup ? getRandomPosition() : getAthletePosition();

		AutotestController.instance.moveFingerToLocalPosition(whereToDrag, null, () => { tryPickupAthlete(); }, 0.2f);
	}

	void tryPickupAthlete() {
		Vector2 pickupPos = AutotestController.instance.getFingerPosOnScreen();
		RoomController.instance.tryToPickupAthlete(pickupPos, true);
		// A miss clears isDragging so that later tasks are not blocked.
		if (!RoomController.instance.athleteWasPickedUp) {
			isDragging = false;
			return;
		}

		// A quarter of drops go to a random point, and the rest target an upgrade section.
		Vector2 whereToDrag = UnityEngine.Random.value < ChanceForRandomDrop ? getRandomPosition() : getDropPosition();
		AutotestController.instance.moveFingerToLocalPosition(whereToDrag, updateDragAction, endDrag, DragDuration);
	}

	void updateDragAction() {
		Vector2 dragSpot = AutotestController.instance.getFingerPosOnScreen();
		RoomController.instance.updateDraggedAthlete(dragSpot);
	}

	void endDrag() {
		RoomController.instance.dropAthlete();
		isDragging = false;
	}

	Vector2 getAthletePosition() {
		AthleteFigure[] athletes = FindObjectsOfType<AthleteFigure>();
		if(athletes == null || athletes.Length == 0) {
			return getRandomPosition();
		}

		AthleteFigure picked = athletes[UnityEngine.Random.Range(0, athletes.Length)];
		return getPositionFromWorld(picked.transform.position);
	}

	Vector2 getDropPosition() {
		UpgradeSection[] sections = FindObjectsOfType<UpgradeSection>();
		if(sections == null || sections.Length == 0) {
			return getRandomPosition();
		}
		UpgradeSection picked = sections[UnityEngine.Random.Range(0, sections.Length)];
		return getPositionFromWorld(picked.transform.position);
	}

	Vector2 getPositionFromWorld(Vector3 worldPosition) {
		Vector3 viewport = roomCamera.WorldToViewportPoint(worldPosition);
		// Maps viewport 0..1 onto canvas coordinates centred at the origin: with a 1920x1080
		// canvas, viewport (1, 1) gives (960, 540).
		Vector2 onScreenPos = new Vector2((viewport.x * canvasSize.x) - canvasSize.x * 0.5f, (viewport.y * canvasSize.y) - canvasSize.y * 0.5f);
		return onScreenPos;
	}

	Vector2 getRandomPosition() {
		float width = Screen.width / 2.0f;
		float height = Screen.height / 2.0f;
		// Returns a point within half the screen width and height of the origin.
		return new Vector3(UnityEngine.Random.Range(width, -width), UnityEngine.Random.Range(height, -height));
	}

	bool isInteractionBlocked() {
		if(isDragging) {
			return true;
		}
		if(TransitionPanel.instance.isGoingBetweenDays) {
			return true;
		}
		if(MenuController.instance.topPanel() != myPanelMover) {
			return true;
		}
		if(GameTimeManager.instance.isAlmostEndOfDay()) {
			return true;
		}
		return false;
	}
}
