/*
 * Pause menu built from PanelBuilder buttons. On first move-in it finds the music and sound labels
 * and the quit buttons by key; on every move-in it refreshes those labels, pauses the game and
 * raises the static pauseForTournament flag. Resume, in-game close, move-out and a confirmed exit
 * all clear both pause flags. Update enables or disables the quit buttons when a tournament match
 * starts or ends, and exit and quit go through an ok/cancel confirmation.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionsPanel : PanelBuilder
{
	public GameObject editorModeButton;

	public static bool pauseForTournament = false;

	private Text musicButtonLabel;
	private Text soundButtonLabel;

	/// <summary>
	/// Buttons are built once per panel instance; later move-ins reuse the labels and quit buttons
	/// found then.
	/// </summary>
	private bool hasSetupButtons;
	List<Button> quitButtons = new List<Button>();
	/// <summary>
	/// Match state seen at the last quit-button refresh; Update refreshes only when it changes.
	/// </summary>
	bool isMatchInProgressLastFrame;

	private string musicOnLocKey = "menu_music_on";
	private string musicOffLocKey = "menu_music_off";
	private string soundOnLocKey = "menu_sound_on";
	private string soundOffLocKey = "menu_sound_off";

	private string urlConfigKey = "report a bug url";

	public void panelWillMoveIn()
	{
		if (!hasSetupButtons)
		{
			createButtons();
			quitButtons.Clear();
			for (int i = 0; i < builtButtons.Count; i++)
			{
				ButtonKeyHolder keyHolder = builtButtons[i].GetComponent<ButtonKeyHolder>();
				if (keyHolder.buttonKey == "options_music")
				{
					musicButtonLabel = builtButtons[i].GetComponentInChildren<Text>();
				}
			
				if (keyHolder.buttonKey == "options_sound")
				{
					soundButtonLabel = builtButtons[i].GetComponentInChildren<Text>();
				}
				
				if (keyHolder.buttonKey == "options_quit" || keyHolder.buttonKey == "options_exitgame")
				{
					quitButtons.Add(builtButtons[i]);
				}
			}
			hasSetupButtons = true;
		}
		updateQuitButtons();
		updateMusicDisplay();
		updateSoundDisplay();

		if (!DemoController.instance.isDemoVersion)
		{
			// In the demo version the editor button keeps whatever active state it already has.
			editorModeButton.SetActive(PlaytimeController.canEnableEditTool());
		}
		TimeController.instance.gamePaused = true;
		pauseForTournament = true;
	}

	void Update()
	{
		if (isMatchInProgressLastFrame != TournamentMatch.inProgress)
		{
			updateQuitButtons();
		}
	}

	void updateQuitButtons()
	{
		for (int i = 0; i < quitButtons.Count; i++)
		{
			// Quitting is blocked while a tournament match is in progress.
			quitButtons[i].interactable = !TournamentMatch.inProgress;
		}
		isMatchInProgressLastFrame = TournamentMatch.inProgress;
	}

	public void otherGamesWasPressed()
	{
	}

	private void updateMusicDisplay()
	{
		if (SoundController.isMusicOn())
		{
			musicButtonLabel.text = LocalizationController.stringForKey(musicOnLocKey);
		}
		else
		{
			musicButtonLabel.text = LocalizationController.stringForKey(musicOffLocKey);
		}
	}

	private void updateSoundDisplay()
	{
		if (SoundController.isSoundOn())
		{
			soundButtonLabel.text = LocalizationController.stringForKey(soundOnLocKey);
		}
		else
		{
			soundButtonLabel.text = LocalizationController.stringForKey(soundOffLocKey);
		}
	}
	
	
	public void toggleMusic()
	{
		SoundController.toggleMusic();
		updateMusicDisplay();
	}
	
	public void toggleSound()
	{
		SoundController.toggleSound();
		updateSoundDisplay();
	}
	
	public void restoreButtonWasPressed()
	{
	}
	
	public void showCreditsWasPressed()
	{
		MenuController.showUI("CreditsPanel");
	}
	
	public void showVideoOptionsWasPRessed()
	{
		MenuController.showUI("VideoOptionsPanel");
	}
	
	public void editorModeButtonWasPressed()
	{
		PlaytimeController.startEditorTool();
	}
	
	private void restoreComplete(bool success)
	{
	}

	public void reportBugWasPressed()
	{
		//check autotests
		bool isAutoTesting = EnvironmentController.boolForKey("autoTestingMode");
		if (isAutoTesting)
		{
			return;
		}

		string version = EnvironmentController.stringForKey("bundleversion");
		var baseURL = EnvironmentController.stringForKey(urlConfigKey);
		// The configured template has <1> replaced by the bundle version, and <2> and <3> by the
		// Base64 of the UTF-8 operating system and device model strings.
		baseURL = baseURL.Replace("<1>", version);
		baseURL = baseURL.Replace("<2>", Convert.ToBase64String(Encoding.UTF8.GetBytes(SystemInfo.operatingSystem)));
		baseURL = baseURL.Replace("<3>", Convert.ToBase64String(Encoding.UTF8.GetBytes(SystemInfo.deviceModel)));
		Application.OpenURL(baseURL);
	}
	
	public void resumeWasPressed()
	{
		MenuController.popUI();
		clearPauseFlags();
	}
	
	public void exitWasPressed()
    {
		// On confirm, state is saved only when no match is in progress, but the game is always
		// unloaded, both thinking music loops stopped, tutorial events killed, pause flags cleared
		// and the menu cleared to main.
		Action okWasPressed = () => {

			//try to save, and unload no matter what
			if (TournamentMatch.inProgress == false)
			{
				GameSaveController.instance.saveState();
				GameStateController.save();
				MDebug.LogOrange("[OptionsPanel] attempted to save on exit when current match is not in progress so yay");
			}
			else
			{
				MDebug.LogPurple("[OptionsPanel] attempted to save on exit when current match is in progress so don't do that");
			}
			
			GameSaveController.instance.unloadGame();

			//fix loading loop when leaving the game
			SoundController.stopLoopingEvent("MUSIC_thinking_normal");
			SoundController.stopLoopingEvent("MUSIC_thinking_crucial");

			TutorialNarrativeController.instance.killTutorialEvents();
			
			clearPauseFlags();
			MenuController.clearToMain();
        };
        Action nopeWasPressed = () => {
            MenuController.popUI();
        };
    
		AreYouSurePanel.showOkCancel(LocalizationController.stringForKey("exit_game_check"), okWasPressed, nopeWasPressed);
	}

	void panelWillMoveOut()
	{
		clearPauseFlags();
	}

	public void quitToDesktopWasPressed()
	{
        //check autotests
        bool isAutoTesting = EnvironmentController.boolForKey("autoTestingMode");
        if (isAutoTesting)
        {
            return;
        }
        // State is saved before the confirmation is shown, so cancelling still leaves a save.
        GameSaveController.instance.saveState();

        Action okWasPressed = () => {
            Application.Quit();
        };
        Action nopeWasPressed = () => {
            MenuController.popUI();
        };

        AreYouSurePanel.showOkCancel(LocalizationController.stringForKey("exit_desktop_check"), okWasPressed, nopeWasPressed);
	}

	public void inGameCloseButtonPressed()
	{
		MenuController.popUI();
		clearPauseFlags();
	}

	private void clearPauseFlags()
	{
		TimeController.instance.gamePaused = false;
		OptionsPanel.pauseForTournament = false;
	}
}
