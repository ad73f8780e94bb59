using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Presses one of the buttons under this object that can be pressed now, drawn at random.
/// </summary>
public class AutotestLootButton : AutotestTask {

	public override void queueTasks() {
		AutotestController.instance.queueTask(pickButton);
		AutotestController.instance.queueWait();
	}

	public void pickButton() {
		List<Button> buttons = AutotestController.currentlyAvailableButtons(gameObject);
		if (buttons.Count > 0) {
			pressButton(buttons.PickRandom());
		}
	}
}
