/*
 * Lets the autotest choose among the narrative option buttons and the tap-to-continue button
 * available under this panel, either at random or by name.
 */
using System.Collections.Generic;
using UnityEngine.UI;

public class AutotestNarrativePanel : AutotestTask {
	public override void queueTasks() {
		AutotestController.instance.queueWait();
		AutotestController.instance.queueTask(pickButton);
		AutotestController.instance.queueWait();
	}

	public override void fillActionList() {
		var buttons = buttonsAvailable();
		for(int i = 0; i < buttons.Count; i++){
			string theName = buttons[i].name;
			// theName is copied on each iteration so that each action's closure presses its own
			// button.
			actions.Add(new AutotestAction("[" + theName + "]", () => { pressButtonWithName(theName); }));
		}
	}

	public void pickButton() {
		var buttons = buttonsAvailable();
		pressButton(buttons.PickRandom());
	}

	List<Button> buttonsAvailable() {
		List<Button> obtained = new List<Button>();
		var availableButtons = AutotestController.currentlyAvailableButtons(gameObject);
		for(int i = 0; i < availableButtons.Count; i++){
			var option = availableButtons[i].GetComponent<NarrativeOptionButton>();
			// Buttons without a NarrativeOptionButton are kept only when they are named
			// tapToContinue.
			if(option != null){
				obtained.Add(availableButtons[i]);
			} else if(availableButtons[i].name == "tapToContinue"){
				obtained.Add(availableButtons[i]);
			}
		}
		return obtained;
	}
}
