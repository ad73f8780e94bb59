using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the game by itself when the settings key autoTestingMode is on. It asks one of the active
/// autotest tasks of the panel on top (and of the top bar where it shows Back) to queue its steps, then runs the queue a step at a time. Waits and finger moves
/// hold the queue until they end. The finger is a point in canvas space (centred on the canvas), or
/// in the world for taps on world objects.
/// </summary>
public class AutotestController : SingletonMono<AutotestController> {

	public float secondsPerWait = 0.5f;
	public float fingerMoveDuration = 0.3f;

	Queue<Action> steps = new Queue<Action>();
	bool stepIsRunning;
	Vector2 fingerLocalPosition;
	Vector3 fingerWorldPosition;

	void Update() {
		if (stepIsRunning || !EnvironmentController.boolForKey("autoTestingMode")) {
			return;
		}
		if (steps.Count > 0) {
			steps.Dequeue()();
			return;
		}

		// Panels under the top one stay active, so only the top panel's tasks play; a panel whose top bar shows
		// Back in place of Options is left by that Back, so the bar's tasks play with it.
		PanelMover topPanel = MenuController.instance.topPanel();
		PanelUIButtonTwiddler barSettings = topPanel != null ? topPanel.GetComponent<PanelUIButtonTwiddler>() : null;
		bool withTopBar = barSettings != null && !barSettings.showOptions;
		List<AutotestTask> tasks = FindObjectsOfType<AutotestTask>().Where(task => task.isActiveAndEnabled && (task.GetComponentInParent<PanelMover>() == topPanel || withTopBar && task.GetComponentInParent<TopBar>() != null)).ToList();
		if (tasks.Count > 0) {
			AutotestTask task = tasks.PickRandom();
			task.actions.Clear();
			task.fillActionList();
			MDebug.Log("[AutotestController] " + task.name + " can do: " + string.Join(", ", task.actions.Select(action => action.label).ToArray()));
			task.queueTasks();
		}
		// A task that has nothing to do now is asked again after a wait.
		if (steps.Count == 0) {
			queueWait();
		}
	}

	public void queueTask(Action task) {
		steps.Enqueue(task);
	}

	public void queueWait() {
		steps.Enqueue(() => StartCoroutine(runStep(secondsPerWait, null, null, null)));
	}

	public void moveFingerToLocalPosition(Vector2 localPosition, Action onMove, Action onArrive, float duration) {
		Vector2 from = fingerLocalPosition;
		StartCoroutine(runStep(duration, alpha => fingerLocalPosition = Vector2.Lerp(from, localPosition, alpha), onMove, onArrive));
	}

	public void moveFingerToPosition(Vector3 worldPosition, Action onMove, Action onArrive) {
		Vector3 from = fingerWorldPosition;
		StartCoroutine(runStep(fingerMoveDuration, alpha => fingerWorldPosition = Vector3.Lerp(from, worldPosition, alpha), onMove, onArrive));
	}

	public void downFinger() {
		MDebug.Log("[AutotestController] Finger down at " + fingerWorldPosition);
	}

	/// <summary>
	/// The finger's canvas position in screen pixels, e.g. (480, 0) on a 1920x1080 canvas shown on a
	/// 1920x1080 screen gives (1440, 540).
	/// </summary>
	public Vector2 getFingerPosOnScreen() {
		Vector2 canvasSize = MenuController.instance.GetComponent<RectTransform>().sizeDelta;
		return new Vector2((fingerLocalPosition.x / canvasSize.x + 0.5f) * Screen.width, (fingerLocalPosition.y / canvasSize.y + 0.5f) * Screen.height);
	}

	/// <summary>
	/// The buttons under root that are shown and can be pressed.
	/// </summary>
	public static List<Button> currentlyAvailableButtons(GameObject root) {
		return root.GetComponentsInChildren<Button>().Where(button => button.gameObject.activeInHierarchy && button.interactable).ToList();
	}

	/// <summary>
	/// Holds the queue for duration seconds of real time, moving the finger along the way, then
	/// calls onArrive.
	/// </summary>
	IEnumerator runStep(float duration, Action<float> moveFinger, Action onMove, Action onArrive) {
		stepIsRunning = true;
		for (float elapsed = 0f; elapsed < duration; elapsed += Time.unscaledDeltaTime) {
			moveFinger?.Invoke(elapsed / duration);
			onMove?.Invoke();
			yield return null;
		}
		moveFinger?.Invoke(1f);
		stepIsRunning = false;
		onArrive?.Invoke();
	}
}
