using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Linq;
using System;

/// <summary>
/// Adds up the widths of all attitude ranges for one athlete; an empty list gives 0.
/// </summary>
public class AthleteEventPointsHolder
{
	public Athlete athlete;
	public List<EventPointsRange> attitudePoints = new List<EventPointsRange>();


	public int totalPoints()
	{
		int total = 0;
		for (int i = 0; i < attitudePoints.Count; i++)
		{
			total += attitudePoints[i].totalPointsInRange();
		}

		return total;
	}
}

public class NarrativeBreakoutEvent
{
	public string statID;
	public float breakoutValue;
	public float dropUnderRequirement;
	public int dayBetweenOccurences;
	public bool dropUnderConstraint;
	public bool timeConstraint;
}

public class EventPointsRange
{
	public string key;
	public int lowerRange;
	public int upperRange;

	public bool isInRange(int number)
	{
		if(number >= lowerRange && number <= upperRange)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Counts the width without the upper end, so a range of 3 to 7 gives 4 even though isInRange
	/// accepts five values.
	/// </summary>
	public int totalPointsInRange()
	{
		return upperRange - lowerRange;
	}
}

public class NarrativeController : SingletonMono<NarrativeController>, IBootable
{
    private Dictionary<string, NarrativeSection> sections = new Dictionary<string, NarrativeSection>();
    private List<string> flatFileIDs = new List<string>();
    // this is used for debugging to ensure all of the content is being seen
    public HashSet<string> processedNarrativeSectionKeys = new HashSet<string>();
    private static TextInfo textInfo;
    private static NarrativeSectionProcessor sectionMachine = new NarrativeSectionProcessor();
    
    // CONSTRUCTORS 
    public NarrativeController() : base() {}

    // BOOTABLE PROTOCOL
    public void bootstrap(System.Action completion)
    {
        // for now..
        completion();
    }
    public bool shouldCallBootstrapDidComplete(){ return true;}
    public void bootstrapDidComplete(System.Action completion)
    {
        // Exits can only be linked once every section is in the dictionary, so parsing must finish
        // before processAllExits runs.
        parseNarratives();
        processAllExits();
        completion();
    }

    protected override void OnDestroy()
    {
        NotificationServer.instance.removeObserver(this.gameObject, "LoadGame");

        NotificationServer.instance.removeObserver(this.gameObject, "SaveState");
        NotificationServer.instance.removeObserver(this.gameObject, "UnloadState");
        base.OnDestroy();
    }

    // weird, but necessary in order to set the context based on the players incoming.
    // otherwise, any narrative evaluated causes it to be evaluated over and over every time.
    // and Athlete1 ends up being the player for all proceeding Athletes.
    public static void showNarrative(string narrativeID, string fileID, Action complete = null, List<Action> outcomeActions = null)
    {
        var section = NarrativeController.instance.sectionWithIDs(narrativeID, fileID);
        TeamController.instance.setAthlete1ForEvent(null);
        TeamController.instance.setAthlete2ForEvent(null);
		showNarrative(section,complete, outcomeActions);
    }

    public static void showNarrativeWithPlayers(string narrativeID, string fileID, Athlete player1, Athlete player2, Action complete = null, List<Action> outcomeActions = null)
    {
        var section = NarrativeController.instance.sectionWithIDs(narrativeID, fileID);
        // Unlike the overload above, a missing section returns here without popping the UI and
        // without changing the athlete context.
        if (section == null)
        {
            MDebug.LogSeaFoam("Null link, (which may be OK?).. exiting");
            return;
        }
        TeamController.instance.setAthlete1ForEvent(player1);
        TeamController.instance.setAthlete2ForEvent(player2);
        showNarrative(section,complete, outcomeActions);
    }

	public static void followLink(NarrativeOption theOption, Action complete = null)
	{
		var nextNarrative = NarrativeController.instance.sectionWithKey(theOption.destinationKey());
		showNarrative(nextNarrative,complete, null);
		// Every link in the narrative system is a section that runs through the machine, and may or may
		// not be displayed to the player as a result.
	}

