using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Singleton that owns the tournament list, its saved progress and the background simulation of
/// other teams' fixtures. Team 0 is treated as the player throughout.
/// </summary>
public class TournamentController : SingletonMono<TournamentController>, IBootable { 

    [Header("Team Colors")]
    public Color playerColor;
    public Color cpuColor;    

    [Header("Debug Overrides")]
    public bool overrideInEditor;
    public bool verboseLogging;
    
    
    // serialized fields
    public MappedList<Tournament> tournaments = new MappedList<Tournament>();
    public int defaultDaysBetweenTournament = 3;
    public int debugDaysBetweenTournaments = 1;
    public float tournamentFastForwardSpeed = 3.0f;
    public int roundIndexJustPlayed = 0;
    public bool tournamentPlayComplete = true;

    // Entities
    private GameStateList statelist;
    /// <summary>
    /// Saved and restored but not read elsewhere in this class.
    /// </summary>
    private string lastTournamentKey;
    private string nextTournamentKey;
    /// <summary>
    /// Read in bootstrapDidComplete, so it is only valid after every bootable has finished
    /// bootstrap; loadState uses it as the fallback next key.
    /// </summary>
    private string defaultFirstRoundKey;

    // Non-entities
    public bool runningBackgroundMatches { get; private set; } = false;
    public bool hasPlayedFirstTournament { 
        get { return GameStateController.playerBoolForKey("firstTournamentPlayed"); } 
        set { GameStateController.setPlayerBoolForKey("firstTournamentPlayed", value); }
    }

    /// <summary>
    /// Entries are "fileId%sectionId" strings so a progress narrative plays at most once per save.
    /// </summary>
    private List<string> progressNarrativesSeen = new List<string>(); 

    // The current match being played
    public TournamentMatch match;

	// ------------------------------------------------------
    #region IBootable methods

    public void bootstrap(Action completion) {
        NotificationServer.instance.addObserver(gameObject, "LoadGame", loadState);        
        NotificationServer.instance.addObserver(gameObject, "SaveState", saveState); 
        NotificationServer.instance.addObserver(gameObject, "UnloadState", unloadState);     
        // The lambda discards the bool result so the method fits the parameterless observer
        // signature.
        NotificationServer.instance.addObserver(gameObject, "HourHasChanged", () => checkForNextTournamentMatchStart());
        CommandDispatch.dispatcher.registerFunction("defineTournament", defineTournament);

        completion();
    }

    public bool shouldCallBootstrapDidComplete() { return true; }    

    public void bootstrapDidComplete(Action completion) {
        // Bootstrap order of operations issue here. Can't reference EnvironmentController in bootstrap, since 
        // bootstrap order isn't guaranteed. Grab it in bootstrapDidComplete
        defaultFirstRoundKey = EnvironmentController.stringForKey("firstRoundKey");
        completion();
    }
    #endregion

    // -------------------------------------------------
    #region Event Handlers

    // define a tournament from a burnt game command
    private void defineTournament(Command theCommand) {
        // Argument 0 is the command name, so fields start at index 1 in the order key, lead-up
        // days, winning prize, losing prize.
        Tournament newTournament = new Tournament();
        int currentArgIndex = 1;

        newTournament.key = theCommand[currentArgIndex++];
        newTournament.daysLeadingUpTo = theCommand.intForArg(currentArgIndex++);
        newTournament.winningPrize = theCommand.intForArg(currentArgIndex++);
        newTournament.losingPrize = theCommand.intForArg(currentArgIndex++);

        // Tournaments are kept in definition order, and that order is the play order used by every
        // lookup below.
        tournaments.Add(newTournament, newTournament.key);
    }

