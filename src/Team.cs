/*
 * Keeps one team's roster of athlete state IDs and the five lane slots that form its lineup,
 * persisting both through a GameStateList keyed by the lowercased team name. saveState writes a
 * count, that many IDs, then the five lanes, and loadState reads them back in exactly that order.
 * Both pass through validateTeamSetup, which dedupes an oversized roster and rebuilds the lanes
 * from each athlete's lanePosition whenever a slot is empty. Lineup and alternate queries load
 * state lazily on first use, and alternates are the roster minus whatever sits in the five lanes.
 * Removing an athlete or moving an alternate in saves at once and posts roster notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

[Serializable]
public class Team {

	public string teamName;
	public SVGAsset teamLogo;
	public string shirtName;
	/// <summary>
	/// Compared with TeamController.PlayerTeamFixtureIndex to tell the player's team from AI teams,
	/// and handed to LeagueManager to look up rank.
	/// </summary>
	public int fixtureIndex = 1;

	public List<int> athletesOnTeamIds = new List<int>(); // returns Athlete.ID. that represents the athlete in the athleteroster

	/// <summary>
	/// Each lane holds an athlete state ID; any value of zero or below counts as an empty slot
	/// throughout this class.
	/// </summary>
	public int topLane { get; private set; } // the state IDs of athletes on the team
	public int midLane { get; private set; }
	public int bottomLane { get; private set; }
	public int supportLane { get; private set; }
	public int roamLane { get; private set; }

	/// <summary>
	/// Rolled anew on every successful load, in the range 0 to 0.3, and never written by saveState.
	/// </summary>
	public float teamplayBonus { get; private set; } // teamwork / a prevailing daily context factor of X %

	private GameStateList statelist;
	public int wins = 0;
    public int losses = 0;
	/// <summary>
	/// Guards loadState so repeated lazy calls don't re-read the list or reroll teamplayBonus;
	/// unloadState sets it back to false.
	/// </summary>
	private bool isLoaded = false;

	public int rank { get { return LeagueManager.instance.rankForTeam(fixtureIndex); } }

#region === State =============================================================================
	public void loadState() {
		if(isLoaded) {
			return;
		}

		statelist = new GameStateList("team_" + teamName.ToLower());

		int stateCount = statelist.stateCount();

		// Fewer than 7 entries means nothing was saved yet: a save is a count, at least one id (an
		// empty team is never written) and five lanes. Returning here leaves isLoaded false, so the
		// next call tries again.
		if(stateCount < 7) { // if there is no state, then no data has been saved. so the team is a new un initialized one.
			if (!GameSaveController.instance.isCreatingANewGame) {
				MDebug.LogError($"[Team] [{teamName}] loadState called when stateList not ready to load data properly statelist = [{statelist}]");
			}
			return;
		}
		// Cleared first so that reading a saved roster replaces the in-memory IDs instead of
		// appending to them.
		athletesOnTeamIds.Clear();
		int count = statelist.nextInt(0);
		for(int i = 0; i < count; i++) {
			int id = statelist.nextInt(0);
			athletesOnTeamIds.Add(id);
		}

		// Lanes default to -1 if the list runs short, which validateTeamSetup then treats as
		// unassigned and repairs.
		topLane = statelist.nextInt(-1);
		midLane = statelist.nextInt(-1);
		bottomLane = statelist.nextInt(-1);
		supportLane = statelist.nextInt(-1);
		roamLane = statelist.nextInt(-1);
		// Runs before isLoaded is set, so any lanes it rebuilds live only in memory until the next
		// saveState.
		validateTeamSetup();

		teamplayBonus = UnityEngine.Random.Range(0f, 0.3f); // set the teamplay bonus
		isLoaded = true;
	}

	public void saveState() {
		// An empty roster writes nothing, so any earlier save for this team is left as it was.
		if(athletesOnTeamIds.Count == 0) {
			return;
		}
		if(statelist == null) {
			statelist = new GameStateList("team_" + teamName.ToLower());
		}
        // Resetting before pushing makes each save a full rewrite. Validation comes first so the
        // count taken next already reflects any dedupe. For example, [4, 4, 7] deduped to [4, 7]
        // must be written with count 2, not 3, or loadState would read a lane ID as a roster ID.
        statelist.reset();
        validateTeamSetup();
		int count = athletesOnTeamIds.Count;
		statelist.pushState(count);
		for(int i = 0; i < count; i++) {
			statelist.pushState(athletesOnTeamIds[i]);
		}

		// Save topLane etc...
		// these are the athlete state IDs and not ids. The state ID coresponds to the athlete over time.
		// the id of an athlete is their actually position in the athleteRoster. The state id is the position of the 
		// athletes deserialized value that is serialized using GameState.cs
		statelist.pushState(topLane);
		statelist.pushState(midLane);
		statelist.pushState(bottomLane);
		statelist.pushState(supportLane);
		statelist.pushState(roamLane);

		// save th data
		statelist.save();
	}

	/// <summary>
	/// Nothing is saved here; the next lazy accessor sees isLoaded false and reloads from the
	/// store.
	/// </summary>
	public void unloadState() {
		isLoaded = false;
		athletesOnTeamIds.Clear();
		statelist = new GameStateList("team_" + teamName.ToLower());
		statelist.reset();
	}

	public bool isPlayerTeam() {
		return fixtureIndex == TeamController.PlayerTeamFixtureIndex;
	}

	private void validateTeamSetup() {
		bool playerTeam = fixtureIndex == TeamController.PlayerTeamFixtureIndex;
		// Player and AI teams use separate configured caps.
		int maxTeamCount = playerTeam? EnvironmentController.intForKey("maximumTeamCount")  : EnvironmentController.intForKey("maximumTeamCountForAI");
		if(athletesOnTeamIds.Count > maxTeamCount) {
			MDebug.LogError($"[Team] team {teamName} has too many athletes. Count = [{ athletesOnTeamIds.Count}] Fixing now...");
			// Distinct keeps the first occurrence of each ID in order. If the roster is still over
			// the cap afterwards, the error is only logged and nothing is trimmed.
			athletesOnTeamIds = athletesOnTeamIds.Distinct().ToList();
			if (athletesOnTeamIds.Count > maxTeamCount) {
				MDebug.LogError($"[Team] ERROR: team {teamName} has more than the maximum team count");
			}
		}

		// All five slots are wiped and refilled, not just the empty one. This means a team with
		// top, mid, bottom and support filled but no roam athlete gets its whole lineup
		// recomputed.
		if (areAnyLanesNotAssigned()) {
			MDebug.LogError($"[Team] team {teamName} has one or more lanes with incorrect assignments. Re-assigning team now...");

			// fix the team assignments
			topLane = -1;
			midLane = -1;
			bottomLane = -1;
			supportLane = -1;
			roamLane = -1;

			// Roster order decides the lineup: addAthleteToLineup fills a slot only while it is
			// empty, so the first athlete listed for each lane takes it.
			for (int i = 0; i < athletesOnTeamIds.Count; i++) {
				int stateID = athletesOnTeamIds[i];
				addAthleteToLineup(stateID);
			}
			if (areAnyLanesNotAssigned()) {
				MDebug.LogError($"[Team] ERROR: team {teamName} does not have the athletes to assign to all its lanes. Number of athletes on the team = [{athletesOnTeamIds.Count}]");
			}
		}
	}

	private bool areAnyLanesNotAssigned() {
		// Uses <= 0, so a state ID of 0 is treated the same as -1.
		return topLane <= 0 || 
			midLane <= 0 || 
			bottomLane <= 0 || 
			supportLane <= 0 || 
			roamLane <= 0;
	}

	#endregion
		
#region === Lineup / Alternates Operations =======================================================
	/// <summary>
	/// Duplicate IDs are ignored. A new athlete joins the lineup only if their lane slot is empty;
	/// otherwise they become an alternate.
	/// </summary>
	public void assignAthlete(int athleteStateID) {
		if(athletesOnTeamIds.Contains(athleteStateID)) {
			return; // already in the team
		}

		// make sure this cannot be added if we already have the maximum number of athletes on the team
		int maxTeamCount = isPlayerTeam()? EnvironmentController.intForKey("maximumTeamCount") : EnvironmentController.intForKey("maximumTeamCountForAI");
		if(athletesOnTeamIds.Count >= maxTeamCount) {
			MDebug.LogError($"[TEAM] Could not assign athlete with id {athleteStateID} to the team {teamName} as it is full");
			return;
		}

		athletesOnTeamIds.Add(athleteStateID);

		// assigns the athlete to the lineup if there is an empty slot
		addAthleteToLineup(athleteStateID);
	}

	public bool containsAthlete(int athleteStateID) {
		return athletesOnTeamIds.Contains(athleteStateID);
	}

	public void removeAthleteFromTeam(int athleteStateID) {
		// check this athlete is in fact on the team
		for(int i = 0; i < athletesOnTeamIds.Count; i++) {
			if(athleteStateID != athletesOnTeamIds[i]) {
				continue;
			}
			MDebug.LogChatreuse($"[TEAM] We are removing the athlete with stateid {athleteStateID} from the team {teamName}");
			removeAthleteFromLineup(athleteStateID); 
			return;
		}
		MDebug.LogError($"[TEAM] We can't remove the athlete with stateid {athleteStateID} because they are not on the team {teamName}");
	}
#endregion

#region === Current / Alternate Operations
	private void removeAthleteFromLineup(int stateID) {
		// The athlete is taken off the roster before the replacement search below, so
		// getFirstAthleteStateIdForLane cannot pick the departing athlete again.
		athletesOnTeamIds.Remove(stateID);

		if (stateID == topLane) {
			// Each branch refills the vacated slot with the first remaining roster athlete for
			// that lane, or -1 if there is none. An athlete who was only an alternate changes no
			// lane.
			topLane = -1;
			topLane = getFirstAthleteStateIdForLane(AthleteLane.top);
		} else if (stateID == midLane) {
			midLane = -1;
			midLane = getFirstAthleteStateIdForLane(AthleteLane.mid);
		}else if (stateID == bottomLane) {
			bottomLane = -1;
			bottomLane = getFirstAthleteStateIdForLane(AthleteLane.bottom);
		} else if (stateID == supportLane) {
			supportLane = -1;
			supportLane = getFirstAthleteStateIdForLane(AthleteLane.support);
		} else if (stateID == roamLane) {
			roamLane = -1;
			roamLane = getFirstAthleteStateIdForLane(AthleteLane.roam);
		} 


		// Saving here also runs validateTeamSetup, which rebuilds every lane if the refill above
		// left one empty.
		saveState();
		NotificationServer.instance.postNotification("RosterDidChangeNotification");
	}

	public List<Athlete> athletesInLineup() {
		if (!isLoaded) {
			loadState();
		}
		List<int> athletesInLineup = new List<int>();
		athletesInLineup.Add(topLane);
		athletesInLineup.Add(midLane);
		athletesInLineup.Add(bottomLane);
		athletesInLineup.Add(supportLane);
		athletesInLineup.Add(roamLane);

		// An empty slot is only logged, and the whole list of IDs is still handed to the roster
		// lookup.
		if (athletesInLineup.Exists((athleteId) => { return athleteId <= 0; })) {
			MDebug.LogError($"[Team] Attempt to retrieve athletes in lineup had a null entry");
		}

		return AthleteRoster.instance.getAthletesFromIDs(athletesInLineup);
	}

	private void addAthleteToLineup(int stateID) {
		// The lane comes from the roster's record of the athlete, not from the caller.
		AthleteLane lanePosition = AthleteRoster.instance.getAthleteByID(stateID).lanePosition;
		addAthleteToLineup(stateID, lanePosition);
	}

	private void addAthleteToLineup(int stateID, AthleteLane lanePosition) {
		if (lanePosition == AthleteLane.top) {
			if (topLane <= 0) {
				topLane = stateID;
			}
		} else if (lanePosition == AthleteLane.mid) {
			if (midLane <= 0) {
				midLane = stateID;
			}
		} else if (lanePosition == AthleteLane.bottom) {
			if (bottomLane <= 0) {
				bottomLane = stateID;
			}
		} else if (lanePosition == AthleteLane.support) {
			if (supportLane <= 0) {
				supportLane = stateID;
			}
		} else if (lanePosition == AthleteLane.roam) {
			if (roamLane <= 0) {
				roamLane = stateID;
			}
		} 
	}
#endregion

#region === Current lineup Operations =============================================================
	public void moveAlternateIntoLineup(Athlete athlete) {
		Athlete athleteRemoved = null;
		// The slot is overwritten unconditionally. The athlete pushed out stays in
		// athletesOnTeamIds, so they immediately count as an alternate.
		if (athlete.lanePosition == AthleteLane.top) { // we assume every athlete had a valid lane position
			athleteRemoved = AthleteRoster.instance.getAthleteByID(topLane);
			topLane = athlete.stateID;

		} else if (athlete.lanePosition == AthleteLane.mid) {
			athleteRemoved = AthleteRoster.instance.getAthleteByID(midLane);
			midLane = athlete.stateID;

		} else if (athlete.lanePosition == AthleteLane.bottom) {
			athleteRemoved = AthleteRoster.instance.getAthleteByID(bottomLane);
			bottomLane = athlete.stateID;

		} else if (athlete.lanePosition == AthleteLane.support) {
			athleteRemoved = AthleteRoster.instance.getAthleteByID(supportLane);
			supportLane = athlete.stateID;

		} else if (athlete.lanePosition == AthleteLane.roam) {
			athleteRemoved = AthleteRoster.instance.getAthleteByID(roamLane);
			roamLane = athlete.stateID;
		} else {
			MDebug.LogError($"[Team] Couldn't find lane position to assign alternate athlete: " + athlete.conjurerName);
		}

		saveState(); // the receiver of this notification will be who was moved out of the line up into the alternate pool. therefore should be removed from the team.
		NotificationServer.instance.postNotification("SwapAthleteNotification", athleteRemoved);
		// RosterDidChangeNotification is deferred by 0.1 seconds so it goes out after the swap
		// notification has been posted.
		AnimationHelper.playAfterDelay(AnimationHelper.instance, 0.1f, () => {
			NotificationServer.instance.postNotification("RosterDidChangeNotification");
		});
	}

	/// <summary>
	/// Same five IDs as athletesInLineup, but without the warning about empty slots.
	/// </summary>
	public List<Athlete> getAthletesInUse() {
		if (!isLoaded) {
			loadState();
		}
		List<int> athletesInUse = new List<int>();
		athletesInUse.Add(topLane);
		athletesInUse.Add(midLane);
		athletesInUse.Add(bottomLane);
		athletesInUse.Add(supportLane);
		athletesInUse.Add(roamLane);
		return AthleteRoster.instance.getAthletesFromIDs(athletesInUse);
	}

#endregion

#region === Current alternate Operations
	public List<Athlete> getAlternates() {
		return AthleteRoster.instance.getAthletesFromIDs(getAlternatesStateIDs());
	}

	public int getAlternateCount() {
		return getAlternatesStateIDs().Count;
	}

	private List<int> getAlternatesStateIDs() { 
		if (!isLoaded) {
			loadState();
		}
		// Works on a copy so the roster itself is untouched. List.Remove drops only the first
		// match and does nothing for -1, so a roster [3, 5, 8] with lanes 3, 5 and 8 yields no
		// alternates.
		List<int> alterenates = new List<int>(athletesOnTeamIds);
		alterenates.Remove(topLane);
		alterenates.Remove(midLane);
		alterenates.Remove(bottomLane);
		alterenates.Remove(supportLane);
		alterenates.Remove(roamLane);
		return alterenates;
	}

	/// <summary>
	/// Scans the full roster, lineup included, in order, and returns the first athlete whose
	/// lanePosition matches, or -1 if none does.
	/// </summary>
	public int getFirstAthleteStateIdForLane(AthleteLane lane) {
		if (!isLoaded) {
			loadState();
		}
		List<Athlete> currentAthletesOnTeam = getCurrentAthletesOnTeam();
		for (int i = 0; i <  currentAthletesOnTeam.Count; i++) {
			if (currentAthletesOnTeam[i].lanePosition == lane) {
				return currentAthletesOnTeam[i].stateID;
			}
		}
		return -1;
	}
#endregion

#region === Wellbeing / Distress ==================================================================

	public int getAverageTeamHeadspace() {
		// Averages are rounded to the nearest whole number for the integer getters.
		return Mathf.RoundToInt(teamAverage("headspace"));
	}

	public int getAverageTeamToxicity() {
		return Mathf.RoundToInt(teamAverage("toxicity"));
	}

	public float getAverageTeamWellbeing() {
		return teamAverage("wellbeing");
	}

	public float getAverageTeamDistress() {
		return teamAverage("distress");
	}

	private float teamAverage(string statID) {
		List<Athlete> athletesOnTeam = getCurrentAthletesOnTeam();
		// An empty roster returns 0 after logging, which avoids Average throwing on an empty
		// sequence.
		if(athletesOnTeam.Count == 0) {
			MDebug.LogError($"[Team] attempted to get the average of statID [{statID}] when there was no athletes on the team! Probaby look at previous events to see what caused this!");
			return 0;
		}
		// The average covers every athlete on the roster, alternates as well as the lineup.
		return getCurrentAthletesOnTeam().Average((athlete) => {
			return athlete.valueForStat(statID);
		});
	}

	public List<Athlete> getCurrentAthletesOnTeam() {
		return AthleteRoster.instance.getAthletesFromIDs(athletesOnTeamIds);
	}

#endregion

}
