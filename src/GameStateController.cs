using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The saved state: the player state of the loaded game slot and the game-wide state that every slot
/// shares (the slot index, high scores). Each is a store of values and GameStateLists by key, kept in
/// memory and written as JSON to files under Application.persistentDataPath: save writes both. With
/// autosave on, every change to the game-wide state is written at once; the player state is written
/// only by save, so a game is saved at the points the game chooses.
/// </summary>
public class GameStateController {

	public static readonly GameStateController instance = new GameStateController();

	class Store {
		public Dictionary<string, string> values = new Dictionary<string, string>();
		public Dictionary<string, List<string>> lists = new Dictionary<string, List<string>>();
	}

	static Store player = new Store();
	static Store gameWide;
	static int loadedSlot;
	static bool autosave;
	static string dataFolder;

	static string filePath(string name) {
		return Path.Combine(dataFolder, "GameState", name + ".json");
	}

	static string slotFileName(int slot) {
		return "slot_" + slot;
	}

	/// <summary>Reads the game-wide state on first use, and again if the data folder has changed.</summary>
	static void checkDataFolder() {
		if (dataFolder == Application.persistentDataPath) {
			return;
		}
		dataFolder = Application.persistentDataPath;
		gameWide = read("gamewide");
		player = new Store();
		loadedSlot = 0;
	}

	static Store read(string name) {
		string path = filePath(name);
		if (!File.Exists(path)) {
			return new Store();
		}
		return JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store();
	}

	static void write(Store store, string name) {
		string path = filePath(name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonConvert.SerializeObject(store, Formatting.Indented));
	}

	static void gameWideDidChange() {
		if (autosave) {
			write(gameWide, "gamewide");
		}
	}

	static Store storeFor(bool isGameWide) {
		checkDataFolder();
		return isGameWide ? gameWide : player;
	}

	static string valueForKey(Store store, string key) {
		return store.values.TryGetValue(key, out var value) ? value : null;
	}

	public static void enableAutosave() {
		autosave = true;
	}

	/// <summary>Makes the slot current with the player state saved in it (none for a new slot).</summary>
	public void loadGameSlot(int slot, Action completion) {
		checkDataFolder();
		loadedSlot = slot;
		player = read(slotFileName(slot));
		MDebug.Log("[GameStateController] Loaded game slot " + slot);
		if (completion != null) {
			completion();
		}
	}

	/// <summary>Wipes the player state of the loaded slot; its file changes at the next save.</summary>
	public void deleteAll() {
		checkDataFolder();
		player = new Store();
	}

	public static void save() {
		checkDataFolder();
		if (loadedSlot > 0) {
			write(player, slotFileName(loadedSlot));
		}
		write(gameWide, "gamewide");
		MDebug.Log("[GameStateController] Saved game slot " + loadedSlot);
	}

	// GameStateList storage
	public static List<string> listForKey(string key, bool isGameWide) {
		return storeFor(isGameWide).lists.TryGetValue(key, out var list) ? new List<string>(list) : new List<string>();
	}

	public static void setListForKey(string key, List<string> list, bool isGameWide) {
		storeFor(isGameWide).lists[key] = new List<string>(list);
		if (isGameWide) {
			gameWideDidChange();
		}
	}

	// Player state
	public static int playerIntForKey(string key, int defaultValue = 0) {
		return valueForKey(storeFor(false), key).parseInt(defaultValue);
	}

	public static void setPlayerIntForKey(string key, int value) {
		storeFor(false).values[key] = value.ToString(CultureInfo.InvariantCulture);
	}

	public static void incrementPlayerIntForKey(string key, int amount = 1) {
		setPlayerIntForKey(key, playerIntForKey(key) + amount);
	}

	public static bool playerBoolForKey(string key, bool defaultValue = false) {
		return valueForKey(storeFor(false), key).parseBool(defaultValue);
	}

	public static void setPlayerBoolForKey(string key, bool value) {
		storeFor(false).values[key] = value.ToString();
	}

	public static double playerDoubleForKey(string key, double defaultValue) {
		return double.TryParse(valueForKey(storeFor(false), key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
	}

	public static void setPlayerDoubleForKey(string key, double value) {
		storeFor(false).values[key] = value.ToString("R", CultureInfo.InvariantCulture);
	}

	public static string playerStringForKey(string key, string defaultValue) {
		return valueForKey(storeFor(false), key) ?? defaultValue;
	}

	public static void setPlayerStringForKey(string key, string value) {
		storeFor(false).values[key] = value;
	}

	// Game-wide state
	public static bool gameWideBoolForKey(string key, bool defaultValue = false) {
		return valueForKey(storeFor(true), key).parseBool(defaultValue);
	}

	public static void setGameWideBoolForKey(string key, bool value) {
		storeFor(true).values[key] = value.ToString();
		gameWideDidChange();
	}

	public static string gameWideStringForKey(string key, string defaultValue = null) {
		return valueForKey(storeFor(true), key) ?? defaultValue;
	}

	public static void setGameWideStringForKey(string key, string value) {
		storeFor(true).values[key] = value;
		gameWideDidChange();
	}

	public static void removeGameWideKey(string key) {
		storeFor(true).values.Remove(key);
		gameWideDidChange();
	}
}
