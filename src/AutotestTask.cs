using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The auto-test's part for one screen: while it is active, the AutotestController asks it to queue
/// its steps, and it presses that screen's buttons as a player would.
/// </summary>
public class AutotestTask : MonoBehaviour {

	public List<AutotestAction> actions = new List<AutotestAction>();

	public virtual void queueTasks() {
	}

	public virtual void fillActionList() {
	}

	public void pressButtonWithName(string buttonName) {
		pressButton(AutotestController.currentlyAvailableButtons(gameObject).FirstOrDefault(button => button.name == buttonName));
	}

	public void pressButton(Button button) {
		if (button == null) {
			MDebug.LogWarning("[AutotestTask] No button to press on " + name);
			return;
		}
		MDebug.Log("[AutotestTask] Pressing " + button.name);
		button.onClick.Invoke();
	}
}