    /// <summary>
    /// A null section pops the current UI and ends the flow; completion is never called in that
    /// case.
    /// </summary>
    private static void showNarrative(NarrativeSection section, Action complete, List<Action> outcomeActions)
    {
        if (section == null)
        {
            MDebug.LogSeaFoam("Null link, (which is OK) - exiting");
            // prevent any continued behavior.. just leave the narrative and exit all together
            MenuController.popUI();
            return;
        }

        // pause the game for the duration of the narrative
        TimeController.instance.gamePaused = true;

        // The game is unpaused only back on the home base panel with no tournament match running;
        // the caller's callback runs either way.
        Action wrapCompletion = (() =>
          {
              // only unpause the game if we are not in a tournament, or matchProgress
              if (TournamentMatch.inProgress == false && MenuController.panelIsShowing("HomeBase"))
              {
                  TimeController.instance.gamePaused = false;
              }
              if (complete != null)
              {
                  complete();
              }
          });

        // Read before processing, because the display mode comes from the section asked for, not
        // from the section the processor returns.
        var displayMode = section.displayMode;
        var nextNarrative = NarrativeController.sectionMachine.processSection(section);
        // cool now we know this narrative has run...

        if (nextNarrative.isTerminal())
        {
            MDebug.LogSeaFoam("TERMINAL SECTION ! " + nextNarrative.sectionID);
            // A terminal entry point leaves the UI in place and completes at once; a terminal
            // section reached deeper in the chain closes the current panel, whose close completes.
            if (nextNarrative.entryPoint == false)
            {
                MenuController.popUI();
            }
            else
            {
                wrapCompletion();
            }
            return;
        }
        else
        {
            var dict = new Dictionary<string, object>();
            dict["narrative"] = nextNarrative;
            dict["completion"] = wrapCompletion;
            // Panels always receive a list under "outcomeActions", so they never see null there.
            if (outcomeActions == null)
            {
                dict["outcomeActions"] = new List<System.Action>();
            }
            else
            {
                dict["outcomeActions"] = outcomeActions;
            }
            switch (displayMode)
            {
                case NarrativeDisplayMode.narrative:
                case NarrativeDisplayMode.twitter:
                case NarrativeDisplayMode.email:
                case NarrativeDisplayMode.tournament:
                    MenuController.showUI("narrativePanel", dict);
                    break;

                case NarrativeDisplayMode.chat:
                    MenuController.showUI("teamChatPanel", dict);
                    break;

                // Inline sections are only meant to be processed, not shown, so nothing is
                // displayed and the completion is never called.
                case NarrativeDisplayMode.inline:
                    MDebug.LogError("[NarrativeController] Attempting to display an inline section - not allowed!");
                    break;
            }
        }


    }

    // returns string suitable for Text Content for the specific file and narrative with the context of the players provided
    public static NarrativeSection processNarrativeWithPlayers(string narrativeID, string fileID, Athlete player1, Athlete player2)
    {
        TeamController.instance.setAthlete1ForEvent(player1);
        TeamController.instance.setAthlete2ForEvent(player2);

        NarrativeSection theSection = NarrativeController.instance.sectionWithIDs(narrativeID, fileID);
        return processNarrative(theSection); 
    }

    // returns string suitable for Text Content for the specific file and narrative
    public static NarrativeSection processNarrative(NarrativeSection theSection)
    {
        if (theSection == null)
        {
            return null;
        }
        
        // collect the sections "seen"
        if (Debug.isDebugBuild)
        {
            NarrativeController.instance.processedNarrativeSectionKeys.Add(theSection.sectionKey);
        }

        // the Athletes which are the context for this narrative have been set..
        // now run the narrative through the system - no need to figure out the loose stuff 
        NarrativeSection result = NarrativeController.sectionMachine.processSection(theSection);

        // collect the resulting sections "seen"
        if (Debug.isDebugBuild)
        {
            NarrativeController.instance.processedNarrativeSectionKeys.Add(result.sectionKey);
        }
        return result;
    }

	public static void addNarrativeContext(string key, int val)
	{
		sectionMachine.addContext(key, val);
	}

    // returns string suitable for Text for the specific file and narrative with the context of the players provided
    public static string contentFor(string narrativeID, string fileID, Athlete player1 = null, Athlete player2 = null)
    {
        // Returns null for an unknown section, so contentAsString would throw here; callers need
        // IDs that exist.
        var section = NarrativeController.processNarrativeWithPlayers(narrativeID, fileID, player1, player2);
        return section.contentAsString();
    }

    public NarrativeSection sectionWithIDs(string narrativeID, string fileID)
    {
        return sectionWithKey(NarrativeSection.combinedKey(narrativeID, fileID));
    }