	private void loadState() {
        // A non-null statelist means a load is already active; unloadState must null it before
        // another load is accepted.
        if (statelist == null) {
            // Fixtures are restarted before tournaments are re-linked to their rounds, so each
            // tournamentRound points at the fresh fixture data.
            FixtureController.Restart();

            statelist = new GameStateList("tournamentCtr");
            // Read order must match the push order in saveState exactly: last key, next key,
            // count, then entries.
            lastTournamentKey = statelist.nextString("none");
            nextTournamentKey = statelist.nextString(defaultFirstRoundKey);

            // track what progress narratives we've shown
            progressNarrativesSeen.Clear();
            int count = statelist.nextInt();
            for (int i = 0; i < count; i++) {
                var entry = statelist.nextString();
                // Empty entries are dropped, so the count read back can exceed the list length
                // without harm.
                if (!string.IsNullOrEmpty(entry)) { progressNarrativesSeen.Add(entry); }
            }
            
            for (int j = 0; j < tournaments.Count; j++) {
                tournaments[j].tournamentRound = FixtureController.instance.roundWithKey(tournaments[j].key);
            }

            // On a fresh game nothing is simulated until the player has played once; this reload
            // run passes false so loading does not trigger a save.
            if (hasPlayedFirstTournament) {
                runTheNonPlayerMatches(false);
            }

        } else {
            MDebug.LogError("[TournamentController] Attempted to load TournamentController twice without any unloading");
        }
    }
    
    private void saveState() {
        // Nothing is written before a load has created the state list.
        if (statelist == null) { return; }

        statelist.reset();
        statelist.pushState(lastTournamentKey);
        statelist.pushState(nextTournamentKey);
        statelist.pushState(progressNarrativesSeen.Count);
        for (var i = 0; i < progressNarrativesSeen.Count; i++) {
            statelist.pushState(progressNarrativesSeen[i]);
        }

        statelist.save();
    }

    // reset back to base defaults
    private void unloadState() {
        // Stops background coroutines first so none of them can touch the match or the fixtures
        // after the reset.
        StopAllCoroutines();

        match = null;
        runningBackgroundMatches = false;
        tournamentPlayComplete = true;
        progressNarrativesSeen.Clear();

        statelist = null;
    }

	#endregion

	// -------------------------------------------------
	#region Background Match Coroutine A

	private IEnumerator RunBackgroundMatch(FixtureRound theRound, Fixture fixture) {       
        // Player fixtures are never simulated here; the player plays them through the foreground
        // match.
        if (fixture.isPlayerFixture()) {
            MDebug.LogOrange("[TournamentController] Not running background match as this is a player fixture. Yield break!");
            yield break;
        }

        // A fixture without both teams set cannot be played, so it is skipped instead of producing
        // a winner.
        if (!fixture.isAssigned()) {
            MDebug.LogOrange("[TournamentController] Not running background match as this fixture is fully assigned yet. Yield break!");
            yield break;
        }

        // The same match field is used by Update, so a background match also gets its per-frame
        // Update call in addition to the loop below.
        match = new TournamentMatch(null, fixture, (teamAWon) => {
            MDebug.LogLtBlue("[TournamentController] Background match end callback. Reconciling fixture.");
            fixture.reconcile(teamAWon ? fixture.teamA : fixture.teamB);
        });
        
        // Runs one step per frame until the static in-progress flag clears; the callback then
        // records the winner on the fixture.
        while (TournamentMatch.inProgress) {
            match.Update(nextRound: true);
            yield return null;
        }

        MDebug.LogBlue($"[TournamentController] Finished running a background match for round #{theRound.roundIndex}");
    }

    // -------------------------------------
    // MonoBehaviour Members
    void Update() {
        if (match != null) {
            match.Update();
        }
    }
    #endregion

    // -------------------------------------------------
    #region API 

    public bool readyForNextTournament() {
        // whether game time has elapsed as is set by tournament schedule
        return GameTimeManager.instance.isTournamentTime();        
    }

    public int daysBetweenTournaments() {
        // get amount of days leading up to the next tournament
        for (int i = 0; i < tournaments.Count; i++) {
            // Falls back to defaultDaysBetweenTournament when no tournament matches
            // nextTournamentKey, for example when the key is "none".
            if (tournaments[i].key != nextTournamentKey) { continue; }
            return tournaments[i].daysLeadingUpTo;
        }
        return defaultDaysBetweenTournament;
    }

    public bool startNextTournament() {
        match = new TournamentMatch(getNextPlayerTournament(), null, null);
        return match.validMatch;
    }
    
