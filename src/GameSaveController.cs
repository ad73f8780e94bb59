/*
 * Tracks the active numbered save slot and moves games into and out of it. Each slot's index lives
 * in game-wide GameStateController keys with the prefix "GameSave_N_": GameSaved, TeamName,
 * TeamLogo, and State, which marks a finished game. totalSaveSlots is read from the maxSaveSlots
 * environment value only when BootstrapDidCompleteNotification arrives, so slot scans find nothing
 * before then. createNewSave, completeGame and isGameCompleted act on whichever saveSlot was last
 * set, usually by findFreeSaveSlot or loadGame. Loading a slot goes through doLoadGame, which
 * posts LoadGameStart and LoadGame and records the slot in PlayerPrefs.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameSaveController : SingletonMono<GameSaveController>, IBootable {
	/// <summary>
	/// Slot numbers are 1-based, running from 1 to totalSaveSlots.
	/// </summary>
	private int saveSlot = 1;
	public int totalSaveSlots{ get; private set; }
	public bool isCreatingANewGame{ get; private set; }
	public bool isGameSaveLoaded{ get; private set; }

	public void bootstrap(System.Action completion) {
		isCreatingANewGame = false;
		isGameSaveLoaded = false;

		// Reading the slot count waits for this notification, and loadState then removes the
		// observer so it runs only once; completion is called right away and does not wait for it.
		NotificationServer.instance.addObserver(this.gameObject, "BootstrapDidCompleteNotification", loadState);
		completion();
	}

	public bool shouldCallBootstrapDidComplete() {
		return false;
	}

	public void bootstrapDidComplete(System.Action completion) {
	}

	private void loadState() {
		totalSaveSlots = EnvironmentController.intForKey("maxSaveSlots");

		NotificationServer.instance.removeObserver(this.gameObject, "BootstrapDidCompleteNotification");
	}

	public void saveState() {
		//Don't save the game if we're in a player match
		if(TournamentMatch.isPlayerMatchInProgress) {
			return;
		}

		if(DemoController.instance.isDemoVersion) {
			return;
		}

		NotificationServer.instance.postNotification("SaveState");
		GameStateController.save();
	}

	void OnApplicationQuit()
	{
		if(MenuController.panelIsShowing("MainMenuPanel"))
		{
			return;
		}

		saveState();
    }

	/// <summary>
	/// Scans slots from 1 upward and stops at the first one without a GameSaved flag, leaving
	/// saveSlot on it. With 3 slots and only 1 and 2 saved, saveSlot ends at 3 and completion runs
	/// at once. If all 3 are saved, saveSlot stays at 3 and the overwrite panel receives completion
	/// instead. If totalSaveSlots is 0, the loop never runs, saveSlot stays 1 and completion runs.
	/// </summary>
	public void findFreeSaveSlot(System.Action completion = null) {
		saveSlot = 1;
		bool hasMaxedOutSlots = false;
		for (int i = 0; i < totalSaveSlots; i++) {
			saveSlot = i + 1;
			string keyPrefix = getSaveKeyPrefix(saveSlot);
			bool saveGameFound = GameStateController.gameWideBoolForKey(keyPrefix + "GameSaved", false);

			if(!saveGameFound) {
				break;
			}

			//On our last save game slot, and it's full
			if(saveSlot >= totalSaveSlots) {
				hasMaxedOutSlots = true;
			}
		}

		if(hasMaxedOutSlots) {
			Dictionary<string, object> configDict = new Dictionary<string, object>();
			configDict["completion"] = completion;
			MenuController.showUI("OverwiteExistingGamePanel", configDict);
		} else {
			if(completion != null)
				completion ();
		}
	}

	public void createNewSave(System.Action completion) {
		MDebug.LogRed(string.Format("[GameSaveController] Creating new save at slot number [{0}]", saveSlot));

		// Inside the deferred step the slot is wiped and marked loaded, and the caller's
		// completion runs before VersionCreated and the slot's index keys are written. For a demo
		// those keys are never written and no save happens.
		GameStateController.instance.loadGameSlot(saveSlot, ()=>
			{
                             
				// Deferred one frame after the slot loads. isCreatingANewGame stays true from the
				// wipe until the new save is written, or a demo's is skipped.
				AnimationHelper.playOnNextFrame (this, ()=> {
					isCreatingANewGame = true;
					GameStateController.instance.deleteAll();
					doLoadGame();
					completion();

					GameStateController.setPlayerStringForKey("VersionCreated", EnvironmentController.fullVersionString ());

					if(DemoController.instance.isDemoVersion) {
						isCreatingANewGame = false;
						return;
					}

					// These index keys are what doesSaveGameExist, findFreeSaveSlot and the slot
					// list read back.
					string keyPrefix = getSaveKeyPrefix(saveSlot);
					GameStateController.setGameWideBoolForKey(string.Format("{0}GameSaved", keyPrefix), true);
					GameStateController.setGameWideStringForKey(string.Format("{0}TeamName", keyPrefix), TeamController.instance.teamName());
					GameStateController.setGameWideStringForKey(string.Format("{0}TeamLogo", keyPrefix), TeamController.instance.logoAssetName);

					MDebug.LogCarnation("[GameSaveController] Creating new game!");
                    saveState();
					isCreatingANewGame = false;
				});
			});
	}

	/// <summary>
	/// Loads the slot, wipes it, saves the empty state and unloads it. Completion runs before the
	/// slot's index keys are removed and before saveSlot is set to gameSlot.
	/// </summary>
	public void eraseExistingGame(int gameSlot, System.Action completion = null) {
		GameStateController.instance.loadGameSlot(gameSlot, ()=>
			{
				GameStateController.instance.deleteAll();

				saveState();

				// Delete all memory of the game we just erased
				unloadGame();

				if(completion != null) {
					completion();
				}

				string keyPrefix = getSaveKeyPrefix(gameSlot);
				GameStateController.removeGameWideKey(string.Format("{0}GameSaved", keyPrefix));
				GameStateController.removeGameWideKey(string.Format("{0}TeamName", keyPrefix));
				GameStateController.removeGameWideKey(string.Format("{0}TeamLogo", keyPrefix));
				// The prefix plus "State" gives "GameSave_N_State", which is the same key
				// completeGame writes, so an erased slot also loses its completed mark.
				GameStateController.removeGameWideKey(string.Format("{0}State", keyPrefix));

				//Reset the save lot value to the slot we just erased
				saveSlot = gameSlot;
				MDebug.LogCarnation("[GameSaveController] Erasing an existing game!");
			});
	}

	public void loadGame(int slotNumber) {
		// The editor's load panel can load a slot over the game it started on.
		if(isGameSaveLoaded) {
			unloadGame();
		}
		saveSlot = slotNumber;

		//Can fail without a complete block
		GameStateController.instance.loadGameSlot (saveSlot, loadIntoCurrentGame);
	}

	/// <summary>
	/// Stats are updated after the load notifications have been posted. Players who have not
	/// finished their first tournament are sent to TuteTournamentSetup instead of HomeBase.
	/// </summary>
	private void loadIntoCurrentGame()
	{
		doLoadGame();
		retireOldStats();
		addNewStats();

		MenuController.popUI();

		bool hasPlayerFinishedFirstTournament = GameStateController.playerBoolForKey("HasFinishedFirstTournament", false);
		if(hasPlayerFinishedFirstTournament) {
			//Skip the menu and start up the game
			MenuController.showUI ("HomeBase");
			MenuController.hideUI ("MainMenuPanel");

			NotificationServer.instance.postNotification("PlaySoundKeyNotification", "MUSIC_thinking_normal");
			MDebug.LogCarnation("[GameSaveController] Loading a game!");
		} else {
			MenuController.hideUI("MainMenuPanel");
			MenuController.showUI ("TuteTournamentSetup");
		}
	}

	//Loads a game into the editor so that it can be updated
	public void loadGameEditorMode(int slotNumber, Action complete = null) {
		saveSlot = slotNumber;

		GameStateController.instance.loadGameSlot(saveSlot, ()=>
			{
				doLoadGame ();
				if(complete != null) {
					complete();
				}
			});
	}

	public void retireOldStats() {
		var roster = TeamController.instance.currentRoster();

		for(int i = 0; i < roster.Count; i++) {
			roster[i].retireOldStats();
		}
	}

	public void addNewStats() {
		StatManager.instance.addNewStatsToExistingAthletes();
	}

	/// <summary>
	/// Only pauses time and clears the loaded flag; saveSlot keeps its value.
	/// </summary>
	public void unloadGame() {
		NotificationServer.instance.postNotification("UnloadState");

		TimeController.instance.gamePaused = true;

		isGameSaveLoaded = false;
	}

	/// <summary>
	/// A win and a loss both mark the slot completed in the same way.
	/// </summary>
	public void completeGameWon() {
		completeGame();
	}

	public void completeGameLost() {
		completeGame();
	}

	/// <summary>
	/// Returns true when no slots exist, since the loop never runs. Otherwise it returns false at
	/// the first slot, counting from 1, that lacks the State flag.
	/// </summary>
	public bool areAllSaveGamesCompleted() {

		for(int i = 1; i <= totalSaveSlots; i++) {
			bool isSaveGameCompleted = GameStateController.gameWideBoolForKey(string.Format("GameSave_{0}_State", i), false);
			if(!isSaveGameCompleted) {
				return false;
			}
		}

		return true;
	}

	private void completeGame() {
		GameStateController.setGameWideBoolForKey(string.Format("GameSave_{0}_State", saveSlot), true);
	}

	public bool isGameCompleted() {
		return GameStateController.gameWideBoolForKey(string.Format("GameSave_{0}_State", saveSlot), false);
	}
 	
	void doLoadGame() {
		MDebug.LogRed(string.Format("[GameSaveController] do load game called for slot number: [{0}]", saveSlot));
		NotificationServer.instance.postNotification("LoadGameStart");
		NotificationServer.instance.postNotification("LoadGame");
		isGameSaveLoaded = true;
		// The last slot loaded is also stored in PlayerPrefs, apart from GameStateController's
		// keys.
		PlayerPrefs.SetInt("LastLoadedGameSlot", saveSlot);
	}

	public bool areThereSavesToLoad() {
		for(int i = 0; i < totalSaveSlots; i++) {
			if(doesSaveGameExist(i + 1)) {
				return true;
			}
		}

		return false;
	}

	bool doesSaveGameExist(int slotNumber) {
		string keyPrefix = getSaveKeyPrefix(slotNumber);
		bool saveGameFound = GameStateController.gameWideBoolForKey(keyPrefix + "GameSaved", false);
		return saveGameFound;
	}

	/// <summary>
	/// For slot 2 this gives "GameSave_2_", so its saved flag key is "GameSave_2_GameSaved".
	/// </summary>
	string getSaveKeyPrefix(int slotNumber) {
		return string.Format("GameSave_{0}_", slotNumber);
	}

}