    public NarrativeSection sectionWithKey(string sectionKey)
    {
        NarrativeSection theSection = null;
        if (sections.TryGetValue(sectionKey, out theSection))
        {
            return theSection;
        }
        else
        {
            // Keys ending in "_exit" are expected to be missing, so they are not logged.
            if(!sectionKey.EndsWithFast("_exit"))
            {
                MDebug.LogBlue("CANNOT FIND SECTION: >" + sectionKey + "<");
            }
        }
        return null;
    }

    // gives you a percentage of the amount of narrative sectionKeys seen
    public float getNarrativeSectionKeysSeen()
    {
        // A fraction from 0 to 1, not a percentage; for example 30 keys seen of 120 sections gives
        // 0.25. Before parsing there are no sections and this divides by zero, giving NaN or
        // infinity.
        return (float)processedNarrativeSectionKeys.Count / sections.Keys.Count;
    }


    public void parseNarratives()
    {
        sections.Clear();

        MDebug.LogYellow("##############################################");
        TextAsset manifestFile = Resources.Load<TextAsset>("Narrative/manifest");
        MDebug.LogOrange("manifest: " + manifestFile);

        // Splitting on '\n' alone keeps any '\r' at the end of a path, so the load for that entry
        // may return null and be logged as unparsable.
        string[] filePaths = manifestFile.text.Split('\n');
        for (int k = 0; k < filePaths.Length; k++)
        {
            string path = filePaths[k].Replace("/Resources/", string.Empty);
            TextAsset theAsset = Resources.Load<TextAsset>(path);
            if (theAsset == null)
            {
                MDebug.LogOrange("CANNOT PARSE: " + path);
            }
            else
            {
                parseFlatNarrativeFile(theAsset.text);
            }
        }
    }

    // we are using this during development only . . 
    // re/load a single file for narrative - assumes narrative exists elsewhere
    public void reloadFlatNarrative(string fullPath)
    {
        MDebug.LogPink(fullPath);

        string raw = SystemHelper.stringWithContentsOfFile(fullPath);

        if (String.IsNullOrEmpty(raw))
        {
            return; 
        }

        parseFlatNarrativeFile(raw);
    }

    public static string cacheFileName(string fileID)
    {
        return fileID + "_local.txt";
    }


    /// <summary>
    /// A "file:" line both closes the section being collected and switches the fileID for every
    /// later section, so one text asset can hold several files; the returned value is the last
    /// fileID seen, or the argument when the text has no "file:" line.
    /// </summary>
    public string parseFlatNarrativeFile(string rawContent, string fileID = "base")
    {
        string[] lines = rawContent.Split('\n');
        List<string> currentSectionLines = new List<string>();

        // This is the classic parseing of the file into chunks -
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Length < 1)
            {
                continue;
            }
            // The "file:" line itself is kept in no section.
            if (lines[i].StartsWithFast("file:"))
            {
                if (currentSectionLines.Count > 0)
                {
                    createSection(fileID, currentSectionLines); // new section
                }
                currentSectionLines.Clear();
                fileID = argIDFromLine(lines[i]);
                // Every "file:" line adds to this list, so reloading a file adds its ID again;
                // fileIDIsFlat only asks whether it is present, so duplicates do no harm there.
                flatFileIDs.Add(fileID);
                continue;
            }
            else if (lines[i].StartsWithFast("//")) // comments
            {
                // this was a comment, no reason to store the line
                continue;
            }
            else  if (lines[i].StartsWithFast("::")) // standard section
            {
                // Each "::" line starts a new section, and the header line is added below as its
                // first line; lines before any header join the same pending block.
                if (currentSectionLines.Count > 0)
                {
                    createSection(fileID, currentSectionLines); // new section
                }
                currentSectionLines.Clear();
            }

            currentSectionLines.Add(lines[i]); // simply collect all the lines
        }

        // finish off the lines
        if (currentSectionLines.Count > 0)
        {
            createSection(fileID, currentSectionLines); // new section
        }