    // Simulates a round, given a fixture.
    private void simulateRound(FixtureRound theRound, Fixture theFixture) {

        // Player fixtures are never auto-resolved. Otherwise it is a coin flip: Random.value above
        // 0.5 gives team B's loss to team A.
        if (theFixture.isPlayerFixture()) { return; }

        if (UnityEngine.Random.value > 0.5) {
            theFixture.reconcile(theFixture.teamA);            
        } else {
            theFixture.reconcile(theFixture.teamB);
        }
    }

    public void finishedTournamentRound(bool won) {
        if (!GameStateController.playerBoolForKey("HasFinishedFirstTournament"))
            GameStateController.setPlayerBoolForKey("HasFinishedFirstTournament", true);

        // Progress game time to the next state (reset day index to zero and pause time)
        GameTimeManager.instance.lastTournamentEnded();

        tournamentPlayComplete = true;
        
        // Uses the first incomplete tournament, which has to be the one the player just played for
        // the prize to go to the right round.
        Tournament theTournament = getNextTournament();

        if (theTournament == null || theTournament.tournamentRound == null) {
            MDebug.LogWarning("Finished tournament but couldn't get reference to it, or the round, to reconcile!");
        }
        else {

            var headspaceNotification = new HeadspaceNotification();
            if (won) {
                theTournament.tournamentRound.playerDidWinRound(true);

                TeamController.instance.getPaid(theTournament.winningPrize, true);
                FinanceRecords.RecordPrizePurseIncome(theTournament.winningPrize);
                
                headspaceNotification.athletesAffected = TeamController.instance.currentRoster();
                headspaceNotification.theEvent = "winning match";
            }
            else {
                theTournament.tournamentRound.playerDidWinRound(false);

                // The losing prize is still paid and recorded as prize income.
                TeamController.instance.getPaid(theTournament.losingPrize, false);
                FinanceRecords.RecordPrizePurseIncome(theTournament.losingPrize);

                headspaceNotification.theEvent = "losing match";
                headspaceNotification.athletesAffected = TeamController.instance.currentRoster();
            }

            NotificationServer.instance.postNotification("WellbeingEvent", headspaceNotification);
        }

        // Stats, the game-over check and the save run even when the tournament or round lookup
        // failed above.
        TeamController.instance.updateWinLossStats(won);
        
        checkForGameOver();
        GameSaveController.instance.saveState();
    }

	#endregion

    // -----------------------------------
    #region Background Matches Coroutine B

    public void runTheNonPlayerMatches(bool saveAfterRun = true) {
        StartCoroutine(runNonPlayerMatches(saveAfterRun));
    }

    IEnumerator runNonPlayerMatches(bool saveAfterRun) {
        
        // Re-entry guard: a second start while a run is active ends at once, so runs never
        // overlap.
        if (runningBackgroundMatches) { yield break; }

        runningBackgroundMatches = true;
        
        // Waits until no foreground match is current before simulating anything.
        while (TournamentMatch.current != null) { yield return null; }

        MDebug.LogLtBlue("[TOURNAMENTS] Running background matches");
        
        for (int i = 0; i < tournaments.Count; i++) {

            if (tournaments[i].tournamentHasBeenCompleted()) { continue; } 

            FixtureRound round = tournaments[i].tournamentRound;
            
            // finish the loop if any is using unset teams. Would represent running fixtures that have teams unset
            if (round.fixturesInRound.Any(fixture => fixture.teamA == -1 || fixture.teamB == -1)) { break; }
            
            // stop here if the player's fixture in this round hasn't been played yet
            Fixture playerFixture = round.fixturesInRound.FirstOrDefault(fixture => fixture.isPlayerFixture()); 
            // Stops at the first round whose player fixture has no winner yet, so the simulation
            // never runs past the player. Null-conditional so rounds without the player carry on.
            if (playerFixture?.winner == -1) { break; }

            // run them all
            yield return StartCoroutine(round.reconcileRound(RunBackgroundMatch));
        }

        // The game-over check runs before finals are recalculated, against fixture results from
        // the pass just finished.
        checkForGameOver();        
        runningBackgroundMatches = false;
        
        // Clears the last background match so Update stops driving it.
        match = null;

        FixtureController.instance.calculateFinals(false);

        if (saveAfterRun) { GameSaveController.instance.saveState(); }
    }

