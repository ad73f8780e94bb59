/*
 * Builds and keeps the game's athlete roster and each day's recruit offers. Config commands first
 * set the stat-name order and add one template per athlete. generateAthleteRoster rolls an athlete
 * from each template, tracks it in a list and an ID dictionary, and may place it on a team.
 * Today's offers are athlete IDs drawn from athletes not already offered, not on other teams and
 * not on the player's roster: one per lane plus one high lane-skill pick. Athlete IDs and offer
 * IDs share one GameStateList, written by saveState in the order loadState reads it, and portrait
 * and shirt lookups live here too.
 */
using System;
using System.Collections.Generic;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

/// <summary>
/// A bootable singleton. Bootstrap only wires notifications and config commands; the roster itself
/// is built later by generateNewGameData or refilled by loadState.
/// </summary>
public class AthleteRoster : SingletonMono<AthleteRoster>, IBootable
{
    [Header("For Athlete Config Generation")]
    public int athletesToGenerate;
    /// <summary>
    /// Searched by headshot name when rolling from templates, and by portrait asset name for shirt
    /// sizes. The random portrait picks need at least one entry.
    /// </summary>
    public List<AthleteHead> athletePortraits;

    /// <summary>
    /// getRandomShirt picks any entry's team name, and getShirt falls back to the first entry when
    /// no name and size match, so the list must not be empty.
    /// </summary>
    public List<TeamShirt> teamShirts;
    public SVGAsset coachPortrait;
    public SVGAsset commissionerPortrait;

    /// <summary>
    /// Stat names given a value of 0 on every template-rolled athlete after its template stats are
    /// added.
    /// </summary>
    public string[] statsToExclude;
    /// <summary>
    /// Stat names whose template values are parsed into enums instead of numbers, matched by exact,
    /// case-sensitive string.
    /// </summary>
    public string[] enumStats;

    // This is for the CSS graphics that show when looking at an athlete
    [Header("Athlete Card Display")]
    public List<SVGAsset> laneColorGraphics;

    public List<SVGAsset> athleteCardLaneColorGraphics;

    public SVGAsset athleteCardBlankLaneColorGraphics;

    public List<Color> athleteLaneColors;
    // What each lane icon looks like
    public SVGAsset fighterIcon;

    public SVGAsset carryIcon;
    public SVGAsset supportIcon;
    public SVGAsset tankIcon;

    //normal vs superstar frame
    public SVGAsset normalFrame;
    public SVGAsset superstarFrame;
    //card tints for swaths / shading
    public Color tintForNormalCard;
    public Color tintForAlternateCard;
    public Color tintForEmptyCard;

    #region Private Variables

    /// <summary>
    /// Keeps insertion order, which is the order saveState writes athlete IDs in.
    /// </summary>
    private List<Athlete> allAthletes = new List<Athlete>();
    /// <summary>
    /// The same athletes keyed by stateID, for getAthleteByID and availableAthletes.
    /// </summary>
    private Dictionary<int, Athlete> athletesById = new Dictionary<int, Athlete>();

    /// <summary>
    /// Offer slots in fixed order: top, mid, bottom, support and roam lanes, then the superstar
    /// pick last. An ID of -1 marks a lane for which no athlete was available.
    /// </summary>
    private List<int> todaysRecruitIds = new List<int>();

    [HideInInspector]
    public List<AthleteTemplate> rosterTemplates = new List<AthleteTemplate>();

    /// <summary>
    /// Filled by defineStatOrder and read by defineAthleteTemplate, so the stat-order command must
    /// run before any athlete definition.
    /// </summary>
    private List<string> orderOfStatNames;

    /// <summary>
    /// Created only in loadState; until then saveState returns without writing.
    /// </summary>
    private GameStateList statelist;

    #endregion Private Variables

    /// <summary>
    /// Registers the load and save observers and the two config commands, then reports completion
    /// at once.
    /// </summary>
    public void bootstrap(Action completion)
    {
        // Register observers
        NotificationServer.instance.addObserver(gameObject, "LoadGameStart", loadState);
        NotificationServer.instance.addObserver(gameObject, "SaveState", saveState);

        // Register commands
        CommandDispatch.dispatcher.registerFunction("defineStatOrder", defineOrderOfStats);
        CommandDispatch.dispatcher.registerFunction("defineAthlete", defineAthleteTemplate);

        // tell anyone who is listening that we are done
        completion();
    }

