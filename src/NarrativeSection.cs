/*
 * Builds one narrative section from its source lines. Prefixed lines set the header ID, entry
 * flag, style, requirements, options, links and NE_ engine commands. Any other line is appended to
 * whatever is currently being read: section text, option text or link text. Each option line
 * closes the previous option, and the last one is closed after the loop. The processed text and
 * bubbles are filled later through clearContent and appendContent.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class NarrativeSection {
	public string fileID;
	public string sectionID;
	public string sectionKey;

	public NarrativeDisplayMode displayMode;
	public bool entryPoint;
	public List<string> entrances = new List<string>();
	
	#region Requirements
	private string rawRequirements;
	public List<string> requirements = new List<string>();
	#endregion

	#region Content
	private string rawContent;
	StringBuilder content = new StringBuilder(256);
	
	#endregion
	
	#region Options
		public List<NarrativeOption> options = new List<NarrativeOption>();
		#endregion

	#region Bubbles
		public List<NarrativeBubble> bubbles = new List<NarrativeBubble>();
	#endregion

	#region Engine Commands
		public List<string> engineCommands = new List<string>();
	#endregion
	
	#region Event Types
	private string rawEventType;
	#endregion

	/// <summary>
	/// Read by isTerminal: when set, the section is not terminal even if it has no options.
	/// </summary>
	public bool containsJumpOrInclude = false;
	
	#region Initializer
		public NarrativeSection (string theID, List<string> lines) {
			fileID = theID;
			// Lines before the first option line count as section text.
			ParseMode parseMode = ParseMode.content;
			string tempID = string.Empty;
			string optionText = string.Empty;
			string linkText = string.Empty;
			
			for (int e = 0; e < lines.Count; e++) {
				// Empty lines are skipped and leave the parse mode unchanged.
				if(lines[e].Length<1) {
					continue;
				}
				if(lines[e].StartsWithFast("::")) {
					sectionID = NarrativeController.argIDFromLine(lines[e]);
				} else if(lines[e].StartsWithFast("entry:")) {
					tempID = NarrativeController.argIDFromLine(lines[e]);
					entryPoint = tempID.parseBool(false);
				} else if(lines[e].StartsWithFast("style:")) {
					tempID = NarrativeController.argIDFromLine(lines[e]);
					displayMode = NarrativeSectionProcessor.fastParseDisplayMode(tempID);
				} else if(lines[e].StartsWithFast("requires:")) {
					tempID = NarrativeController.argIDFromLine(lines[e]);
					rawRequirements = tempID;
					if(!string.IsNullOrEmpty(rawRequirements)) {;
						requirements = NarrativeSectionProcessor.processRequirements(rawRequirements);
					}
				} else if(lines[e].StartsWithFast("option:")) {
					// optionText starts empty rather than null, so the first option line also calls
					// addOption. addOption ignores the empty text, so no option is added for it.
					if(optionText!=null) {
						addOption(optionText,linkText);
						optionText = null;
						linkText = "exit"; //if this isn't specified explicitly, this is a dead end option to back up through.
					}
					parseMode = ParseMode.option;
					// Substring(7) drops the option: prefix, and TrimStart with an empty array
					// strips leading whitespace.
					optionText = lines[e].Substring(7).TrimStart(new char[]{});
				} else if(lines[e].StartsWithFast("link:")) {
					// A link line only counts after an option line. Otherwise it is logged and
					// dropped, and the mode stays as it was.
					if(parseMode!=ParseMode.option) {
						MDebug.LogRed("FOUND LINK WITHOUT OPTION "+lines[e]);
					} else {
						parseMode = ParseMode.link;
						linkText = lines[e].Substring(6).TrimStart(new char[]{});
					}
				} else if(lines[e].StartsWithFast("NE_")) {
					engineCommands.Add(lines[e]);
				} else switch (parseMode) {
					case ParseMode.content:
						rawContent += " "+lines[e];
						break;
						
					case ParseMode.option:
						optionText += " "+lines[e];
						break;
						
					case ParseMode.link:
						linkText += " "+lines[e];
						break;
						
					default:
						break;
				}
			}
			// Closes the last option, which no later option line would otherwise flush.
			if(optionText!=null) {
				addOption(optionText, linkText);
			}
			
			// The lines must include a :: header, because combinedKey lowercases sectionID.
			sectionKey = NarrativeSection.combinedKey(sectionID, fileID);
		}
		
		public string preprocessedContent() {
			return rawContent;
		}
	
	public string contentAsString() {
		return content.ToString();
	}

	/// <summary>
	/// Lowercases both parts and puts the file first: section Start in file Intro gives
	/// intro_start. Trim affects only the outer whitespace.
	/// </summary>
	public static string combinedKey(string sectionID, string fileID) {
		string result = (fileID.ToLower()+"_"+sectionID.ToLower());
		return result.Trim();
	}

	
	/// <summary>
	/// Clears the processed text and bubbles; the raw text is kept for rebuilding.
	/// </summary>
	public void clearContent() {
		content.Clear();
		bubbles.Clear();
	}

    /// <summary>
    /// Adds one space only when the text is non-empty and does not already end in a space.
    /// </summary>
    public void addSpace() {
        if (content.Length == 0) {
            return;
        }
        if (content[content.Length - 1] == ' ') {
            return;
        }
        appendContent(" ");
    }

    public void appendContent(string stuff) {
        // Avoids a double space: appending " x" to "a " gives "a x".
        if (content.Length != 0 && content[content.Length - 1] == ' ' && stuff.Length > 0 && stuff[0] == ' ') {
            content.Append(stuff.TrimStart(new char[] { }));
        } else {
            content.Append(stuff);
        }
    }

	/// <summary>
	/// Options with empty text or an empty link are skipped.
	/// </summary>
	void addOption(string content, string link) {
		if(String.IsNullOrEmpty(content)) {
			return;
		}
		
		if(String.IsNullOrEmpty(link)) {
			return;
		}
		var tempOption = new NarrativeOption(content, link, fileID);
		addOption(tempOption);
	}
	
	void addOption(NarrativeOption newOption) {
		options.Add(newOption);
	}
	
	/// <summary>
	/// Returns null for a negative or too-large index instead of throwing.
	/// </summary>
	public NarrativeOption optionAt(int index) {
		if(index<0) {
			return null;
		}
		if(options.Count<=index) {
			return null;
		}
		return options[index];
	}

	string parseSectionID(string raw) {
		return raw.Substring(2).Trim();
	}

	#endregion
	#region Debugging Tools
	public override string ToString ()
	{
		StringBuilder printer = new StringBuilder(256);
		printer.Append("[");
		printer.Append(sectionKey);
		printer.Append("] ");
		for(int i=0;i<engineCommands.Count;i++) {
			printer.Append(">EC<");
			printer.AppendLine(engineCommands[i]);
		}
		printer.AppendLine(string.Empty);
		printer.AppendLine(content.ToString());
		for(int i=0;i<options.Count;i++) {
			printer.AppendLine(options[i].ToString());
		}
		return printer.ToString();
	}

	#endregion

	#region ParseMode
		private enum ParseMode {
			content,
			option,
			link
		}
	#endregion
	#region Helper Methods
		/// <summary>
		/// A section is terminal when it has no options and no jump or include.
		/// </summary>
		public bool isTerminal() {
			if(containsJumpOrInclude) {
				return false;
			}
			if(options.Count==0) {
				return true;
			}
			return false;
		}
		#endregion
}