    IEnumerator reconcileOtherTournaments() {

        // Wait for any match to be completed first
        while (TournamentMatch.current != null) {
            yield return null;
        }

        // Reconciles incomplete tournaments one by one until it reaches a round that includes the
        // player.
        while (true) {

            Tournament nextOne = getNextTournament();
            if (nextOne == null || nextOne.tournamentRound == null) {                
                MDebug.LogWarning("Null tournament or tournament round in reconcileOtherTournaments()");
                yield break;
            }

            // we're getting closer and closer to the player's tournament
            if (nextOne.tournamentRound.teamIsInRound(0)) {
                yield break;
            }

            // run them all
            yield return StartCoroutine(nextOne.tournamentRound.reconcileRound(RunBackgroundMatch));
        }
    }

    // check if the player has won or lost now, since the evolution of the circuit in the background matches
    void checkForGameOver() {

        // Determine if player has won the game
        if (FixtureController.instance.didPlayerWinGrandFinal()) {
            GameSaveController.instance.completeGameWon();
            return;
        }
        
        // Determine if player has lost the game
        if (FixtureController.instance.didPlayerLoseFinal()) {
            GameSaveController.instance.completeGameLost();
            return;
        }
        
    }
    #endregion

    // ------------------------------------------
    #region Determine round indexes

    public int nextPlayerRoundIndex() {
        // -1 means no unplayed player fixture was found.
        int index = getPlayerRoundIndexCalculation();
        
        // this happens in situations where we just reloaded the game, and the tournaments don't
        // have fixtures assigned yet...
        if (index == -1) {
            // After a reload the finals may have no teams assigned yet; calculating them once and
            // retrying covers that case.
            FixtureController.instance.calculateFinals(true);
            index = getPlayerRoundIndexCalculation();
        }

        return index;
    }
    
    private int getPlayerRoundIndexCalculation() {
        // Find out the next round index, from the player's perspective
        for (int i = 0; i < tournaments.Count; i++) {

            FixtureRound round = tournaments[i].tournamentRound;
            if (!round.teamIsInRound(0)) { continue; } 
            
            // if player hasn't won or lost this fixture yet, this is the next round
            Fixture playerFixture = round.fixturesInRound.First(fixture => fixture.isPlayerFixture());
            if (playerFixture.winner == -1) {
                return round.roundIndex; 
            }
        }
        
        // kinda fallthrough behaviour
        return -1;
    }

    public List<bool> getPlayerWinHistory() {
        
        List<bool> winHistory = new List<bool>();
        
        // Iterate through all the completed rounds in which the player competed, and add the state of the player's fixture to the list
        for (int i = 0; i < tournaments.Count; i++) {

            FixtureRound round = tournaments[i].tournamentRound;
            if (!round.teamIsInRound(0)) { continue; } 
            
            // if player hasn't won or lost this fixture yet, this is the win history, thus far
            for (int j = 0; j < round.fixturesInRound.Count; j++) {
                Fixture playerFixture = round.fixturesInRound[j];
                if (playerFixture.isPlayerFixture()) {
                    // History stops at the first unplayed player fixture; true means team 0 won.
                    if (playerFixture.winner == -1) { return winHistory; }
                    winHistory.Add(playerFixture.winner == 0);
                    break;
                }   
            }            
        }
        
        return winHistory;
    }

    #endregion

    // -------------------------------------------
    #region Determine player winning / lost tournaments

    public Tournament getNextTournament() {
        
        for (int i = 0; i < tournaments.Count; i++) {
            
            // Find the first tournament in the list that hasn't been completed yet
            if (!tournaments[i].tournamentHasBeenCompleted()) {
                return tournaments[i];
            }
        }

        // no more tournaments for this team... return null
        return null;
    }

    public Tournament getNextPlayerTournament() {
        
        for (int i = 0; i < tournaments.Count; i++) {
            
            // Find the first tournament in the list that the player is in, where they don't have a result yet
            if (!tournaments[i].tournamentHasBeenCompleted() && tournaments[i].tournamentRound.teamIsInRound(0)) {
                return tournaments[i];
            }
        }

        // no more tournaments for this team... return null
        MDebug.LogRed("[TOURNAMENT CONTROLLER] No next player tournament. Game should be over already?");
        return null;
    }
    
