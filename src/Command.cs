using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One parsed command: argument 0 is the command's name, the fields follow from 1. A data line splits on
/// tabs; a narrative command "name:args" keeps the colon on its name and splits its arguments on spaces,
/// a run in double quotes staying one argument.
/// </summary>
public class Command {

	List<string> args = new List<string>();

	public Command(string rawLine) {
		if (rawLine != null) {
			args.AddRange(rawLine.Split('\t'));
			for (int i = 0; i < args.Count; i++) {
				args[i] = args[i].Trim();
			}
		}
	}

	/// <summary>
	/// Re-reads this command from a narrative command "name:args": argument 0 is the name with its
	/// colon, the arguments split on spaces, and a run in double quotes stays one argument.
	/// </summary>
	public void setNarrativeCommand(string text) {
		args.Clear();
		int colon = text.IndexOf(':');
		args.Add(text.Substring(0, colon + 1));
		string[] quoted = text.Substring(colon + 1).Split('"');
		for (int i = 0; i < quoted.Length; i++) {
			if (i % 2 == 1) {
				args.Add(quoted[i]);
			} else {
				args.AddRange(quoted[i].Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
			}
		}
	}

	public int argCount {
		get { return args.Count; }
	}

	public string this[int index] {
		get { return index >= 0 && index < args.Count ? args[index] : string.Empty; }
	}

	public int intForArg(int index) {
		return this[index].parseInt(0);
	}

	public float floatForArg(int index) {
		return MathfExtensions.parseFloat(this[index], 0f);
	}

	public bool boolForArg(int index) {
		return MathfExtensions.parseBool(this[index]);
	}

	/// <summary>The arguments from the index on, joined by the data line's separator.</summary>
	public string joinedArgs(int fromIndex) {
		return fromIndex >= args.Count ? string.Empty : string.Join("\t", args.GetRange(fromIndex, args.Count - fromIndex));
	}
}
