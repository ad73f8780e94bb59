/*
 * Presses the options, video options and editor buttons from the main menu, then boots again with
 * the same data directory to check what carried over. The click helper sends a pointer click with
 * no event data and runs half a second of play, and label reads the first Text under a button.
 * Each reboot reuses the directory from NewDataDir, so settings saved by one boot are read by the
 * next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The options, the video options and quitting, pressed as a player presses them from the main menu.</summary>
public class OptionsTests : ErrorCollectingTests
{
	static void click(string name)
	{
		// The click goes straight to the Button's pointer handler with a null event, so no screen
		// position or raycast is involved.
		GameObject.Find(name).GetComponent<Button>().OnPointerClick(null);
		PlayerLoop.RunFor(0.5f);
	}

	/// <summary>
	/// Reads the first Text found under the named button, which holds its visible label.
	/// </summary>
	static string label(string button) => GameObject.Find(button).GetComponentInChildren<Text>().text;

	[Fact]
	public void MusicAndSoundTogglesAreKeptAcrossANewRun()
	{
		string dataDir = GameHarness.NewDataDir();
		GameHarness.BootGame(dataDir);
		click("MenuController/MainMenuPanel/Buttons/Options");
		// Both toggles start on, and one click turns each off, as the "off" labels checked
		// afterwards show.
		click("options_music");
		click("options_sound");
		Assert.Equal("Music: off", label("options_music"));

		// A second boot with the same data directory must load the toggles that the first boot
		// saved.
		GameHarness.BootGame(dataDir);
		click("MenuController/MainMenuPanel/Buttons/Options");
		Assert.Equal("Music: off", label("options_music"));
		Assert.Equal("Sound: off", label("options_sound"));
		Assert.False(SoundController.isMusicOn() || SoundController.isSoundOn());
		Assert.Empty(errors);
	}

	[Fact]
	public void AVideoSettingAppliedInThePanelIsAppliedAgainByTheBoot()
	{
		string dataDir = GameHarness.NewDataDir();
		// With vsync forced to 1 before the boot, the panel is expected to show ON.
		QualitySettings.vSyncCount = 1;
		GameHarness.BootGame(dataDir);
		click("MenuController/MainMenuPanel/Buttons/Options");
		click("options_video");
		Assert.Equal("ON", label("toggle_vsync"));
		// Apply stays disabled until a setting is changed in the panel.
		Assert.False(GameObject.Find("videooptions_apply").GetComponent<Button>().interactable);
		click("toggle_vsync");
		click("videooptions_apply");
		Assert.Equal(0, QualitySettings.vSyncCount);

		// A new run starts with the engine's own default again.
		QualitySettings.vSyncCount = 1;
		GameHarness.BootGame(dataDir);
		// The boot itself sets vsync back to the saved 0, overriding the 1 set just before it.
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.Empty(errors);
	}

	[Fact]
	public void WithTheSettingsOnAStartAfterTheEditorWasOpenedGoesToItAndAPickedNodeShowsItsProcessedText()
	{
		string dataDir = GameHarness.NewDataDir();
		// Two settings lines are appended to settings.txt in the resources copied into this data
		// directory, which turns on editor mode and the editor tools.
		System.IO.File.AppendAllText(System.IO.Path.Combine(GameHarness.CopyShippedResources(dataDir), "settings.txt"), "\nallowsEditorMode = true\neditorTools = true\n");
		// The finally block clears GAME_RESOURCES_DIR even when an assertion fails.
		try
		{
			GameHarness.BootGame(dataDir);
			MainMenuTests.startNewGame();
			MenuController.showUI("SystemPanel");
			click("EditorButton");

			// The start opens the editor on the game last loaded.
			GameHarness.BootGame(dataDir);
			Assert.Equal("editorToolsMainPanel", MenuController.instance.topPanel().panelName);
			click("LoadGameButton");
			click("Select");
			var editor = GameObject.Find("editorToolsMainPanel");
			// The file buttons open the Resources folder, then the round-25 progress file, then
			// its round_25 node.
			foreach (string button in new[] { "Resources", "game_progress_round_25.txt", "round_25" })
				editor.SendMessage("fileButtonWasPressed", button);
			Assert.Equal(" The grand final. The whole league is watching {name:t}.", GameObject.Find("MenuController/editorToolsMainPanel/NodeDisplay/RawContent").GetComponent<Text>().text);
			// The preview shows the processed text, with {name:t} replaced by the team name in
			// title case.
			Assert.Equal(" The grand final. The whole league is watching " + NarrativeController.toTitleCase(TeamController.instance.teamName()) + ".", GameObject.Find("MenuController/editorToolsMainPanel/NodeDisplay/Preview/Content").GetComponent<Text>().text);

			// Every start node the game reads is listed in the editor, under the file named as its file ID.
			var listed = new List<string>();
			editor.SendMessage("fileButtonWasPressed", "<-- BACK");
			// For each file ID, the matching .txt file is opened, every node label except the back
			// button is recorded as "file node", and the panel returns to the list.
			foreach (string file in NarrativeController.instance.allFileIDs())
			{
				editor.SendMessage("fileButtonWasPressed", file + ".txt");
				foreach (Text node in GameObject.Find("MenuController/editorToolsMainPanel/FileList").GetComponentsInChildren<Text>())
					if (node.text != "<-- BACK") listed.Add(file + " " + node.text);
				editor.SendMessage("fileButtonWasPressed", "<-- BACK");
			}
			// Both lists are sorted before comparing, so only the set of start nodes matters, not
			// the order the editor lists them in.
			var starts = NarrativeController.instance.allSections().FindAll(section => section.entryPoint).ConvertAll(section => section.fileID + " " + section.sectionID);
			starts.Sort();
			listed.Sort();
			Assert.Equal(starts, listed);
			Assert.Empty(errors);

			// Each removal logs the team's own check of its lanes, which a cleared team can't fill.
			click("ClearRosterButton");
			// The roster must be empty after the clear, even though each removal logs a lane
			// check.
			Assert.Empty(TeamController.instance.currentRoster());
		}
		finally { Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", null); }
	}
}