    public Tournament getTournamentWithRound(FixtureRound theRound) {
        
        for (int i = 0; i < tournaments.Count; i++) {
            
            // Find the tournament that holds this round
            if (tournaments[i].tournamentRound == theRound) {
                return tournaments[i];
            }
        }
        return null;
    }

    
    public Tournament getLastPlayerTournament() {
        
        // Iterate backwards looking for the last tournament that the player participated in
        for (int i = tournaments.Count - 1; i >= 0; i--) {

            if (tournaments[i].tournamentRound.teamIsInRound(0)) {


                // and also double check that the player's fixture has a winner
                Fixture playerFixture = tournaments[i].tournamentRound.fixturesInRound.First(f => f.teamA == TeamController.PlayerTeamFixtureIndex || f.teamB == TeamController.PlayerTeamFixtureIndex);
                if (playerFixture.winner != -1) {
                    return tournaments[i];
                }
            }            
        }

        // Not sure how we would get here... 
        return null;
    }

    #endregion

    // -------------------------------------------
    #region Misc API

    public bool checkForNextTournamentMatchStart() {
        // Called each in-game hour; the tutorial is shown only the first time, and the prematch
        // panel opens after it closes.
        if (TournamentController.instance.readyForNextTournament()) {
            bool shownTaskTute = GameStateController.playerBoolForKey("hasShownTournamentReadyTute");
            if (!shownTaskTute) {                
                TutorialNarrativeController.instance.kickOffNarrativeInTime(0.0f, "tute_tournament_prep", "tute_tournament_prep1", () => {
                    TimeController.instance.gamePaused = true;
                    GameStateController.setPlayerBoolForKey("hasShownTournamentReadyTute", true);
                    // false here: pausing is done in the callback or left as it is.
                    showPrematchPanel(false);
                   
                });
               
            } else {
                showPrematchPanel(false);
            }

            // Runs at once, even before a deferred tutorial finishes, so the panel reads the round
            // about to be played.
            updateRoundIndexWeHavePlayed();

            return true;
        }
        return false;
    }

    public void updateRoundIndexWeHavePlayed() {
        roundIndexJustPlayed = nextPlayerRoundIndex();
    }

    // Used in the PreMatch panel, to determine which round we just played and to use in text replacement
    public int getRoundNumberWeJustPlayed() {
        // round numbers are zero-based index for now
        return roundIndexJustPlayed + 1;
    }

    public bool tryKickOffSeasonProgressNarrativeEvent() {
        if (statelist == null) { return false; }

        // Get the round index that we just played (based on round index of next player round)
        int nextRoundIndex = nextPlayerRoundIndex() + 1;
        int playerRank = TeamController.instance.rank();

        // game_progress_round_10
        if (nextRoundIndex == 10) {
            kickOffProgressNarrative("game_progress_round_10", "round_10");
            return true;
        }
        
        // game_progress_round_16
        else if (nextRoundIndex == 16) {

            // This seems a bit backwards, but a higher rank is lower number in our system (because it's sorted by # of wins)
            if (playerRank <= 4) {
                kickOffProgressNarrative("game_progress_round_16", "round_16_rank_top_4");
            }
            else if (playerRank <= 6) {
                kickOffProgressNarrative("game_progress_round_16", "round_16_rank_top_6");
            }
            else if (playerRank <= 8) {
                kickOffProgressNarrative("game_progress_round_16", "round_16_rank_top_8");
            }
            else {
                kickOffProgressNarrative("game_progress_round_16", "round_16_rank_top_10");
            }
            return true;
        }
        
        // game_progress_round_19
        else if (nextRoundIndex == 19) {
            kickOffProgressNarrative("game_progress_round_19", "round_19_rank_top_6");
            return true;
        }
        
        // game_progress_round_20
        else if (nextRoundIndex == 20) {

            // Rank 1 is best, so anything below the top two takes the relegation narrative; the
            // top two go straight to the prematch panel.
            if (playerRank > 2) {
                kickOffProgressNarrative("game_progress_round_20", "round_20_relagation");
            }
            else {
                showPrematchPanel(false);
            }
            return true;
        }
        
        // game_progress_round_21
        else if (nextRoundIndex == 21) {

            // Throws if the player has no finished tournament yet. A last finished round at 19 or
            // later means the player is already in the finals.
            int lastRoundNumber = getLastPlayerTournament().tournamentRound.roundIndex + 1;
            if (lastRoundNumber >= 19) {
                kickOffProgressNarrative("game_progress_round_21", "round_21_already_in_finals");
            } else {
                kickOffProgressNarrative("game_progress_round_21", "round_21");
            }
            
            return true;
        } 
        
        // game_progress_round_22
        else if (nextRoundIndex == 22) {
            kickOffProgressNarrative("game_progress_round_22", "round_22");
            return true;
        }
        
        // game_progress_round_23
        else if (nextRoundIndex == 23) {
            kickOffProgressNarrative("game_progress_round_23", "round_23");
            return true;
        } 
        
        // game_progress_round_24
        else if (nextRoundIndex == 24) {
            kickOffProgressNarrative("game_progress_round_24", "round_24");
            return true;
        }

        // game_progress_round_25
        else if (nextRoundIndex == 25) {
            kickOffProgressNarrative("game_progress_round_25", "round_25");
            return true;
        }
        return false;
    }

