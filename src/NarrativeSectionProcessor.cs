/*
 * Expands the markup of a narrative section into display text and runs the game actions embedded
 * in it. processSection feeds the section body, each option's content and each option's link
 * through processContent. processContent rewrites ${...} into markers, replaces each {key: ...}
 * command with the string returned by its handler in actionMap, then fills the markers with
 * variable values or names. Handlers share state with the processor: integer variables in context
 * persist across sections, weighted tables in tableMap last for one section, and jump commands
 * record jumpSection, which processSection follows after the whole section is done. Include
 * commands recurse into processContent for the same section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class NarrativeSectionProcessor {

    /// <summary>
    /// Section whose text is being expanded. Commands add bubbles to it and flag it when they jump
    /// or include, and bare section IDs are resolved against its fileID.
    /// </summary>
    public NarrativeSection sectionBeingProcessed;
    /// <summary>
    /// Created on first use by coachForArg and reused for every later coach reference;
    /// theCommissioner works the same way through commissionerForArg.
    /// </summary>
    Coach theCoach;
    Commissioner theCommissioner;

    /// <summary>
    /// One parser instance is reused for every command. A handler that expands nested content, as
    /// the include handlers do, must read all its own arguments first, because the inner commands
    /// overwrite this object.
    /// </summary>
    Command theCommand = new Command(null);

    /// <summary>
    /// Narrative variables keyed by lower-cased name. processSection does not clear this map, so
    /// values set while processing one section stay readable in sections this instance processes
    /// later.
    /// </summary>
    Dictionary<string, int> context = new Dictionary<string, int>();
    Dictionary<string, Func<Command, string>> actionMap = new Dictionary<string, Func<Command, string>>();
    /// <summary>
    /// Weighted tables built by table: commands. The map is cleared at the start of each
    /// processSection, so a table must be filled earlier in the same section, or in content it
    /// includes, than the command that draws from it.
    /// </summary>
    Dictionary<string, LootDropTable> tableMap = new Dictionary<string, LootDropTable>();

    /// <summary>
    /// Target recorded by jump commands. Each jump overwrites it, so when several fire, the last
    /// one processed wins.
    /// </summary>
    NarrativeSection jumpSection;

    private LogicEvaluator logicEvaluator = new LogicEvaluator();

    public NarrativeSectionProcessor() {
		loadCommandMap();
	}

    /// <summary>
    /// Case-sensitive lookup used by fastParseDisplayMode; any name not listed falls back to
    /// narrative.
    /// </summary>
    static Dictionary<string, NarrativeDisplayMode> displayModeParse = new Dictionary<string, NarrativeDisplayMode> {
        { "narrative", NarrativeDisplayMode.narrative } ,
        { "chat", NarrativeDisplayMode.chat } ,
        { "inline", NarrativeDisplayMode.inline } ,
        { "twitter", NarrativeDisplayMode.twitter } ,
        { "email", NarrativeDisplayMode.email },
        { "tournament", NarrativeDisplayMode.tournament },
    };

    //MARK: Section Processing
    public NarrativeSection processSection(NarrativeSection theSection) {
		// Per-section state is reset first: the tables, the jump target, then the section's
		// content. Options are expanded even when a jump was requested. Only after that is the
		// jump followed: the target is processed from scratch by a recursive call, and its result
		// is returned in place of this section, one recursion per hop.
		sectionBeingProcessed = theSection;
        clearTables();
        theSection.clearContent();

        jumpSection = null;
        
        //Content
        theSection.appendContent(processContent(theSection.preprocessedContent()));

        //Options
        for (int z = 0; z < theSection.options.Count; z++) {
            theSection.options[z].clearContent();
            theSection.options[z].appendContent(processContent(theSection.options[z].preprocessedContent()));
            theSection.options[z].setLink(processContent(theSection.options[z].preprocessedLink()));
        }
        
        if (jumpSection != null) {
            return processSection(jumpSection);
        }

        return theSection;
    }

    /// <summary>
    /// Collects the text inside every {...} pair with the braces removed, in order of appearance,
    /// e.g. "{a&gt;1}{b}" gives ["a&gt;1", "b"]. Each match is cut from the buffer and the search
    /// restarts from the beginning. Null or empty input gives an empty list.
    /// </summary>
    public static List<string> processRequirements(string rawRequirements) {
        var result = new List<string>();
        if (string.IsNullOrEmpty(rawRequirements)) {
            return result;
        }

        var buffer = new StringBuilder(capacity: 1000);
        buffer.Append(rawRequirements);

        var commandRegex = new Regex(@"\{.*?\}");
        var match = commandRegex.Match(buffer.ToString());
        while (match.Success) {
            buffer.Remove(match.Index, match.Length);
            var command = match.Groups[0].Value;
            command = command.Replace("{", string.Empty);
            command = command.Replace("}", string.Empty);
            result.Add(command);
            match = commandRegex.Match(buffer.ToString());
        }
        return result;
    }

    /// <summary>
    /// Null or empty content yields an empty string. After the passes below, runs of spaces
    /// collapse to one and a space right after a newline is dropped, so removed commands leave no
    /// gaps.
    /// </summary>
    string processContent(string content) {
        if (string.IsNullOrEmpty(content)) {
            return string.Empty;
        }

		var buffer = new StringBuilder(capacity: 1000);
        buffer.Append(content);

        //inline display
        var regex = new Regex(@"\$\{([^\}]*)\}");
        // Rewrites each ${expr} into a %%expr%%% marker so the command pass cannot mistake it for
        // a command. Markers are resolved only after every command has run, so ${x} shows x as
        // left by all set: commands in the text, wherever they appear.
        var match = regex.Match(buffer.ToString());
        while (match.Success) {
            buffer.Remove(match.Index, match.Length);
            buffer.Insert(match.Index, "%%" + match.Groups[1].Value + "%%%");
            match = regex.Match(buffer.ToString());
        }

        //Commands
        regex = new Regex(@"\{([\w_]+:[^\}^\{]*)\}");
        // Matches only commands with no braces inside their arguments, and rescans from the start
        // after each replacement. Commands therefore run left to right, and a nested command is
        // replaced first; the outer one then matches with the nested result as its text. A
        // handler's output is inserted in place and is matched again if it forms a command.
        match = regex.Match(buffer.ToString());
        while (match.Success) {
            buffer.Remove(match.Index, match.Length);
            var processed = processCommand(match.Groups[1].Value);
            buffer.Insert(match.Index, processed);
            match = regex.Match(buffer.ToString());
        }

        //Variables in ${}
        regex = new Regex(@"%%([^\%]*)%%%");
        // Resolves the markers from the first pass, plus any that handler output carried in,
        // through replaceVariable.
        match = regex.Match(buffer.ToString());
        while (match.Success) {
            buffer.Remove(match.Index, match.Length);
            buffer.Insert(match.Index, replaceVariable(match.Groups[1].Value));
            match = regex.Match(buffer.ToString());
        }

        //Variables in Bubbles
        for (var b = 0; b < sectionBeingProcessed.bubbles.Count; b++) {
            // Bubble commands take their text out of the buffer, so markers that ended up in
            // bubble text are resolved here, for every bubble of the section, each time
            // processContent runs.
            match = regex.Match(sectionBeingProcessed.bubbles[b].processedContent.ToString());
            while (match.Success) {
                sectionBeingProcessed.bubbles[b].processedContent.Remove(match.Index, match.Length);
                sectionBeingProcessed.bubbles[b].processedContent.Insert(match.Index, replaceVariable(match.Groups[1].Value));
                match = regex.Match(sectionBeingProcessed.bubbles[b].processedContent.ToString());
            }
        }

        //remove double spaces
        var singlePass = Regex.Replace(buffer.ToString(), " +", " ");

        //remove space after newline
        return Regex.Replace(singlePass, @"\n ", "\n");
    }

    /// <summary>
    /// A name_ prefix resolves a speaker or team name, e.g. "name_p2" becomes nameForArg("p2").
    /// Anything else is evaluated as an expression over context and printed as an integer.
    /// </summary>
    string replaceVariable(string variableName) {
        if (variableName.StartsWithFast("name_")) {
            return nameForArg(variableName.Substring(5));
        }
        return conditionalValue(variableName).ToString();
    }

    /// <summary>
    /// Parses into the shared Command and dispatches it; the returned string replaces the command
    /// in the text.
    /// </summary>
    string processCommand(string commandString) {
        theCommand.setNarrativeCommand(commandString);
        return executeCommand(theCommand);
    }

    /// <summary>
    /// Linear scan returning the first position of checkFor, or -1 when it is absent or raw is
    /// empty.
    /// </summary>
    int indexOfFirst(string raw, char checkFor) {
        for (int i = 0; i < raw.Length; i++) {
            if (raw[i] == checkFor) {
                return i;
            }
        }
        return -1;
    }

    string executeCommand(Command command) {
        // Handlers are registered under keys ending in a colon, so command[0] must match that
        // form, e.g. "set:". An unknown key is logged, and the command is removed from the text
        // without output.
        if (actionMap.TryGetValue(command[0], out var value)) {
            return value(command);
        } else {
			MDebug.LogOrange("CANNOT FIND COMMAND FOR: " + command[0]);
            return string.Empty;
        }
    }

    public void clearTables() {
        tableMap.Clear();
    }

    public void addContext(string varName, int value) {
        // Names are lower-cased here and in contextForKey, so variable names are case-insensitive;
        // an existing value is overwritten.
        context[varName.ToLower()] = value;
    }

    /// <summary>
    /// Registers every command handler. Keys are matched case-sensitively, which is why showui: and
    /// showUI: are both listed; either: is an alias of randompick:. Each handler returns the text
    /// that replaces its command, which is empty for pure actions.
    /// </summary>
    void loadCommandMap() {
		actionMap["echo:"] = engineEcho;
		actionMap["echoEval:"] = engineEchoEval;
		actionMap["showui:"] = engineShowUI;
		actionMap["showUI:"] = engineShowUI;

        actionMap["br:"] = addLineBreak;
        actionMap["name:"] = playerName;
        actionMap["randompick:"] = randomPick;
        actionMap["either:"] = randomPick;
        actionMap["pronoun:"] = pickPronoun;

        actionMap["roll:"] = roll;
        actionMap["rollCheck:"] = rollCheck;

        actionMap["set:"] = setValue;
        actionMap["show:"] = showValue;
        actionMap["showIf:"] = showIfCondition;
        actionMap["setIf:"] = setIfCondition;
        actionMap["jumpIf:"] = jumpIfCondition;
        actionMap["includeIf:"] = includeIfCondition;

        actionMap["jump:"] = jumpToSection;
        actionMap["include:"] = includeSection;
        actionMap["tableBagInclude:"] = tableBagInclude;

        actionMap["statSet:"] = statSet;
        actionMap["statSetIf:"] = statSetIf;
        actionMap["stat:"] = stat;
        actionMap["table:"] = addTableEntry;
        actionMap["tableJump:"] = tableJump;
        actionMap["tableBagJump:"] = tableBagJump;
        actionMap["tableShow:"] = tableShow;
        actionMap["assignTags:"] = assignTags;
        actionMap["dropTags:"] = dropTags;
        actionMap["modLAS:"] = modLAS;
        actionMap["statusTagSet:"] = statusTagSet;
        actionMap["bubble:"] = setAthleteBubble;
        actionMap["checkTag:"] = checkTag;

        actionMap["cashSet:"] = cashSet;
    }

    //MARK: Command Functions
    string jumpToSection(Command theCommand) {
        // Only records the target. The jump happens after processSection finishes this section's
        // content and options.
        string sectionToJumpTo = theCommand[1];
        setJumpSection(sectionToJumpTo);
        return string.Empty;
    }

    string checkTag(Command theCommand) {
        // Argument 2 is a tag, negated by a leading !, and argument 3 is returned when the test
        // holds. E.g. the tag "!injured" shows the text only when the athlete lacks "injured".
        Athlete matchedAthlete = memberForArg(theCommand[1]);
        string statusTag = theCommand[2]; 

        if (statusTag.StartsWithFast("!")) {
            statusTag = statusTag.Substring(1);
            if (!matchedAthlete.hasTag(statusTag)) {
                return theCommand[3];
            }
            else {
                return string.Empty;
            }
            
        }

        if (matchedAthlete.hasTag(statusTag)) {
            return theCommand[3];
        }
        return string.Empty;
    }

    string addTableEntry(Command theCommand) {
        string tableID = theCommand[1];
        string outcomeID = theCommand[2];
        // Argument 3 is the weight. Entries for one table accumulate until the next clearTables.
        int weight = theCommand.intForArg(3);

        if (!tableMap.ContainsKey(tableID)) {
            tableMap[tableID] = new LootDropTable();
        }
        tableMap[tableID].addEntry(new LootEntry(outcomeID, weight));
        return string.Empty;
    }

    string tableJump(Command theCommand) {
        var rawTableID = theCommand[1];
        if (tableMap.ContainsKey(rawTableID)) {
            // An unknown table ID does nothing and leaves any earlier jump target in place.
            setJumpSection(tableMap[rawTableID].dropLoot(true));
        }

        return string.Empty;
    }

    string tableBagJump(Command theCommand) {
        var rawTableID = theCommand[1];
        if (tableMap.ContainsKey(rawTableID)) {
            // Same as tableJump, but draws with dropLootFromBag.
            setJumpSection(tableMap[rawTableID].dropLootFromBag());
        }

        return string.Empty;
    }

    string tableBagInclude(Command theCommand) {
        var rawTableID = theCommand[1];
        if (tableMap.ContainsKey(rawTableID)) {
            // Expands the drawn section inline through includeSection instead of jumping to it.
            return includeSection(tableMap[rawTableID].dropLootFromBag());
        }

        return string.Empty;
    }

    string tableShow(Command theCommand) {
        var rawTableID = theCommand[1];
        if (tableMap.ContainsKey(rawTableID)) {
            // Shows the drawn outcome ID itself as text.
            return tableMap[rawTableID].dropLoot(true);
        }
        return string.Empty;
    }

    string jumpIfCondition(Command theCommand) {
        var rawConditional = theCommand[1];
        var sectionToJumpTo = theCommand[2];
        // Any positive evaluation counts as true; see evaluateConditional.
        if (evaluateConditional(rawConditional)) {
            setJumpSection(sectionToJumpTo);
        }
        return string.Empty;
    }

    string stat(Command theCommand) {
        Athlete matchedAthlete = memberForArg(theCommand[1]);
        string statName = theCommand[2];
        var statRep = matchedAthlete.valueForStat(statName).ToString();
        // Reads stat argument 2 of the athlete named by argument 1. With four arguments, the value
        // is stored through setValue into the variable named by argument 3 and nothing is shown;
        // otherwise the value itself is the output.
        if (theCommand.argCount == 4) {
            string varName = theCommand[3];
            setValue(varName, statRep);
            return string.Empty;
        }
        else {
            return statRep;
        }
    }

    string statSetIf(Command theCommand) {
        // Argument 1 is the condition. Arguments 2 to 4 follow statSet's order, and the stat name
        // "name" renames the athlete instead of setting a stat.
        if (evaluateConditional(theCommand[1])) {
            Athlete matchedAthlete = memberForArg(theCommand[2]);
            string statName = theCommand[3];
            if (statName == "name") {
                matchedAthlete.conjurerName = theCommand[4];
            } else {
                setStatValue(matchedAthlete, statName, theCommand[4]);
            }
        }

        return string.Empty;
    }

    string modLAS(Command theCommand) {
        var reason = theCommand[1];
        // Argument 1 is passed as the reason, always with the source "Narrative Event".
        LASManager.instance.trackScore(reason, "Narrative Event");
        return string.Empty;
    }

    string dropTags(Command theCommand) {
        Athlete matchedAthlete = memberForArg(theCommand[1]);
        // Every argument from 2 on is a tag to remove.
        for (var i = 2; i < theCommand.argCount; i++) {
            string statusTag = theCommand[i];
            matchedAthlete.removeStatusTag(statusTag);
        }
        return string.Empty;
    }

    string assignTags(Command theCommand) {
        // A subject starting with t targets a team through playersOnTeam and applies only the tag
        // in argument 2 to each athlete. Otherwise, every argument from 2 on is added to one
        // athlete.
        if (theCommand[1].StartsWithFast("t")) {
            assignTagForTeam(theCommand);
            return string.Empty;
        }

        Athlete matchedAthlete = memberForArg(theCommand[1]);
        for (var i = 2; i < theCommand.argCount; i++) {
            string statusTag = theCommand[i];
            matchedAthlete.addStatusTag(statusTag);
        }
        return string.Empty;
    }

    string statSet(Command theCommand) {
        // Team subjects (t prefix) set the stat on every athlete from playersOnTeam. "name"
        // renames one athlete, and other stats go through setStatValue's absolute, relative or
        // expression forms.
        if (theCommand[1].StartsWithFast("t")) {
            statSetForTeam(theCommand);
            return string.Empty;
        }
        Athlete matchedAthlete = memberForArg(theCommand[1]);
        string statName = theCommand[2];
        if (statName == "name") {
            matchedAthlete.conjurerName = theCommand[3];
            return string.Empty;
        }
        setStatValue(matchedAthlete, statName, theCommand[3]);

        return string.Empty;
    }

    string cashSet(Command theCommand) {
        // Argument 1 is a signed amount and the remaining arguments form the label, each followed
        // by a space. E.g. -50 with "repair bill" spends 50 labelled "repair bill ". Zero and
        // positive amounts are paid in.
        int amount = theCommand.intForArg(1);
        string label = string.Empty;
        for(var i = 2; i < theCommand.argCount; i++) {
            label += theCommand[i] + " ";
        }
        if (amount < 0) {
            TeamController.instance.spend(Mathf.Abs(amount), label, true);
        } else {
            TeamController.instance.getPaid(amount, true, label, true);
        }
        return string.Empty;
    }

    List<Athlete> playersOnTeam(string teamDesignation) {
        // t1 and t2 pick the team of athlete1 or athlete2; any other designation falls back to the
        // current roster.
        if (teamDesignation.StartsWithFast("t1")) {
            Team team = LeagueManager.instance.teamForAthlete(TeamController.instance.athlete1());
            return team.getCurrentAthletesOnTeam();
        } else if (teamDesignation.StartsWithFast("t2")) {
            Team team = LeagueManager.instance.teamForAthlete(TeamController.instance.athlete2());
            return team.getCurrentAthletesOnTeam();
        }
        return TeamController.instance.currentRoster();
    }

    void assignTagForTeam(Command theCommand) {
        var statusTag = theCommand[2];
        List<Athlete> matchedAthletes = playersOnTeam(theCommand[1]);
        
        for (int i = 0; i < matchedAthletes.Count; i++) {
            matchedAthletes[i].addStatusTag(statusTag);
        }
    }

    void statSetForTeam(Command theCommand) {
        var statName = theCommand[2];
        var rawValue = theCommand[3];
        List<Athlete> matchedAthletes = playersOnTeam(theCommand[1]);
        for (int i = 0; i < matchedAthletes.Count; i++) {
            setStatValue(matchedAthletes[i], statName, rawValue);
        }
    }

    void setStatValue(Athlete athlete, string statName, string rawValue) {
        // An empty value sets 0. A leading = evaluates the rest with
        // EnvironmentController.intForKey, not with narrative variables. A leading + or - adds to
        // the current value, and anything else is parsed as an absolute integer without clamping.
        if (rawValue.Length == 0) {
            athlete.setStat(statName, 0);
            return;
        }
        var firstcharacter = rawValue[0];
        if (firstcharacter == '=') {
            //set value equal conditional
            var value = logicEvaluator.evaluateString(rawValue.Substring(1), EnvironmentController.intForKey);
            athlete.setStat(statName, value);
        } else if (firstcharacter == '+' || firstcharacter == '-') {
            //relative set
            var current = athlete.valueForStat(statName);
            current += MathfExtensions.parseFloat(rawValue);
            // Only relative changes are clamped to the stat's range: a current value of 8 with
            // "+5" and an upper bound of 10 gives 10.
            var statMeta = StatManager.getStatMeta(statName);
            if (current < statMeta.lowerRangeValue) {
                current = statMeta.lowerRangeValue;
            }
            if (current > statMeta.upperRangeValue) {
                current = statMeta.upperRangeValue;
            }
            athlete.setStat(statName, current);
        } else {
            //set value
            athlete.setStat(statName, MathfExtensions.parseInt(rawValue));
        }
    }
	
    string statusTagSet(Command theCommand) {
        Athlete matchedAthlete = memberForArg(theCommand[1]);
        string statusTag = theCommand[2];

        setStatusTag(matchedAthlete, statusTag);

        return string.Empty; 
    }

    void setStatusTag(Athlete athlete, string statusTag) {
        athlete.addStatusTag(statusTag);
    }

    void setJumpSection(string sectionID) {
        // The section is flagged before the lookup, whatever it finds. "file:section" addresses
        // another file by splitting at the colon, while a bare ID is looked up in the current
        // section's file.
        sectionBeingProcessed.containsJumpOrInclude = true;
        if (sectionID.Contains(":")) {
            string[] splitSectionString = sectionID.Split(':');
            string comboKey = NarrativeSection.combinedKey(splitSectionString[1], splitSectionString[0]);
            jumpSection = NarrativeController.instance.sectionWithKey(comboKey);
        } else {
            string comboKey = NarrativeSection.combinedKey(sectionID, sectionBeingProcessed.fileID);
            jumpSection = NarrativeController.instance.sectionWithKey(comboKey);
        }
    }

    string includeSection(Command theCommand) {
        var sectionToJumpTo = theCommand[1];
        return includeSection(sectionToJumpTo);
    }

    string includeIfCondition(Command theCommand) {
        var rawConditional = theCommand[1];
        var sectionToJumpTo = theCommand[2];
        if (evaluateConditional(rawConditional)) {
            return includeSection(sectionToJumpTo);
        }
        return string.Empty;
    }

    /// <summary>
    /// Resolves the key the same way as setJumpSection but expands the section's content in place.
    /// Its commands therefore share this section's context, tables and bubbles. A section that is
    /// not found contributes empty text.
    /// </summary>
    string includeSection(string sectionID) {
        string comboKey = string.Empty;

		sectionBeingProcessed.containsJumpOrInclude = true;

		if (sectionID.Contains(":"))
		{
			string[] splitSectionString = sectionID.Split(':');
            comboKey = NarrativeSection.combinedKey(splitSectionString[1], splitSectionString[0]);
		}
		else
		{
            comboKey = NarrativeSection.combinedKey(sectionID, sectionBeingProcessed.fileID);
        }

        var sectionToInclude = NarrativeController.instance.sectionWithKey(comboKey);
        if (sectionToInclude == null) {
            return string.Empty;
        }
        
        return processContent(sectionToInclude.preprocessedContent());
    }

    /// <summary>
    /// Argument 2 is shown verbatim when the condition is positive. Any markers in it are resolved
    /// by processContent's variable pass.
    /// </summary>
    string showIfCondition(Command theCommand) {
        var rawConditional = theCommand[1];
        var content = theCommand[2];
        if (evaluateConditional(rawConditional)) {
            return content;
		}
		return string.Empty;
	}

    string setIfCondition(Command theCommand) {
        var rawConditional = theCommand[1];
        var varName = theCommand[2];
        var valueToSet = theCommand[3];
        if (evaluateConditional(rawConditional)) {
            setValue(varName, valueToSet);
        }
        return string.Empty;
    }

    /// <summary>
    /// The arguments are the variable name and a raw value in one of setValue's forms.
    /// </summary>
    string setValue(Command theCommand) {
        string varName = theCommand[1];

        string rawValue = theCommand[2];
        setValue(varName, rawValue);
        return string.Empty;
    }

    void setValue(string varName, string rawValue) {
        // An empty value stores 0. A leading = stores the evaluated expression. A leading + or -
        // adds the parsed value to the current one, so x = 3 with "+2" gives 5 and with "-2" gives
        // 1. Anything else stores the parsed integer, so a plain negative number always acts as a
        // decrement.
        if (rawValue.Length == 0) {
            addContext(varName, 0);
            return;
        }
        var firstcharacter = rawValue[0];
        if (firstcharacter == '=') {
            //set value equal conditional
            var value = conditionalValue(rawValue.Substring(1));
            addContext(varName, value);
        } else if (firstcharacter == '+' || firstcharacter == '-') {
            //relative set
            var current = contextForKey(varName);
            current += MathfExtensions.parseInt(rawValue);
            addContext(varName, current);
        } else {
            //set value
            addContext(varName, MathfExtensions.parseInt(rawValue));
        }
    }

    //{roll:RandomResult 2 5}

    string roll(Command theCommand) {
        // Four arguments give a uniform integer from argument 2 up to but not including argument
        // 3, so 2 5 yields 2, 3 or 4. Otherwise, argument 2 is dice notation if it contains d, or
        // else an exclusive upper bound counted from 0. The result is stored in the variable named
        // by argument 1 and never shown.
        var rollSetting = 0;
        var varNameToSet = theCommand[1];
        if (theCommand.argCount == 4) {
            rollSetting = UnityEngine.Random.Range(theCommand.intForArg(2), theCommand.intForArg(3));
            addContext(varNameToSet, rollSetting);
            return string.Empty;
        }

        var rawDice = theCommand[2];
        if (rawDice.Contains("d")) {
            rollSetting = diceRoll(rawDice);
            addContext(varNameToSet, rollSetting);
            return string.Empty;
        }
        
        rollSetting = UnityEngine.Random.Range(0, theCommand.intForArg(2));
        addContext(varNameToSet, rollSetting);
        return string.Empty;
    }

    /// <summary>
    /// Parses a count, a size and a trailing modifier. E.g. "2d6+3" sums two rolls of 1 to 6 and
    /// adds the parsed "+3". The regex is not anchored, so text before the count is ignored.
    /// Unparseable input is logged and yields 1.
    /// </summary>
    public static int diceRoll(string rawDice) {
        var diceRegex = @"(\d+)d(\d+)(.*)";
        var regex = new Regex(diceRegex);
        var match = regex.Match(rawDice);
        if (!match.Success) {
            MDebug.LogGreen($"CANNOT PARSE DICE: {rawDice}");
            return 1;
        }
        var diceCount = MathfExtensions.parseInt(match.Groups[1].Value);
        var diceSize = MathfExtensions.parseInt(match.Groups[2].Value);
        var modifier = MathfExtensions.parseInt(match.Groups[3].Value);

        var results = 0;
        for(var rolls = 0; rolls < diceCount;rolls++) {
            results += UnityEngine.Random.Range(0, diceSize) + 1;
        }
        return results + modifier;
    }

    string showValue(Command theCommand) {
        // A missing variable shows as 0.
        var varNameToCheck = theCommand[1];
        return contextForKey(varNameToCheck).ToString();
    }

    string rollCheck(Command theCommand) {
        // Argument 1 is evaluated to n, and argument n+1 is returned; an n past the end returns
        // the last argument. E.g. with options a, b, c after the expression, n = 2 returns b and n
        // = 9 returns c.
        var checkToRunCount = conditionalValue(theCommand[1]);
        if (theCommand.argCount > checkToRunCount + 1) {
            return theCommand[checkToRunCount + 1];
        }
        return theCommand[theCommand.argCount - 1];
    }

    string addLineBreak(Command theCommand) {
        return "\n";
    }

    string engineShowUI(Command theCommand) {
        // Argument 1 names the UI to show; the command produces no text.
        MenuController.showUI(theCommand[1]);
        return string.Empty;
    }

	string engineEcho(Command theCommand) {
		MDebug.LogCornflowerBlue("[ENGINE ECHO] " + theCommand[1]);
		return string.Empty;
	}

	string engineEchoEval(Command theCommand) {
		var result = conditionalValue(theCommand[1]);
        MDebug.LogCornflowerBlue($"[ENGINE ECHO EVAL] {theCommand[1]} => {result}");
		return string.Empty;
	}
	string randomPick(Command theCommand) {
		// Picks uniformly among arguments 1 to argCount-1. With three options, Range(0, 3) + 1
		// gives index 1, 2 or 3.
		var pickCount = theCommand.argCount - 1;
		var pickIndex = UnityEngine.Random.Range(0, pickCount) + 1;
		return theCommand[pickIndex];
	}

    string playerName(Command theCommand) {
        return nameForArg(theCommand[1]);
    }

    string pickPronoun(Command theCommand) {
        // Argument 1 names the character, and arguments 2, 3 and 4 are the masculine, feminine and
        // neutral words. Coaches and commissioners are checked before athletes. No match gives
        // "ERROR", and a pronoun outside these three gives empty text.
        StatPronoun pronoun = StatPronoun.neutral;
        //find our character
        Coach matchedCoach = coachForArg(theCommand[1]);
        Commissioner matchedCommissioner = commissionerForArg(theCommand[1]);
        if (matchedCoach == null && matchedCommissioner == null) {
            Athlete matchedAthlete = memberForArg(theCommand[1]);
            if (matchedAthlete == null) {
                return "ERROR";
            } else {
                pronoun = matchedAthlete.getPronouns();
            }
        } else if (matchedCoach != null) {
            pronoun = matchedCoach.pronouns;
        } else {
            pronoun = matchedCommissioner.pronouns;
        }

        //pick our pronoun
        if (pronoun == StatPronoun.masc) {
            return theCommand[2];
        } else if (pronoun == StatPronoun.feminine) {
            return theCommand[3];
        } else if (pronoun == StatPronoun.neutral) {
            return theCommand[4];
        }
        return string.Empty;
    }


    //Pick by ID
    Coach coachForArg(string arg) {
        // Any argument starting with coach maps to the single lazily created Coach.
        if (!arg.StartsWithFast("coach")) {
            return null;
        }

        if (theCoach == null) {
            theCoach = new Coach();
        }
        return theCoach;
    }

    //Pick by ID
    Commissioner commissionerForArg(string arg) {
        // Any argument starting with commiss maps to the single lazily created Commissioner.
        if (!arg.StartsWithFast("commiss")) {
            return null;
        }

        if (theCommissioner == null) {
            theCommissioner = new Commissioner();
        }
        return theCommissioner;
    }

    Athlete memberForArg(string arg) {
        // Coach and commissioner prefixes give null, so callers that check those first are not
        // shadowed. "p3" is one-based and becomes roster index 2. An argument starting with 2
        // gives athlete2, and anything else, including an unrecognised one, gives athlete1.
        if (arg.StartsWithFast("coach")) {
            return null;
        }
        if (arg.StartsWithFast("commiss")) {
            return null;
        }
        if (arg.StartsWithFast("p")) {
            int team_p_number = MathfExtensions.parseInt(arg.Substring(1));
            team_p_number--;
            return TeamController.instance.athleteAtIndex(team_p_number);
        }
        if (arg.StartsWithFast("2")) {
            return TeamController.instance.athlete2();
        }
        return TeamController.instance.athlete1();
    }

    int playerIndex(string arg) {
        // Uses the same prefixes as memberForArg but returns the one-based number, so "p3" gives
        // 3.
        if (arg.StartsWithFast("p")) {
            int team_p_number = MathfExtensions.parseInt(arg.Substring(1));
            return team_p_number;
        }
        if (arg.StartsWithFast("2")) {
            return 2;
        }
        return 1;
    }

    string teamNameForArg(string arg) {
        // If the team cannot be found, t1 and t2 fall through to the current team name at the end.
        if (arg.StartsWithFast("t1")) {
            var playerTeam = LeagueManager.instance.teamForAthlete(TeamController.instance.athlete1());
            if (playerTeam != null) {
                return NarrativeController.toTitleCase(playerTeam.teamName);
            }
        }
        if (arg.StartsWithFast("t2")) {
            var playerTeam = LeagueManager.instance.teamForAthlete(TeamController.instance.athlete2());
            if (playerTeam != null) {
                return NarrativeController.toTitleCase(playerTeam.teamName);
            }
        }
        if (arg.StartsWithFast("tOpposingTeam")) {
            //return last tournament
            //any player fixture, return the team index that is not player team
            var lastTournament = TournamentController.instance.getLastPlayerTournament();
            // The first player fixture of the last player tournament is used, and the first
            // team index in it other than the player's gives the name. If no name is found, the text falls back to
            // "they".
            var playerFixture = lastTournament.tournamentRound.fixturesInRound.FirstOrDefault(fixture => fixture.isPlayerFixture());
            string nameToReturn = String.Empty;
            if (playerFixture.teamA != TeamController.PlayerTeamFixtureIndex) {
                nameToReturn = LeagueManager.instance.teamWithFixtureIndex(playerFixture.teamA).teamName;
            } else if (playerFixture.teamB != TeamController.PlayerTeamFixtureIndex) {
                nameToReturn = LeagueManager.instance.teamWithFixtureIndex(playerFixture.teamB).teamName;
            }

            if (string.IsNullOrEmpty(nameToReturn)) {
                MDebug.LogError("[NarrativeSectionProcessor] Somehow the opposing team name could not be found!");
                return "they";
            }


            return NarrativeController.toTitleCase(nameToReturn);
        }
        return NarrativeController.toTitleCase(TeamController.instance.teamName());
    }

    string nameForArg(string arg) {
        // Team arguments start with t. Otherwise coach, commissioner and athlete are tried in that
        // order, each name is title-cased, and "ERROR" is returned when no athlete matches.
        if (arg.StartsWithFast("t")) {
            return teamNameForArg(arg);
        }
        //find our character
        Coach matchedCoach = coachForArg(arg);
        if (matchedCoach != null) {
            return NarrativeController.toTitleCase(matchedCoach.name);
        }
        Commissioner matchedCommissioner = commissionerForArg(arg);
        if (matchedCommissioner != null) {
            return NarrativeController.toTitleCase(matchedCommissioner.name);
        }

        Athlete matchedAthlete = memberForArg(arg);
        if (matchedAthlete == null) {
            return "ERROR";
        } else {
            return NarrativeController.toTitleCase(matchedAthlete.conjurerName);
        }
    }

    string setAthleteBubble(Command theCommand) {
        // Argument 1 names the speaker and argument 2 is the bubble text. A callout speaker,
        // matched case-insensitively, has no character, and a trailing + or - sets the bubble's
        // context. Coach, commissioner and athlete speakers are tried next, with playerIndex
        // giving the one-based slot.
        string rawDisplayContent = theCommand[2];
        
        if (theCommand[1].ToLower().StartsWithFast("callout")) {
            var bubble = new NarrativeBubble(rawDisplayContent, playerIndex(theCommand[1]));
            if (theCommand[1].EndsWithFast("+")) {
                bubble.context = "positive";
            } else if (theCommand[1].EndsWithFast("-")) {
                bubble.context = "negtive";
            }  else {
                bubble.context = string.Empty;
            }
            sectionBeingProcessed.bubbles.Add(bubble);
            return string.Empty;
        }

        Coach matchedCoach = coachForArg(theCommand[1]);
        if (matchedCoach != null) {
            var bubble = new NarrativeBubble(matchedCoach, rawDisplayContent, playerIndex(theCommand[1]));
            sectionBeingProcessed.bubbles.Add(bubble);
            return string.Empty;
        }
        Commissioner matchedCommissioner = commissionerForArg(theCommand[1]);
        if (matchedCommissioner != null) {
            var bubble = new NarrativeBubble(matchedCommissioner, rawDisplayContent, playerIndex(theCommand[1]));
            sectionBeingProcessed.bubbles.Add(bubble);
            return string.Empty;
        }

        Athlete matchedAthlete = memberForArg(theCommand[1]);
        var newBubble = new NarrativeBubble(matchedAthlete, rawDisplayContent, playerIndex(theCommand[1]));
        sectionBeingProcessed.bubbles.Add(newBubble);
        return string.Empty;
    }

    public static NarrativeDisplayMode fastParseDisplayMode(string raw) {
        // Null, empty and unlisted names all give narrative.
        if (string.IsNullOrEmpty(raw)) {
            return NarrativeDisplayMode.narrative;
        }

        return displayModeParse.TryGetValue(raw, out var value) ? value : NarrativeDisplayMode.narrative;
    }

    bool evaluateConditional(string rawConditional) {
        // Only a result above zero is true; zero and negative results are false.
        var result = logicEvaluator.evaluateString(rawConditional, contextForKey);
        if (result > 0) {
            return true;
        }
        return false;
    }

    int contextForKey(string key) {
        // A missing key reads as 0; keys are matched after lower-casing.
        int result = 0;
        return context.TryGetValue(key.ToLower(), out result) ? result : 0;
    }

    int conditionalValue(string rawConditional) {
        return logicEvaluator.evaluateString(rawConditional, contextForKey);
    }
}
