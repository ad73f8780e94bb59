/*
 * Defines a designer-authored narrative event asset, plus the stat threshold type used to decide
 * which athletes may take part. Engine commands starting with "NE_" can overwrite the severity,
 * score modifiers and tag lists through preprocess before the event is used. Candidates are
 * screened by willWorkWithInstigator and willWorkWithRecipient: banned tags reject, every needed
 * tag must be present, and then any one stat threshold is enough. runEvent stores both athletes in
 * fields that the outcome methods read later, so outcomes only act on the right athletes after
 * runEvent has run; it then hands the outcome delegates to NarrativeController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One stat threshold, serializable so it can be filled in on the asset in the inspector.
/// </summary>
[Serializable]
public class FilterableStat
{
    public string statId;
    public float value;
    public StatHigherLower statNeedsToBe;

    /// <summary>
    /// Both comparisons are inclusive. With value 50 and ThisOrHigher, 50 passes and 49.9 fails;
    /// with ThisOrLower, 50 passes and 50.1 fails.
    /// </summary>
    public bool areRequirementsMet(float valueBeingChecked)
    {
        if (statNeedsToBe == StatHigherLower.ThisOrHigher)
        {
            return valueBeingChecked >= value;
        }
        else if (statNeedsToBe == StatHigherLower.ThisOrLower)
        {
            return valueBeingChecked <= value;
        }
        // Any enum value other than the two handled above never meets the requirement.
        return false;
    }
}

[CreateAssetMenu(menuName = "Narrative Events/Generic Narrative Event", fileName = "New Narrative Event", order = 1)]
public class NarrativeEvent : ScriptableObject
{
    /// <summary>
    /// runEvent needs both narrativeId and fileId to be non-empty, otherwise it logs an error and
    /// shows nothing.
    /// </summary>
    public string narrativeId = string.Empty;
    public string fileId = string.Empty;

    public NarrativeEventType eventType;

    [Tooltip("Topic of the event, matches an attitude stat name that could be rolled. Doesn't matter if an act of god event.")]
    public string eventTopic;
    /// <summary>
    /// Overwritten by an NE_severity command, which uses only the first argument after the colon.
    /// </summary>
    public int severity;

    [Tooltip("LAS Modifier to apply if outcome one is chosen")]
    public string LasModifierForOutcomeOne = "none";
    [Tooltip("LAS Modifier to apply if outcome two is chosen")]
    public string LasModifierForOutcomeTwo = "none";
    [Tooltip("LAS Modifier to apply if outcome three is chosen")]
    public string LasModifierForOutcomeThree = "none";

    [Header("Tags For Filtering")]
    [Tooltip("Tags that no one in the team can have for this event to play")]
    public string[] teamTagsToFilterOut;
    [Tooltip("Tags that the instigator can't have for this event")]
    public string[] instigatorTagsToFilterOut;
    [Tooltip("Tags that the instigator needs to have for this event")]
    public string[] tagsInstigatorNeeds;
    [Tooltip("Tags that the recipient can't have for this event")]
    public string[] recipientTagsToFilterOut;
    [Tooltip("Tags that the recipient needs to have for this event")]
    public string[] tagsTheRecipientNeeds;
    [Tooltip("Tick if this requires two athletes, for act of god events that only affect the first athlete, leave unchecked")]
    public bool requiresRecipient;

    [Header("Stats For Filtering")]
    [Tooltip("Stat values required by instigator")]
    public FilterableStat[] instigatorFilterableStats;
    [Tooltip("Stat values required by recipient")]
    public FilterableStat[] recipientFilterableStats;

    [Header("Things To Apply For Outcome One")]

    [Tooltip("Tags to apply to the instigator if outcome one is chosen")]
    public string[] tagsToApplyInstigatorForOutcomeOne;
    [Tooltip("Tags to apply to the recipient if outcome one is chosen")]
    public string[] tagsToApplyRecipientForOutcomeOne;

    [Header("Things To Apply For Outcome Two")]

    [Tooltip("Tags to apply to the instigator if outcome two is chosen")]
    public string[] tagsToApplyInstigatorForOutcomeTwo;
    [Tooltip("Tags to apply to the recipient if outcome two is chosen")]
    public string[] tagsToApplyRecipientForOutcomeTwo;

    [Header("Things To Apply For Outcome Three")]

    [Tooltip("Tags to apply to the instigator if outcome three is chosen")]
    public string[] tagsToApplyInstigatorForOutcomeThree;
    [Tooltip("Tags to apply to the recipient if outcome three is chosen")]
    public string[] tagsToApplyRecipientForOutcomeThree;

    /// <summary>
    /// Set by runEvent and read by the outcome methods, so they hold whichever athletes the most
    /// recent runEvent call passed in.
    /// </summary>
    Athlete instigator;
    Athlete recipient;

    /// <summary>
    /// Only commands passing the "NE_" prefix check reach preprocessCommand; each of those may
    /// overwrite one field on this asset.
    /// </summary>
    public void preprocess(List<string> engineCommands)
    {
        for (int i = 0; i < engineCommands.Count; i++)
        {
            if (engineCommands[i].StartsWithFast("NE_"))
            {
                preprocessCommand(engineCommands[i]);
            }
        }
    }

    /// <summary>
    /// Both sides are lowercased, so the match ignores case. It is a prefix match, so "NE_severity"
    /// also matches a command such as "NE_severityExtra".
    /// </summary>
    bool commandEqualsKey(string rawCommand, string key)
    {
        if (rawCommand.ToLower().StartsWithFast(key.ToLower()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// These will process the commands that you create in the engine for the events
    /// StartsWithFast makes sure that they are capitalized, if not it will break and throw an error
    /// also make sure that there is a space between the commands and what comes after them otherwise it will search for the jump without the spaces and break
    /// if we use the same command for more than one part of a narrative event, there will be issues
    /// </summary>
    /// <param name="engineCommand"></param>
    public void preprocessCommand(string engineCommand)
    {
        // The first key that matches wins and each command sets at most one field. Example:
        // "NE_severity: 3" splits into " 3", the blank piece is dropped, and severity becomes 3.
        if (commandEqualsKey(engineCommand, "NE_severity"))
        {
            List<string> outputs = listFromEngineCommand(engineCommand);
            if (outputs.Count > 0)
            {
                severity = outputs[0].parseInt(0);
            }
        }
        else if (commandEqualsKey(engineCommand, "NE_LASMod1"))
        {
            // The modifier is the whole text between the first and second colon, trimmed, so
            // spaces inside it are kept. "NE_LASMod1:  calm down " gives "calm down".
            string[] splitTag = engineCommand.Split(':');
            string lasMod = splitTag[1].Trim();
            // A blank value leaves the previous modifier in place instead of clearing it.
            if (string.IsNullOrWhiteSpace(lasMod))
            {
                return;
            }
            LasModifierForOutcomeOne = lasMod;
        }
        else if (commandEqualsKey(engineCommand, "NE_LASMod2"))
        {
            string[] splitTag = engineCommand.Split(':');
            string lasMod = splitTag[1].Trim();
            if (string.IsNullOrWhiteSpace(lasMod))
            {
                return;
            }
            LasModifierForOutcomeTwo = lasMod;
        }
        else if (commandEqualsKey(engineCommand, "NE_LASMod3"))
        {
            string[] splitTag = engineCommand.Split(':');
            string lasMod = splitTag[1].Trim();
            if (string.IsNullOrWhiteSpace(lasMod))
            {
                return;
            }
            LasModifierForOutcomeThree = lasMod;
        }
        else if (commandEqualsKey(engineCommand, "NE_tagsToApplyRecipient1"))
        {
            List<string> outputs = listFromEngineCommand(engineCommand);
            // An empty tag list leaves the existing array untouched, so a command cannot clear
            // tags. A non-empty list replaces the array rather than adding to it.
            if (outputs.Count == 0)
            {
                return;
            }
            tagsToApplyRecipientForOutcomeOne = outputs.ToArray();
        }
        else if (commandEqualsKey(engineCommand, "NE_tagsToApplyRecipient2"))
        {
            List<string> outputs = listFromEngineCommand(engineCommand);
            if (outputs.Count == 0)
            {
                return;
            }
            tagsToApplyRecipientForOutcomeTwo = outputs.ToArray();
        }
        else if (commandEqualsKey(engineCommand, "NE_tagsToApplyRecipient3"))
        {
            List<string> outputs = listFromEngineCommand(engineCommand);
            if (outputs.Count == 0)
            {
                return;
            }
            tagsToApplyRecipientForOutcomeThree = outputs.ToArray();
        }
        else if (commandEqualsKey(engineCommand, "NE_tagsInstigatorNeeds"))
        {
            List<string> outputs = listFromEngineCommand(engineCommand);
            if (outputs.Count == 0)
            {
                return;
            }
            tagsInstigatorNeeds = outputs.ToArray();
        }
        else if (commandEqualsKey(engineCommand, "NE_tagsRecipientNeeds"))
        {
            List<string> outputs = listFromEngineCommand(engineCommand);
            if (outputs.Count == 0)
            {
                return;
            }
            tagsTheRecipientNeeds = outputs.ToArray();
        }
        else if (commandEqualsKey(engineCommand, "NE_tagsToApplyInstigator1"))
        {
            List<string> outputs = listFromEngineCommand(engineCommand);
            if (outputs.Count == 0)
            {
                return;
            }
            tagsToApplyInstigatorForOutcomeOne = outputs.ToArray();
        }
        else if (commandEqualsKey(engineCommand, "NE_tagsToApplyInstigator2"))
        {
            List<string> outputs = listFromEngineCommand(engineCommand);
            if (outputs.Count == 0)
            {
                return;
            }
            tagsToApplyInstigatorForOutcomeTwo = outputs.ToArray();
        }
        else if (commandEqualsKey(engineCommand, "NE_tagsToApplyInstigator3"))
        {
            List<string> outputs = listFromEngineCommand(engineCommand);
            if (outputs.Count == 0)
            {
                return;
            }
            tagsToApplyInstigatorForOutcomeThree = outputs.ToArray();
        }
    }

    /// <summary>
    /// Requires a colon in the command, because splitTag[1] is indexed directly. Only the text
    /// between the first and second colon is used. "NE_tagsInstigatorNeeds: brave  loud" splits on
    /// spaces into "", "brave", "", "loud", and the blanks are skipped to give [brave, loud].
    /// </summary>
    List<string> listFromEngineCommand(string engineCommand)
    {
        List<string> outputs = new List<string>(4);
        string[] splitTag = engineCommand.Split(':');
        string[] splitArgs = splitTag[1].Split(' ');
        for (int i = 0; i < splitArgs.Length; i++)
        {
            if (string.IsNullOrWhiteSpace(splitArgs[i]))
            {
                continue;
            }
            outputs.Add(splitArgs[i]);
        }
        return outputs;
    }

    /// <summary>
    /// check if the athlete is a valid recipient for this narrative event
    /// </summary>
    /// <param name="athlete"></param>
    /// <returns></returns>
    public virtual bool willWorkWithRecipient(Athlete athlete)
    {
        return willWorkWithAthlete(athlete, recipientTagsToFilterOut, tagsTheRecipientNeeds, recipientFilterableStats);
    }

    /// <summary>
    /// check if an athlete is a valid instigator for this narrative event
    /// </summary>
    /// <param name="athlete"></param>
    /// <returns></returns>
    public virtual bool willWorkWithInstigator(Athlete athlete)
    {
        return willWorkWithAthlete(athlete, instigatorTagsToFilterOut, tagsInstigatorNeeds, instigatorFilterableStats);
    }

    /// <summary>
    /// Checks run in a fixed order: any banned tag fails at once, then any missing required tag
    /// fails, and only then are the stats checked.
    /// </summary>
    private bool willWorkWithAthlete(Athlete athlete, string[] tagsToFilterOut, string[] tagsRequired, FilterableStat[] statsThatCanFilter)
    {
        for (int i = 0; i < tagsToFilterOut.Length; i++)
        {
            if (athlete.hasTag(tagsToFilterOut[i]))
            {
                return false;
            }
        }

        for (int i = 0; i < tagsRequired.Length; i++)
        {
            if (athlete.hasTag(tagsRequired[i]) == false)
            {
                return false;
            }
        }

        // With no stat thresholds, passing the tag checks is enough.
        if (statsThatCanFilter.Length == 0)
        {
            //doesn't have to check against stats, game it!
            return true;
        }
        else
        {
            // Returns on the first threshold that is met, so this is an OR over the stats. For
            // [speed ≥ 60, ego ≤ 20], an athlete with speed 70 and ego 50 passes on speed alone.
            for (int i = 0; i < statsThatCanFilter.Length; i++)
            {
                float statValue = athlete.valueForStat(statsThatCanFilter[i].statId);
                if (statsThatCanFilter[i].areRequirementsMet(statValue))
                {
                    return true;
                }
            }
        }

        // Reached only when thresholds exist and none of them is met.
        return false;
    }

    /// <summary>
    /// Uses the athletes stored by runEvent. The recipient is only touched when the recipient tag
    /// array is non-empty, so an event without a recipient works as long as that array is empty.
    /// </summary>
    public virtual void optionOutcomeOne()
    {
        for (int i = 0; i < tagsToApplyInstigatorForOutcomeOne.Length; i++)
        {
            instigator.addStatusTag(tagsToApplyInstigatorForOutcomeOne[i]);
        }
        for (int i = 0; i < tagsToApplyRecipientForOutcomeOne.Length; i++)
        {
            recipient.addStatusTag(tagsToApplyRecipientForOutcomeOne[i]);
        }

        // Tags are applied before the score is tracked, and the modifier is the string last set on
        // the asset or by preprocess.
        LASManager.instance.trackScore(LasModifierForOutcomeOne, "Narrative Event");

        MDebug.LogCarnation("[Narrative Event] Calling Outcome One", null);
    }

    /// <summary>
    /// Same steps as outcome one, using the outcome-two tag arrays and modifier.
    /// </summary>
    public virtual void optionOutcomeTwo()
    {
        for (int i = 0; i < tagsToApplyInstigatorForOutcomeTwo.Length; i++)
        {
            instigator.addStatusTag(tagsToApplyInstigatorForOutcomeTwo[i]);
        }
        for (int i = 0; i < tagsToApplyRecipientForOutcomeTwo.Length; i++)
        {
            recipient.addStatusTag(tagsToApplyRecipientForOutcomeTwo[i]);
        }

        LASManager.instance.trackScore(LasModifierForOutcomeTwo, "Narrative Event");

        MDebug.LogCarnation("[Narrative Event] Calling Outcome Two", null);
    }

    /// <summary>
    /// Same steps as outcome one, using the outcome-three tag arrays and modifier.
    /// </summary>
    public virtual void optionOutcomeThree()
    {
        for (int i = 0; i < tagsToApplyInstigatorForOutcomeThree.Length; i++)
        {
            instigator.addStatusTag(tagsToApplyInstigatorForOutcomeThree[i]);
        }
        for (int i = 0; i < tagsToApplyRecipientForOutcomeThree.Length; i++)
        {
            recipient.addStatusTag(tagsToApplyRecipientForOutcomeThree[i]);
        }

        LASManager.instance.trackScore(LasModifierForOutcomeThree, "Narrative Event");

        MDebug.LogCarnation("[Narrative Event] Calling Outcome Three", null);
    }

    /// <summary>
    /// List position maps to the outcome: index 0 is outcome one. These method groups bind to
    /// virtual methods, so a subclass override is what actually runs.
    /// </summary>
    public virtual List<Action> outcomes()
    {
        List<Action> outcomeList = new List<Action>();
        outcomeList.Add(optionOutcomeOne);
        outcomeList.Add(optionOutcomeTwo);
        outcomeList.Add(optionOutcomeThree);
        return outcomeList;
    }

    /// <summary>
    /// The athletes are stored before the id check, so the fields are updated even when the event
    /// then bails out.
    /// </summary>
    public void runEvent(Athlete theInstigator, Athlete theRecipient)
    {
        instigator = theInstigator;
        recipient = theRecipient;

        MDebug.LogCarnation("[Narrative Event] We are showing a narrative event that fits the type of " + eventType.ToString() + " and the subject of " + eventTopic + " with a severity of " + severity, null);

        if (string.IsNullOrEmpty(narrativeId) || string.IsNullOrEmpty(fileId))
        {
            MDebug.LogError("[Narrative Event] This event doesn't have a key or file id to use", null);
            return;
        }

        // On the first event shown, a tutorial callback is passed along and the flag is set
        // straight after showNarrativeWithPlayers returns; later calls pass null instead.
        bool hasShownAfterNarrativeTute = GameStateController.playerBoolForKey("hasShownAfterNarrativeTute");
        if (!hasShownAfterNarrativeTute)
        {
            // Passed to showNarrativeWithPlayers as its callback argument; the delegate starts the
            // narrative-events tutorial through TutorialNarrativeController.
            Action startNarrativeEventsTutorial = () =>
            {
                TutorialNarrativeController.instance.kickOffNarrativeInTime(0, "tute_intro_narrative_events", "intro_narrative_events1");
            };
            NarrativeController.showNarrativeWithPlayers(narrativeId, fileId, instigator, recipient, startNarrativeEventsTutorial, outcomes());
            GameStateController.setPlayerBoolForKey("hasShownAfterNarrativeTute", true);
        }
        else
        {
            NarrativeController.showNarrativeWithPlayers(narrativeId, fileId, instigator, recipient, null, outcomes());
        }
    }

}