    private void kickOffProgressNarrative(string fileId, string sectionId) {
        var trackingInfo = string.Format("{0}%{1}", fileId, sectionId);
        if (!progressNarrativesSeen.Contains(trackingInfo)) {
            // Marked as seen at the moment it is started, not when it finishes, so a save made in
            // between still counts it as shown.
            TutorialNarrativeController.instance.kickOffNarrativeInTime(0.0f, fileId, sectionId, () => {
                MenuController.clearToHomeBase();
            });
            progressNarrativesSeen.Add(trackingInfo);
        }
    }

    public bool hasReachedFinals() {
        // Two rounds per team: 10 teams means finals from round 20.
        int numberOfRounds = LeagueManager.instance.teamsInLeague.Count * 2;        
        int currentRound = roundIndexJustPlayed + 1;
        return currentRound >= numberOfRounds;
        
    }

    private void showPrematchPanel(bool isGameGettingPaused = true) {
        if (isGameGettingPaused) {
            TimeController.instance.gamePaused = true;
        }
        // A save is made before the panel opens, whether or not the game is paused.
        GameSaveController.instance.saveState();

        MenuController.showUI("PreMatchReportPanel", null);
    }

    public bool checkForLosingNarrativeEvent() {
        // player has come in last for that round and they are out
        // Show the end of tournament "you're basically dead now" panel
        int currentRound = -1;
        if (getLastPlayerTournament() != null) {
            // One-based round of the last result; stays -1 when there is none, so no event
            // matches.
            currentRound = getLastPlayerTournament().tournamentRound.roundIndex + 1;
        }

        if (currentRound == 18 || currentRound == 20 || currentRound == 22 || currentRound == 24 || currentRound == 25) {
            MDebug.LogCarnation($"[Tournament Controller] We are looking for a narrative event for round {currentRound}");
            TutorialNarrativeController.instance.kickOffNarrativeInTime(0.0f, $"game_progress_round_{currentRound}", $"round_{currentRound}_lose", () => {
                string endOfGameKey = $"end_of_game_tournament_lose_round_{currentRound}";

                if (currentRound == 20) {
                    // In round 20, winning the fifth-place fixture switches the end screen to the
                    // win variant.
                    if (FixtureController.instance.fifthPlaceRound.fixturesInRound[0].winner == 0) {
                        endOfGameKey = $"end_of_game_tournament_win_round_{currentRound}";
                    }
                }
                EndOfGamePanel.ShowEndOfTheGame(endOfGameKey);
                
            }, true);
            return true;
        } else {
            MDebug.LogCarnation($"[Tournament Controller] We have found no narrative event for round {currentRound}");
        }

        return false;
    }

    #endregion
}
