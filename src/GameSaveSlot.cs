/*
 * One entry in a list of save slots. setupGameSlot fills it with a saved team's name and logo and
 * stores the owning GameSlotPanel and an optional completion; setupAsEmptySlot shows the empty
 * label instead. Its buttons either load the slot through GameSaveController or, after an
 * are-you-sure dialog, erase it and pass on the stored completion. A completed game hides the
 * select button and shows the completed text, unless overrideSavePanel is true, in which case the
 * slot stays selectable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;


public class GameSaveSlot : MonoBehaviour
{
	public RectTransform itemSlot;
	public Text teamName;
	public SVGImage teamLogo;
	public Button selectButton;
	public GameObject completedTextObject;
	public GameObject emptyTextLabel;

	/// <summary>
	/// setupAsEmptySlot clears owner but does not change slotNumber or completion.
	/// </summary>
	private int slotNumber;
	private Action completion;
	private GameSlotPanel owner;

	public void setupGameSlot(bool overrideSavePanel, string theTeamName, string theLogo, int gameSlot, GameSlotPanel owner, bool hasBeenCompleted = false, Action completionAction = null) {
		emptyTextLabel.SetActive(false);
		teamName.text = theTeamName;
		teamLogo.vectorGraphics = LeagueManager.instance.playerLogoWithName(theLogo);
		slotNumber = gameSlot;

		if(hasBeenCompleted && !overrideSavePanel) {
			teamName.gameObject.SetActive(true);
			selectButton.gameObject.SetActive(false);
			completedTextObject.SetActive(true);
		} else {
			teamName.gameObject.SetActive(true);
			selectButton.gameObject.SetActive(true);
			completedTextObject.SetActive(false);
		}

		this.owner = owner;

		this.completion = completionAction;
	}

	public void setupAsEmptySlot() {
		teamName.text = LocalizationController.stringForKey("menu_load_empty_slot");
		teamLogo.vectorGraphics = null;
		teamName.gameObject.SetActive(false);
		selectButton.gameObject.SetActive(false);
		emptyTextLabel.SetActive(true);
		this.owner = null;
	}

	public void loadThisGame() {
		// Setting interactable to false on the owner panel's CanvasGroup blocks further clicks on
		// it while the slot loads.
		if(owner != null && owner.panelCanvasGroup != null) {
			owner.panelCanvasGroup.interactable = false;
		}

		GameSaveController.instance.loadGame(slotNumber);
	}

	public void tryOverwriteThisGame() {
		string areYouSureText = LocalizationController.stringForKey("menu_overwrite_game_are_you_sure");
		string ok = LocalizationController.stringForKey("menu_ok");
		string cancel = LocalizationController.stringForKey("menu_cancel");
		// OK leads to overwriteThisGame and Cancel to cancelOverwrite.
		AreYouSurePanel.showAreYouSure(areYouSureText, ok, cancel, overwriteThisGame, cancelOverwrite);
	}

	/// <summary>
	/// Closes the confirmation dialog and hides both menus before erasing; the stored completion,
	/// usually the one from findFreeSaveSlot, runs once the erase has saved.
	/// </summary>
	void overwriteThisGame() {
		MenuController.popUI();
		MenuController.hideUI("OverwiteExistingGamePanel");
		MenuController.hideUI("MainMenuPanel");
		GameSaveController.instance.eraseExistingGame(slotNumber, completion);
	}

	/// <summary>
	/// Cancelling only closes the dialog; the stored completion does not run.
	/// </summary>
	void cancelOverwrite() {
		MenuController.popUI();
	}
}
