using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// An ordered list of values saved under a key, in the player state of the loaded slot or, when
/// gameWide is true, in the game-wide state. It starts with what was saved; the next… reads go through
/// it in push order and give their default once it is used up. reset empties it, pushState appends,
/// and save puts it into the state under its key.
/// </summary>
public class GameStateList {

	string key;
	bool gameWide;
	List<string> values;
	int readIndex;

	public GameStateList(string key, bool gameWide = false) {
		this.key = key;
		this.gameWide = gameWide;
		values = GameStateController.listForKey(key, gameWide);
	}

	public int stateCount() {
		return values.Count;
	}

	string next() {
		return readIndex < values.Count ? values[readIndex++] : null;
	}

	public string nextString(string defaultValue = "") {
		return next() ?? defaultValue;
	}

	public int nextInt(int defaultValue = 0) {
		return next().parseInt(defaultValue);
	}

	public float nextFloat(float defaultValue = 0f) {
		return next().parseFloat(defaultValue);
	}

	public bool nextBool(bool defaultValue = false) {
		return next().parseBool(defaultValue);
	}

	public void reset() {
		values.Clear();
		readIndex = 0;
	}

	public void pushState(string value) {
		values.Add(value);
	}

	public void pushState(int value) {
		values.Add(value.ToString(CultureInfo.InvariantCulture));
	}

	public void pushState(float value) {
		values.Add(value.ToString("R", CultureInfo.InvariantCulture));
	}

	public void pushState(bool value) {
		values.Add(value.ToString());
	}

	public void save() {
		GameStateController.setListForKey(key, values, gameWide);
	}

	public override string ToString() {
		return key + (gameWide ? " (game-wide)" : string.Empty) + ": [" + string.Join(", ", values) + "]";
	}
}
