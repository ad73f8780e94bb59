/*
 * Ties the game's load, save and unload notifications to a "playtime" GameStateList, and decides
 * at start-up whether to open the editor tools or the main menu.
 */
using System;
using UnityEngine;

public class PlaytimeController : SingletonMono<PlaytimeController>, IBootable {

    public bool autoLoadLastSavedGame;

    GameStateList stateList;

    /// <summary>
    /// Registers the three observers and completes at once; shouldCallBootstrapDidComplete returns
    /// false.
    /// </summary>
    public void bootstrap(Action completion) {
        NotificationServer.instance.addObserver(this.gameObject, "LoadGame", loadState);
        NotificationServer.instance.addObserver(this.gameObject, "SaveState", saveState);
        NotificationServer.instance.addObserver(this.gameObject, "UnloadState", unloadState);
        completion();
    }
    public bool shouldCallBootstrapDidComplete() {
        return false;
    }
    public void bootstrapDidComplete(Action completion) {
        completion();
    }

    public void loadState() {
        stateList = new GameStateList("playtime", false);
    }

    void unloadState() {
        // Unloading replaces the list with a new one and resets it.
        stateList = new GameStateList("playtime", false);
        stateList.reset();
    }

    public void saveState() {
        // Does nothing until a load or unload has created the list; otherwise resets it and then
        // saves.
        if (stateList == null) {
            return;
        }
        stateList.reset();
        stateList.save();
    }

    /// <summary>
    /// This is the enterance point means to start the game
    /// from a playtime or customization set up.
    /// </summary>
    public void playtimeShouldBegin() {
        //Kick in to editor mode
        var editorModeString = PlayerPrefs.GetString("esports-editor-mode", "NO");
        // Editor mode needs both the stored preference, which defaults to NO, and
        // canEnableEditTool. With autoLoadLastSavedGame set and a stored slot, the editor opens
        // only after that save finishes loading.
        if (MathfExtensions.parseBool(editorModeString) && canEnableEditTool()) {
            if (autoLoadLastSavedGame && PlayerPrefs.HasKey("LastLoadedGameSlot")) {
                GameSaveController.instance.loadGameEditorMode(PlayerPrefs.GetInt("LastLoadedGameSlot"), startEditorTool);
            } else {
                startEditorTool();
            }
            return;
        }

        //Launch to main menu
        startMainMenu();
    }

    public static bool canEnableEditTool() {
        // Both environment flags must be true.
        if (!EnvironmentController.boolForKey("allowsEditorMode")) {
            return false;
        }

        if (!EnvironmentController.boolForKey("editorTools")) {
            return false;
        }

        return true;
    }

    public static void startEditorTool() {
        MenuController.showUI("editorToolsMainPanel");
    }

    void startMainMenu() {
        NotificationServer.instance.postNotification("PlaySoundKeyNotification", "MUSIC_ESM_main_01");
        MenuController.showUI("MainMenuPanel");
    }
}
