using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// File helpers for the editor tools: reading gives null when the file cannot be read, and failures
/// are logged.
/// </summary>
public static class SystemHelper {

	public static string stringWithContentsOfFile(string path) {
		try {
			return File.ReadAllText(path);
		} catch (Exception e) {
			MDebug.LogError("[SystemHelper] Cannot read " + path + ": " + e.Message);
			return null;
		}
	}

	public static void writeStringToFile(string path, string data, bool append) {
		try {
			if (append) {
				File.AppendAllText(path, data);
			} else {
				File.WriteAllText(path, data);
			}
		} catch (Exception e) {
			MDebug.LogError("[SystemHelper] Cannot write " + path + ": " + e.Message);
		}
	}

	public static string listToString(List<string> list) {
		return string.Join(", ", list);
	}
}
