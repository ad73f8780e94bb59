/*
 * Taps a random SelectableLogo and, half the time, presses the named confirm button afterwards.
 */
using UnityEngine;

public class AutotestPickLogo : AutotestTask {
	public SelectableLogo[] logos;
	public string confirmButtonName;

	public override void queueTasks() {
		AutotestController.instance.queueTask(pickLogo);
		AutotestController.instance.queueWait();
		if(UnityEngine.Random.value < 0.5f) {
			AutotestController.instance.queueTask(pressConfirmButton);
		}
	}

	public override void fillActionList() {
		fillLists();
	}

	void pickLogo() {
		if(logos == null || logos.Length == 0) {
			// Logos are looked up in the scene when none were assigned; fillActionList refreshes
			// them as well.
			fillLists();
		}
		int logoNumber = UnityEngine.Random.Range(0, logos.Length);
		SelectableLogo logo = logos[logoNumber];
		// The finger moves to the logo's world position, and the press is then simulated by
		// lowering the finger and calling logoWasPressed directly.
		AutotestController.instance.moveFingerToPosition(logo.gameObject.transform.position, null, () => {
			AutotestController.instance.downFinger();
			logo.logoWasPressed();
		});
	}

	void fillLists() {
		logos = UnityEngine.Object.FindObjectsOfType<SelectableLogo>();
	}

	void pressConfirmButton() {
		pressButtonWithName(confirmButtonName);
	}
}
