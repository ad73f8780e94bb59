/*
 * Represents one choice offered by a narrative section. It keeps the raw text and raw link as they
 * were read, plus a processed text and link that are built up later through the append methods.
 * The destination file ID is paired with a link, through NarrativeSection.combinedKey, to form the
 * key of the section the choice leads to.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class NarrativeOption {
	public string destinationFileID;
    StringBuilder content = new StringBuilder(256);
    StringBuilder link = new StringBuilder(256);
    string rawContent;
    string rawLink;

	#region Initiailizer
	public NarrativeOption(string raw, string linkID, string fileID) {
        rawContent = raw;
        rawLink = linkID;
		destinationFileID = fileID;
    }
	#endregion

	#region Procesing Methods
    /// <summary>
    /// Only the processed text and link are cleared; the raw values stay, so both can be rebuilt
    /// from them.
    /// </summary>
    public void clearContent() {
        content.Clear();
        link.Clear();
    }

    public void appendContent(string newStuff) {
        content.Append(newStuff);
    }

    public string contentAsString() {
        return content.ToString();
    }

    public string preprocessedContent() {
        return rawContent;
    }

    /// <summary>
    /// Appends rather than replaces, so clearContent must run before the link is rebuilt.
    /// </summary>
    public void setLink(string newStuff) {
        link.Append(newStuff);
    }

	public string destinationKey() {
		return NarrativeSection.combinedKey(link.ToString(),destinationFileID);
	}
	
	public string preprocessedLink() {
        return rawLink;
    }

    /// <summary>
    /// If the raw link contains quotes, each quoted string becomes its own key; otherwise the whole
    /// raw link is one key. For example, raw link exit with file ID Intro gives the single key
    /// intro_exit.
    /// </summary>
    public List<string> allPossibleDestinations () {
        List<string> output = new List<string>();

        if (rawLink.Contains("\"")) {
            List<string> quotedDirections = NarrativeController.findQuotedStrings(rawLink);
            for (int i = 0; i < quotedDirections.Count; i++) {
                output.Add(NarrativeSection.combinedKey(quotedDirections[i], destinationFileID));
            }
        } else {
            output.Add(NarrativeSection.combinedKey(rawLink, destinationFileID));
        }
        return output;
    }
	#endregion

	#region Debug
	public override string ToString () {
		StringBuilder printer = new StringBuilder(256);
		printer.Append(preprocessedContent());
		printer.Append(" -> %");
		printer.Append(rawLink);
		printer.Append("%");
		return printer.ToString();
	}
	
	#endregion
}
