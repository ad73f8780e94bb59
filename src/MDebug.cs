/*
 * Turns a message and optional arguments into one line of text for Unity's Debug log. Log,
 * LogWarning and LogError choose the engine's level; every colour method calls Log, so its colour
 * changes neither the level nor the text. Formatting happens only when arguments are given and the
 * message is a string.
 */
using UnityEngine;

/// <summary>
/// The game's logger. The colours name the kind of message; here every one goes to the engine's log.
/// The arguments after the message fill its {0} placeholders; an engine object passed as context, or
/// null, only goes with it.
/// </summary>
public static class MDebug {

	/// <summary>
	/// With "{0} wins {1}" and args "Red", 3, this gives "Red wins 3"; a null message gives null.
	/// </summary>
	static string text(object message, object[] args) {
		if (args == null || args.Length == 0 || !(message is string format)) {
			return message?.ToString();
		}
		try {
			return string.Format(format, args);
		} catch (System.FormatException) {
			return format;
		}
	}

	public static void Log(object message, params object[] args) { Debug.Log(text(message, args)); }
	public static void LogWarning(object message, params object[] args) { Debug.LogWarning(text(message, args)); }
	public static void LogError(object message, params object[] args) { Debug.LogError(text(message, args)); }
	/// <summary>
	/// args goes on as the same array, not wrapped as one argument, so the placeholders still fill.
	/// </summary>
	public static void LogBlack(object message, params object[] args) { Log(message, args); }
	public static void LogBlue(object message, params object[] args) { Log(message, args); }
	public static void LogCarnation(object message, params object[] args) { Log(message, args); }
	public static void LogChatreuse(object message, params object[] args) { Log(message, args); }
	public static void LogCornflowerBlue(object message, params object[] args) { Log(message, args); }
	public static void LogDarkRed(object message, params object[] args) { Log(message, args); }
	public static void LogFern(object message, params object[] args) { Log(message, args); }
	public static void LogGreen(object message, params object[] args) { Log(message, args); }
	public static void LogLtBlue(object message, params object[] args) { Log(message, args); }
	public static void LogOrange(object message, params object[] args) { Log(message, args); }
	public static void LogPink(object message, params object[] args) { Log(message, args); }
	public static void LogPurple(object message, params object[] args) { Log(message, args); }
	public static void LogRed(object message, params object[] args) { Log(message, args); }
	public static void LogSalmon(object message, params object[] args) { Log(message, args); }
	public static void LogSeaFoam(object message, params object[] args) { Log(message, args); }
	public static void LogYellow(object message, params object[] args) { Log(message, args); }
}