        return fileID;
    }

    private NarrativeSection createSection(string fileID, List<string> rawLines)
    {
        NarrativeSection section = new NarrativeSection(fileID, rawLines);
        // A later section with the same key replaces the earlier one, which is how
        // reloadFlatNarrative overwrites content that is already loaded.
        sections[section.sectionKey] = section;
        return section;
    }

    /// <summary>
    /// The "::" pattern is tried first so section headers give the word after "::"; the looser
    /// pattern then matches "file: name" style lines, for example "file: intro" gives "intro".
    /// </summary>
    static public string argIDFromLine(string raw)
    {
        // drop the prefix ::
        Regex idParsingRgx = new Regex(@"::\W*([\w_]+)");
        Match m = idParsingRgx.Match(raw);
        if (m.Success)
        {
            return m.Groups[1].Value;
        }

        idParsingRgx = new Regex(@"\w*:\W*([\w_]+)");
        m = idParsingRgx.Match(raw);
        if (m.Success)
        {
            return m.Groups[1].Value;
        }
        // Only reached when neither pattern matches, so every such line shares this ID.
        return "none"; // shouldn't be possible
    }

    public static string systemNarrativeFile()
    {
        return EnvironmentController.stringForKey("system twine file");
    }

    public static string toTitleCase(string raw)
    {
        // Built once and cached with an en-US culture, so title casing does not depend on the
        // device's culture.
        if (textInfo == null)
        {
            textInfo = new System.Globalization.CultureInfo("en-US", false).TextInfo;
        }
        // Lower-casing first lets ToTitleCase fix words in all capitals, which it would otherwise
        // leave alone; "BIG WIN" becomes "Big Win".
        return textInfo.ToTitleCase(raw.ToLower());
    }

    public List<string> allSectionKeys()
    {
        List<string> result = new List<string>();
        List<NarrativeSection> theSections = allSections();
        for (int i = 0; i < theSections.Count; i++)
        {
            result.Add(theSections[i].sectionKey);
        }
        return result;
    }

    public List<NarrativeSection> allSections()
    {
        return new List<NarrativeSection>(sections.Values);
    }

    public List<string> allFileIDs()
    {
        // Used as a set so each fileID appears once whatever the number of its sections.
        Dictionary<string, string> uniqueFileIDs = new Dictionary<string, string>();
        List<NarrativeSection> theSections = allSections();
        for (int i = 0; i < theSections.Count; i++)
        {
            uniqueFileIDs[theSections[i].fileID] = theSections[i].fileID;
        }
        return new List<string>(uniqueFileIDs.Keys);
    }

    public List<NarrativeSection> startNodes(string fileID)
    {
        List<NarrativeSection> nodes = nodesInFile(fileID);
        List<NarrativeSection> starts = new List<NarrativeSection>();
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i].entryPoint)
            {
                starts.Add(nodes[i]);
            }
        }
        return starts;
    }

    public List<NarrativeSection> nodesInFile(string fileID)
    {
        List<NarrativeSection> theSections = allSections();
        List<NarrativeSection> fileSections = new List<NarrativeSection>();
        for (int i = 0; i < theSections.Count; i++)
        {
            if (theSections[i].fileID == fileID)
            {
                fileSections.Add(theSections[i]);
            }
        }
        return fileSections;
    }

    /// <summary>
    /// Records, on each destination section, the keys of the sections that can lead to it;
    /// destinations that do not exist are skipped.
    /// </summary>
    private void processAllExits()
    {
        List<NarrativeSection> theSections = allSections();
        for (int i = 0; i < theSections.Count; i++)
        {
            processExits(theSections[i]);
        }
    }

    private void processExits(NarrativeSection theSection)
    {
        for (int i = 0; i < theSection.options.Count; i++)
        {
            markEntrance(theSection.options[i], theSection.sectionKey);
        }
    }

    private void markEntrance(NarrativeOption theOption, string sourceKey)
    {
        var destinations = theOption.allPossibleDestinations();
        for(int i = 0 ; i < destinations.Count; i++)
        {
            var dest = destinations[i];
            var section = NarrativeController.instance.sectionWithKey(dest);
            if (section != null)
            {
                section.entrances.Add(sourceKey);
            }
        }
    }

    public static List<string> findQuotedStrings(string raw)
    {
        List<string> results = new List<string>();
        // Returns the text between each pair of double quotes, without the quotes; empty quotes ""
        // are not matched.
        Regex r = new Regex(@"""([^""]+)""");
        MatchCollection mc = r.Matches(raw);
        for (int i = 0; i < mc.Count; ++i)
        {
            results.Add(mc[i].Groups[1].Value);
        }
        return results;
    }

    public bool fileIDIsFlat(string fileID)
    {
        for(int i = 0; i < flatFileIDs.Count; i++)
        {
            // Ignores case, so "Intro" and "intro" count as the same flat file.
            if (flatFileIDs[i].Equals(fileID, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

}
