using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands data lines to the function registered for their command name (argument 0). A data file is
/// text with one command a line, fields split by tabs; blank lines and lines starting with # are skipped.
/// </summary>
public class CommandDispatch {

	public static readonly CommandDispatch dispatcher = new CommandDispatch();

	Dictionary<string, Action<Command>> functions = new Dictionary<string, Action<Command>>();

	public void registerFunction(string commandName, Action<Command> function) {
		functions[commandName] = function;
	}

	public bool dispatch(Command theCommand) {
		if (!functions.TryGetValue(theCommand[0], out var function)) {
			MDebug.LogError("[CommandDispatch] No function for command " + theCommand[0]);
			return false;
		}
		function(theCommand);
		return true;
	}

	public void dispatchLines(string text) {
		foreach (string rawLine in text.Split('\n')) {
			string line = rawLine.TrimEnd('\r');
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) {
				continue;
			}
			dispatch(new Command(line));
		}
	}

	/// <summary>Dispatches every data file under Resources/Data, in name order.</summary>
	public void dispatchDataFiles() {
		foreach (TextAsset dataFile in Resources.LoadAll<TextAsset>("Data")) {
			MDebug.Log("[CommandDispatch] Reading " + dataFile.name);
			dispatchLines(dataFile.text);
		}
	}
}