    public bool shouldCallBootstrapDidComplete()
    {
        return true;
    }

    public void bootstrapDidComplete(Action completion)
    {
        completion();
    }

    /// <summary>
    /// The roster must exist first, because the scouting roster picks from availableAthletes, which
    /// reads the tracked athletes.
    /// </summary>
    public void generateNewGameData()
    {
        generateAthleteRoster();
        generateTodaysScoutingRoster();
    }

    /// <summary>
    /// Reads values back in the exact order saveState pushed them: athlete count, each athlete ID,
    /// recruit count, each recruit ID. Each athlete is rebuilt from its ID alone.
    /// </summary>
    void loadState()
    {
        // clear any athletes that are already known
        clearAthletesTracked();

        statelist = new GameStateList("athleteRoster");
        int numberOfAthletes = statelist.nextInt();

        for (int i = 0; i < numberOfAthletes; i++)
        {
            int athleteId = statelist.nextInt();
            startTrackingAthlete(new Athlete(athleteId));
        }

        // todays recruits
        todaysRecruitIds.Clear();
        int todaysRecruitCount = statelist.nextInt();
        for (int i = 0; i < todaysRecruitCount; i++)
        {
            int athleteId = statelist.nextInt();
            todaysRecruitIds.Add(athleteId);
        }
    }

    /// <summary>
    /// Writes the athlete count, then each athlete's ID while also calling that athlete's own
    /// saveState, then the offer count and the offer IDs. For athletes 1, 2 and 3 and offers 3 and
    /// 1, the pushed values are 3, 1, 2, 3, 2, 3, 1.
    /// </summary>
    void saveState()
    {
        if (statelist == null)
        {
            return;
        }
        statelist.reset();

        int count = allAthletes.Count;
        statelist.pushState(count);
        for (int i = 0; i < count; i++)
        {
            statelist.pushState(allAthletes[i].stateID);
            allAthletes[i].saveState();
        }

        int todaysRecruitCount = todaysRecruitIds.Count;
        statelist.pushState(todaysRecruitCount);
        for (int i = 0; i < todaysRecruitCount; i++)
        {
            statelist.pushState(todaysRecruitIds[i]);
        }

        statelist.save();
    }

