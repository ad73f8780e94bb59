/*
 * Shows one narrative section in the editor tool in two forms. The raw form lists the IDs, the
 * display mode, the unprocessed text and each option with its link. The processed form is rendered
 * in narrativePanel after NarrativeController.processNarrative. Following an option loads its
 * destination section in place, and the start button plays the section with up to two roster
 * athletes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EditorToolNodeDisplay : MonoBehaviour
{
	public Text nodeIDLabel;
	public Text fileIDLabel;
	public Text displayModeLabel;
	public Text requiresLabel;

	NarrativeSection currentSection;

	public NarrativePanel narrativePanel;
	public NarrativeContent rawContentHolder;
	public NarrativeOptionButton[] rawOptions;
	public GameObject terminalIndicator;
	public Button playButton;

	public void reloadNodeWasPressed()
	{
		setNode(currentSection);
	}

	public void setNode(NarrativeSection theSection)
	{
		currentSection = theSection;

		if (theSection == null)
		{
			// SendMessageUpwards calls unloadNode on this object and its ancestors; the unloadNode
			// in EditorToolsMainPanel hides this display.
			SendMessageUpwards("unloadNode");
		}
		else 
		{
			nodeIDLabel.text = "SectionID: " + currentSection.sectionID;
			fileIDLabel.text = "FileID: " + currentSection.fileID;
			displayModeLabel.text = "Displays as: " + currentSection.displayMode;

			requiresLabel.text = "Requirements: none";

			rawContentHolder.content.text = currentSection.preprocessedContent();

			// One button per slot; slots beyond the section's options are blanked and hidden.
			for (int i = 0; i < rawOptions.Length; i++)
			{
                NarrativeOption thisOption = currentSection.optionAt(i);

                if (thisOption == null)
                {
                    rawOptions[i].content.text = string.Empty;
                    rawOptions[i].gameObject.SetActive(false);
                }
                else
                {
                    rawOptions[i].content.text = thisOption.preprocessedContent() + "\n[" + thisOption.preprocessedLink() + "]";
                    rawOptions[i].gameObject.SetActive(true);
                }
			}

			// match what we are seeing in the game
			NarrativeSection parsedSection = NarrativeController.processNarrative(currentSection);
			narrativePanel.setSection(parsedSection);
			narrativePanel.updatePanelContents();

			// A section with no valid options after processing is marked terminal and can't be
			// played.
			terminalIndicator.SetActive(!narrativePanel.hasValidOptions);
			playButton.interactable = narrativePanel.hasValidOptions;
		}
	}

	public void loadPlayers()
	{ 
		Athlete player1 = null;
		Athlete player2 = null;

		List<Athlete> roster = TeamController.instance.currentRoster();

		if (roster.Count == 1)
		{
			player1 = roster[0];
		}

		if (roster.Count > 1)
		{
			player1 = roster[0];
			player2 = roster[1];
		}

	}

	public void startButtonWasPressed()
	{
		// Takes the first two roster athletes, leaving either one null when the roster is shorter.
		Athlete player1 = null;
		Athlete player2 = null;

		List<Athlete> roster = TeamController.instance.currentRoster();

		if (roster.Count == 1)
		{
			player1 = roster[0];
		}

		if (roster.Count > 1)
		{
			player1 = roster[0];
			player2 = roster[1];
		}

		// Dereferences currentSection, so a section must already be loaded.
		NarrativeController.showNarrativeWithPlayers(currentSection.sectionID, currentSection.fileID,
			player1, player2);
	}

	/// <summary>
	/// Options clicked on the raw buttons are ignored. Any other option navigates to its
	/// destination section, and a destination that doesn't resolve unloads the display.
	/// </summary>
	public void handleOption(NarrativeOption theOption)
	{
		for (int i = 0; i < rawOptions.Length; i++)
		{
            if (rawOptions[i].isOption(theOption))
            {
				return;
            }
        }

		NarrativeSection theSection = NarrativeController.instance.sectionWithKey(theOption.destinationKey());
		setNode(theSection);
	}
}
