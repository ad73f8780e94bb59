using UnityEngine;

/// <summary>
/// The game's logger. The colours name the kind of message; here every one goes to the engine's log.
/// </summary>
public static class MDebug {

	public static void Log(object message) { Debug.Log(message); }
	public static void Log(object message, Object context) { Debug.Log(message); }
	public static void LogWarning(object message) { Debug.LogWarning(message); }
	public static void LogWarning(object message, Object context) { Debug.LogWarning(message); }
	public static void LogError(object message) { Debug.LogError(message); }
	public static void LogError(object message, Object context) { Debug.LogError(message); }
	public static void LogBlack(object message) { Debug.Log(message); }
	public static void LogBlue(object message) { Debug.Log(message); }
	public static void LogCarnation(object message) { Debug.Log(message); }
	public static void LogCarnation(object message, Object context) { Debug.Log(message); }
	public static void LogChatreuse(object message) { Debug.Log(message); }
	public static void LogCornflowerBlue(object message) { Debug.Log(message); }
	public static void LogDarkRed(object message) { Debug.Log(message); }
	public static void LogFern(object message) { Debug.Log(message); }
	public static void LogGreen(object message) { Debug.Log(message); }
	public static void LogLtBlue(object message) { Debug.Log(message); }
	public static void LogOrange(object message) { Debug.Log(message); }
	public static void LogPink(object message) { Debug.Log(message); }
	public static void LogPurple(object message) { Debug.Log(message); }
	public static void LogRed(object message) { Debug.Log(message); }
	public static void LogSalmon(object message) { Debug.Log(message); }
	public static void LogSeaFoam(object message) { Debug.Log(message); }
	public static void LogYellow(object message) { Debug.Log(message); }
}