    /// <summary>
    /// Linear scan with an exact, case-sensitive name match. Returns the first athlete found, or
    /// null.
    /// </summary>
    public Athlete athleteWithName(string conjurerName)
    {
        for (int i = 0; i < allAthletes.Count; i++)
        {
            if (allAthletes[i].conjurerName == conjurerName)
            {
                return allAthletes[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the index stays within teamShirts.
    /// </summary>
    string getRandomShirt()
    {
        return teamShirts[UnityEngine.Random.Range(0, teamShirts.Count)].teamName;
    }

    /// <summary>
    /// Replaces any earlier order. Argument 0 is the command name and empty cells are dropped, so
    /// the arguments defineStatOrder, speed, (empty), power give the list speed, power.
    /// </summary>
    void defineOrderOfStats(Command theCommand)
    {
        orderOfStatNames = new List<string>();

        for (int i = 0; i < theCommand.argCount; i++)
        {
            if (i == 0)
            {
                // first one is the command: defineStatOrder
                continue;
            }

            if (string.IsNullOrEmpty(theCommand[i]))
            {
                continue;
            }

            orderOfStatNames.Add(theCommand[i]);
        }
    }

    /// <summary>
    /// Builds one template from a config row. Column 1 is the headshot, 2 the conjurer name, 33 the
    /// lane, 34 the champion class, 35 the champion key, 36 the team and 37 the config ID. Every
    /// other column from 3 on is a stat roll named orderOfStatNames[column - 3], so column 5 rolls
    /// the third stat name.
    /// </summary>
    void defineAthleteTemplate(Command theCommand)
    {
        AthleteTemplate template = new AthleteTemplate();

        // Keyed by stat name, which generateAthleteRoster uses to look up each stat's roll.
        template.statsToRoll = new MappedList<StatRollAction>();

        for (int i = 0; i < theCommand.argCount; i++)
        {
            if (i == 0)
            {
                // first one is the command: defineAthlete
                continue;
            }

            if (i == 1)
            {
                template.headshotName = theCommand[i];
                continue;
            }
            else if (i == 2)
            {
                template.conjurerName = theCommand[i];
                continue;
            }
            else if (i == 33)
            {
                template.lanePosition = StatManager.fastParseAthleteLane(theCommand[i]);
                continue;
            }
            else if (i == 34)
            {
                template.championClass = ChampionManager.fastChampionClassParse(theCommand[i]);
                continue;
            }
            else if (i == 35)
            {
                template.champion = ChampionManager.instance.championForKey(theCommand[i]);
                continue;
            }
            else if (i == 36)
            {
                // The check ignores case, and the cell is still stored as the team name below.
                if (theCommand[i].ToLower() == "no team")
                {
                    //this conjurer will not be auto-filled into empty teams
                    MDebug.LogYellow($"Athlete config: Not assigning athlete {template.conjurerName} to a team...");
                    template.dontAutofillToTeam = true;
                }
                template.teamToAssignTo = theCommand[i];
                continue;
            }
            else if (i == 37)
            {
                // int.Parse throws on a non-numeric cell, which ends this command before the
                // template is added.
                template.configID = int.Parse(theCommand[i]);
                continue;
            }

            StatRollAction rollAction = new StatRollAction();

            // A cell of 20 becomes an assign of 20, and rollRange:30-40 becomes action rollRange
            // with value 30-40. A cell with two or more colons is logged and skipped.
            string[] actionComponents = theCommand[i].Split(':');

            // only a value to assign ie: 20
            if (actionComponents.Length == 1)
            {
                rollAction.action = "assign";
                rollAction.actionValue = actionComponents[0];
            }
            else if (actionComponents.Length == 2)
            {
                // defining a roll with a range ie: rollRange:30-40
                rollAction.action = actionComponents[0];
                rollAction.actionValue = actionComponents[1];
            }
            else
            {
                MDebug.LogError($"The roll action variable hasn't got the right parameters: {theCommand[i]}");
                continue;
            }

            // so now we actually have the value we are assigning
            int index = i - 3;

            if (index < 0)
            {
                MDebug.LogError("Our index into the stat name ordering is off");
                break;
            }

            // if our array accessor is too large getting the proper name
            if (index >= orderOfStatNames.Count)
            {
                continue;
            }

            string statId = orderOfStatNames[index];

            template.statsToRoll.Add(rollAction, statId);
        }

        // Added even when some stat cells were skipped, so a template can lack rolls for some
        // stats.
        rosterTemplates.Add(template);
    }

    /// <summary>
    /// Rebuilds the roster from the templates, then triggers a game save. For each template it sets
    /// identity, portrait and a random shirt, rolls each stat in defineStatOrder order, zeroes
    /// excluded stats and copies lane, class and champion. It then runs the athlete's derived-value
    /// setup, resets the record and starts tracking the athlete before any team assignment.
    /// </summary>
    void generateAthleteRoster()
    {
        // ok so sometimes if you generate an athlete roster after one has already been made, there are these issues where we have athletes
        // that already exist listed in all athletes
        clearAthletesTracked();

        for (int i = 0; i < rosterTemplates.Count; i++)
        {
            // IDs start at 1 and follow template order.
            Athlete athleteToRoll = new Athlete(i + 1);

            athleteToRoll.configID = rosterTemplates[i].configID;
            athleteToRoll.dontAutofillToTeam = rosterTemplates[i].dontAutofillToTeam;

            athleteToRoll.conjurerName = rosterTemplates[i].conjurerName;

            // An unmatched headshot name gives a random portrait instead of null.
            athleteToRoll.avatarSVG = instance.athletePortraitWithName(rosterTemplates[i].headshotName);
            athleteToRoll.setShirt(getRandomShirt());

            MappedList<StatRollAction> StatsToRoll = rosterTemplates[i].statsToRoll;

            for (int j = 0; j < orderOfStatNames.Count; j++)
            {
                // Returns null if the template has no column for this stat; such a stat, enum or
                // not, is logged and skipped below.
                StatRollAction rollAction = StatsToRoll.itemWithKey(orderOfStatNames[j]);

                // Enum stats take the template value as text whatever the action is, so rollRange
                // has no effect on them.
                if (rollAction != null && isEnumStat(orderOfStatNames[j]))
                {
                    if (orderOfStatNames[j] == "gender")
                    {
                        Gender StatToSet = StatManager.fastGenderParse(rollAction.actionValue);
                        athleteToRoll.addStat(orderOfStatNames[j], (int)StatToSet);
                    }
                    else if (orderOfStatNames[j] == "sexuality")
                    {
                        Sexuality StatToSet = StatManager.fastSexualityParse(rollAction.actionValue);
                        athleteToRoll.addStat(orderOfStatNames[j], (int)StatToSet);
                    }
                    else if (orderOfStatNames[j] == "style")
                    {
                        Style StatToSet = StatManager.fastStyleParse(rollAction.actionValue);
                        athleteToRoll.addStat(orderOfStatNames[j], (int)StatToSet);
                    }
                    else if (orderOfStatNames[j] == "aab")
                    {
                        AAB StatToSet = StatManager.fastParseAAB(rollAction.actionValue);
                        athleteToRoll.addStat(orderOfStatNames[j], (int)StatToSet);
                    }
                    else if (orderOfStatNames[j] == "pronouns")
                    {
                        StatPronoun StatToSet = StatManager.fastPronounParse(rollAction.actionValue);
                        athleteToRoll.addStat(orderOfStatNames[j], (int)StatToSet);
                    }
                    else if (orderOfStatNames[j] == "ethnic identity")
                    {
                        EthnicIdentity StatToSet = StatManager.fastEthnicIdentityParse(rollAction.actionValue);
                        athleteToRoll.addStat(orderOfStatNames[j], (int)StatToSet);
                    }
                    else
                    {
                        MDebug.LogError($"The enum stat {orderOfStatNames[j]} needs setting but we don't have anything here for it!");
                    }
                    continue;
                }

                if (rollAction == null)
                {
                    MDebug.LogError($"We couldn't find the stat {orderOfStatNames[j]} in the athlete template named {athleteToRoll.conjurerName}");
                    continue;
                }

                // Values are parsed with the invariant culture, so 12.5 reads as 12.5 in every
                // locale. The assign action is compared case-sensitively, while rollrange ignores
                // case.
                if (rollAction.action == "assign")
                {
                    athleteToRoll.addStat(orderOfStatNames[j], float.Parse(rollAction.actionValue, CultureInfo.InvariantCulture));
                }
                else if (rollAction.action.ToLower() == "rollrange")
                {
                    // so some quick parsing here to determine what the random number bounds are
                    string[] stringVals = rollAction.actionValue.Split('-');

                    // A value without a dash splits into one part and is logged, leaving that stat
                    // unset.
                    if (stringVals.Length < 2)
                    {
                        MDebug.LogError($"We can't roll a range for {athleteToRoll.conjurerName} due to input being incorrect for stat {orderOfStatNames[j]}");
                    }
                    else
                    {
                        // Float Random.Range includes both ends, so 30-40 gives a value from 30 to
                        // 40 inclusive.
                        float statVal = UnityEngine.Random.Range(float.Parse(stringVals[0], CultureInfo.InvariantCulture), float.Parse(stringVals[1], CultureInfo.InvariantCulture));
                        athleteToRoll.addStat(orderOfStatNames[j], statVal);
                    }
                }
            }

            for (int j = 0; j < statsToExclude.Length; j++)
            {
                //roll a stat value of 0 for whatever the excluded stat was
                athleteToRoll.addStat(statsToExclude[j], 0f);
            }

            athleteToRoll.lanePosition = rosterTemplates[i].lanePosition;
            athleteToRoll.championClass = rosterTemplates[i].championClass;
            athleteToRoll.champion = rosterTemplates[i].champion;
            athleteToRoll.setClout();

            athleteToRoll.assignSalary();
            athleteToRoll.assignEnumStats();
            athleteToRoll.assignTagsForNarrativeEventFiltering();

            //set default srecord
            athleteToRoll.wins = 0;
            athleteToRoll.losses = 0;
            athleteToRoll.mvpAwards = 0;

            startTrackingAthlete(athleteToRoll);

            string teamToAssign = rosterTemplates[i].teamToAssignTo;
            // An empty team cell or a dash leaves the athlete unassigned.
            if (!string.IsNullOrEmpty(teamToAssign) &&
                teamToAssign != "-")
            {
                LeagueManager.instance.assignAthleteToTeam(athleteToRoll, teamToAssign);
            }
        }

        // Saves once, after the whole roster is built and tracked.
        GameSaveController.instance.saveState();
    }

    void startTrackingAthlete(Athlete athlete)
    {
        // Bias modifiers are computed once from the loaded or rolled traits and tags and are never
        // recomputed, so later tag or stat changes do not alter them.
        athlete.calculateRecruitBiasModifiers();
        allAthletes.Add(athlete);
        // Dictionary.Add throws ArgumentException if this stateID is already tracked, which is why
        // loads and regenerations clear both collections first.
        athletesById.Add(athlete.stateID, athlete);
    }

    void clearAthletesTracked()
    {
        allAthletes.Clear();
        athletesById.Clear();
    }

    /// <summary>
    /// Clearing first lets yesterday's offers back into the pool, since availableAthletes leaves
    /// out whatever is in todaysRecruitIds. Each pick below is added before the next call, so later
    /// lanes and the superstar slot can't repeat an earlier pick.
    /// </summary>
    public void generateTodaysScoutingRoster()
    {
        todaysRecruitIds.Clear();

        List<Athlete> unhiredAthletes = availableAthletes();
        List<Athlete> athletesToExclude = null;

        // Only while the flag is unset are athletes marked dontAutofillToTeam kept out of the
        // offers. Afterwards athletesToExclude stays null and they can appear.
        if (!GameStateController.playerBoolForKey("hasFoundFirstRoundOfRecruits", false))
        {
            athletesToExclude = new List<Athlete>();

            //add athletes that cannot be auto-added to a team 
            for (int i = 0; i < unhiredAthletes.Count; i++)
            {
                if (unhiredAthletes[i].dontAutofillToTeam)
                {
                    athletesToExclude.Add(unhiredAthletes[i]);
                    MDebug.LogCarnation($"[Athlete Roster] We are removing {unhiredAthletes[i].conjurerName} from the pool of hireable athletes!");
                }
            }
        }

        todaysRecruitIds.Add(availableAthleteIdForLane(AthleteLane.top, athletesToExclude));
        todaysRecruitIds.Add(availableAthleteIdForLane(AthleteLane.mid, athletesToExclude));
        todaysRecruitIds.Add(availableAthleteIdForLane(AthleteLane.bottom, athletesToExclude));
        todaysRecruitIds.Add(availableAthleteIdForLane(AthleteLane.support, athletesToExclude));
        todaysRecruitIds.Add(availableAthleteIdForLane(AthleteLane.roam, athletesToExclude));
        todaysRecruitIds.Add(getSuperstarAthleteId(athletesToExclude));

        GameStateController.setPlayerBoolForKey("hasFoundFirstRoundOfRecruits", true);
    }

    /// <summary>
    /// The hired athlete is still in today's list while the replacement is picked, so it can't be
    /// chosen to replace itself. No exclusion list is passed, so dontAutofillToTeam athletes can
    /// fill the slot.
    /// </summary>
    public void swapOutHiredAthleteForLane(Athlete hiredAthlete)
    {
        swapOutAthlete(hiredAthlete.stateID, availableAthleteIdForLane(hiredAthlete.lanePosition));
    }

    public void swapOutSuperstarAthlete(Athlete hiredAthlete)
    {
        swapOutAthlete(hiredAthlete.stateID, getSuperstarAthleteId());
    }

    /// <summary>
    /// Replaces the hired athlete's offer slot and saves at once. The new ID takes the hired one's
    /// place, so the lane order of the list is kept and the superstar stays last.
    /// </summary>
    void swapOutAthlete(int hiredAthleteId, int replacementAthleteId)
    {
        // The hired ID must be in today's list. Otherwise IndexOf returns -1 and the indexer
        // throws ArgumentOutOfRangeException.
        int hiredIndex = todaysRecruitIds.IndexOf(hiredAthleteId);
        MDebug.LogOrange($"[AthleteRoster] hiredAthlete stateID = [{hiredAthleteId}] replacementAthleteId = [{replacementAthleteId}] todaysRecruitIds count [{todaysRecruitIds.Count}]");
        todaysRecruitIds[hiredIndex] = replacementAthleteId;

        saveState();
    }

    public bool isEnumStat(string statID)
    {
        for (int i = 0; i < enumStats.Length; i++)
        {
            if (statID == enumStats[i])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Results follow the slot order. A -1 slot comes back as null after getAthleteByID logs an
    /// error.
    /// </summary>
    public List<Athlete> getTodaysRecruits()
    {
        return getAthletesFromIDs(todaysRecruitIds);
    }

    /// <summary>
    /// Returns a fresh list of every tracked athlete except today's offers, athletes on other teams
    /// and the player's roster. Before TeamController is ready, its starting athlete IDs are used
    /// as the roster. Callers can remove entries from the result without touching the roster.
    /// </summary>
    public List<Athlete> availableAthletes()
    {
        // Dictionary key order is unspecified, so the order of the result should not be relied on.
        List<int> availableAthleteIds = new List<int>(athletesById.Keys);

        List<int> athletesToRemove = new List<int>();
        athletesToRemove.AddRange(todaysRecruitIds);
        athletesToRemove.AddRange(LeagueManager.instance.allAthletesInOtherTeams());
        if (TeamController.instance.isReady)
        {
            athletesToRemove.AddRange(TeamController.instance.currentRosterIds());
        }
        else
        {
            athletesToRemove.AddRange(TeamController.instance.startingAthleteStateIds);
        }

        for (int i = 0; i < athletesToRemove.Count; i++)
        {
            // Removing an ID that isn't in the list does nothing.
            availableAthleteIds.Remove(athletesToRemove[i]);
        }

        return getAthletesFromIDs(availableAthleteIds);
    }

    public List<Athlete> getAllAthletes()
    {
        // Returns the live list itself, so a caller's changes alter the roster.
        return allAthletes;
    }

    public Athlete getAthleteByID(int stateID)
    {
        if (athletesById.ContainsKey(stateID))
        {
            return athletesById[stateID];
        }

        MDebug.LogError($"[AthleteRoster] unabled to find an athlete with id {stateID}. Something has gone wrong!");
        return null;
    }

    /// HELPERS ///

    public List<Athlete> getAthletesFromIDs(List<int> stateIDs)
    {
        // Keeps the input order and length; unknown IDs become null entries.
        List<Athlete> athletes = new List<Athlete>(stateIDs.Count);
        for (int i = 0; i < stateIDs.Count; i++)
        {
            athletes.Add(getAthleteByID(stateIDs[i]));
        }

        return athletes;
    }

    /// <summary>
    /// Removing excluded athletes works by reference. This matches because the shown callers build
    /// athletesToExclude from availableAthletes, which returns the same tracked objects.
    /// </summary>
    private int availableAthleteIdForLane(AthleteLane lane, List<Athlete> athletesToExclude = null)
    {
        List<Athlete> possibleAthletesForLane = new List<Athlete>();

        List<Athlete> athletesToPickFrom = availableAthletes();

        if (athletesToExclude != null)
        {
            for (int i = 0; i < athletesToExclude.Count; i++)
            {
                athletesToPickFrom.Remove(athletesToExclude[i]);
            }
        }


        for (int i = 0; i < athletesToPickFrom.Count; i++)
        {
            if (athletesToPickFrom[i].lanePosition == lane)
            {
                possibleAthletesForLane.Add(athletesToPickFrom[i]);
            }
        }

        // Returns -1 as the no-athlete marker, and callers store it as it is.
        if (possibleAthletesForLane.Count == 0)
        {
            MDebug.LogError($"[AthleteRoster] No qualified athletes could be found for lane [{lane}]! Something has gone very wrong!");
            return -1;
        }

        return possibleAthletesForLane.PickRandom().stateID;
    }

    /// <summary>
    /// Picks a random available athlete whose lane skill is at least the superstarLaneskill
    /// setting. If none qualify, it tries at least 70, and if still none, it picks any available
    /// athlete. With a setting of 85 and a best skill of 80, the first pass finds nobody and the
    /// second can pick that athlete.
    /// </summary>
    private int getSuperstarAthleteId(List<Athlete> athletesToExclude = null)
    {
        List<Athlete> superstarAthletes = new List<Athlete>();

        List<Athlete> athletesToPickFrom = availableAthletes();

        if (athletesToExclude != null)
        {
            for (int i = 0; i < athletesToExclude.Count; i++)
            {
                athletesToPickFrom.Remove(athletesToExclude[i]);
            }
        }

        float superstarLaneSkillValue = EnvironmentController.floatForKey("superstarLaneskill");
        for (int i = 0; i < athletesToPickFrom.Count; i++)
        {
            float athleteLaneSkill = athletesToPickFrom[i].valueForStat("lane skill");

            if (athleteLaneSkill >= superstarLaneSkillValue)
            {
                superstarAthletes.Add(athletesToPickFrom[i]);
            }
        }


        if (superstarAthletes.Count == 0)
        {
            // old default super star value
            superstarLaneSkillValue = 70;

            for (int i = 0; i < athletesToPickFrom.Count; i++)
            {
                float athleteLaneSkill = athletesToPickFrom[i].valueForStat("lane skill");

                if (athleteLaneSkill >= superstarLaneSkillValue)
                {
                    superstarAthletes.Add(athletesToPickFrom[i]);
                }
            }
        }

        if(superstarAthletes.Count > 0)
        { 
            return superstarAthletes.PickRandom().stateID;
        }

        return athletesToPickFrom.PickRandom().stateID;
    }

    /// <summary>
    /// Returns the first portrait that reports a match for the name, or else a random one, so a bad
    /// headshot name still gives a face.
    /// </summary>
    public SVGAsset athletePortraitWithName(string svgName)
    {
        for (int i = 0; i < athletePortraits.Count; i++)
        {
            if (athletePortraits[i].isPortraitOfName(svgName))
            {
                return athletePortraits[i].portraitImage;
            }
        }

        return randomAvatar();
    }

    public SVGAsset randomAvatar()
    {
        int index = UnityEngine.Random.Range(0, athletePortraits.Count);
        return athletePortraits[index].portraitImage;
    }

    public SVGAsset randomAthletePortrait()
    {
        return athletePortraits[UnityEngine.Random.Range(0, athletePortraits.Count)].portraitImage;
    }

    /// <summary>
    /// The name is compared ignoring case and the size exactly. When nothing matches, it logs and
    /// returns the first shirt.
    /// </summary>
    public TeamShirt getShirt(string shirtName, ShirtSize shirtSize)
    {
        for (int i = 0; i < teamShirts.Count; i++)
        {
            if (shirtName.ToLower() == teamShirts[i].teamName.ToLower() && shirtSize == teamShirts[i].shirtSize)
            {
                return teamShirts[i];
            }
        }

        MDebug.LogCarnation($"[Athlete Roster] hello, we can't find a shirt named {shirtName} with a size of {shirtSize}");
        return teamShirts[0]; // if you can't find comfy, go with comfy
    }

    /// <summary>
    /// Unlike athletePortraitWithName, this matches the portrait asset's own name, ignoring case.
    /// Unknown names give Small.
    /// </summary>
    public ShirtSize getShirtSizeForAthletePortrait(string avatarName)
    {
        for (int i = 0; i < athletePortraits.Count; i++)
        {
            if (avatarName.ToLower() == athletePortraits[i].portraitImage.name.ToLower())
            {
                return athletePortraits[i].ShirtSize;
            }
        }

        return ShirtSize.Small;
    }

    /// <summary>
    /// Makes a one-off athlete with stateID 0 from a random name, a random portrait and StatManager
    /// stats. It is never added to the tracked collections, so getAthleteByID won't find it.
    /// </summary>
    public Athlete generateRandomAthlete()
    {
        //make a new athlete with a 0 state id 
        Athlete athlete = new Athlete(0);

        //generate a random name
        athlete.conjurerName = TeamController.instance.randomMemberName();

        //generate a random portrait
        athlete.avatarSVG = AthleteRoster.instance.randomAthletePortrait();

        //add all the stats to that athlete
        athlete = StatManager.instance.setupAthleteStats(athlete);

        //replace the custom stats that we didn't want
        athlete = StatManager.instance.setCustomStats(athlete);

        return athlete;
    }
}
