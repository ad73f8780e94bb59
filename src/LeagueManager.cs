/*
 * Holds the league's computer-run teams, built from "defineTeam" commands, plus the logo assets
 * and logo-to-shirt pairs used to dress them. Teams are addressed by fixture index: 0 is always
 * the player's team from TeamController, and defined teams get 1, 2, 3 and so on in definition
 * order. Load, save and unload notifications are passed on to every defined team. Rankings are
 * computed from fixture results on first request and cached until markRankingsDirty clears them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;
using SVGImporter;

public class LeagueManager : SingletonMono<LeagueManager>, IBootable {
    public SVGAsset[] teamLogos;
    public SVGAsset[] playerLogos;
    public List<Team> teamsInLeague;
    List<int> teamsByRank;
    public List<LogoShirtMatch> logoShirtMatches = new List<LogoShirtMatch>();

    #region Boot
    public void bootstrap(System.Action completion) {
        CommandDispatch.dispatcher.registerFunction("defineTeam", defineTeam);
        CommandDispatch.dispatcher.registerFunction("defineLogo", defineLogoShirtMatches);
        NotificationServer.instance.addObserver(gameObject, "LoadGame", loadState);
        NotificationServer.instance.addObserver(gameObject, "SaveState", saveState);
        NotificationServer.instance.addObserver(gameObject, "UnloadState", unloadState);
        completion();
    }

    public bool shouldCallBootstrapDidComplete() {
        return false;
    }

    public void bootstrapDidComplete(System.Action completion) {
        completion();
    }
    #endregion

    void loadState() {
        for (int i = 0; i < teamsInLeague.Count; i++)
            teamsInLeague[i].loadState();
    }

    void saveState() {
        for (int i = 0; i < teamsInLeague.Count; i++)
            teamsInLeague[i].saveState();
    }

    void unloadState() {
        for (int i = 0; i < teamsInLeague.Count; i++)
            teamsInLeague[i].unloadState();
    }

    #region Teams
    void defineTeam(Command theCommand) {
        Team newTeam = new Team();

        TextInfo theTextInfo = CultureInfo.CurrentCulture.TextInfo;
        int argIndex = 1;
        newTeam.teamName = theTextInfo.ToTitleCase(theCommand[argIndex++]);
        newTeam.teamLogo = logoWithName(theCommand[argIndex++]);
        newTeam.shirtName = theCommand[argIndex++];
        teamsInLeague.Add(newTeam);
        // Set after Add, so the first team defined gets 1, which matches teamsInLeague[index - 1]
        // in teamWithFixtureIndex.
        newTeam.fixtureIndex = teamsInLeague.Count;
            
    }

    void defineLogoShirtMatches(Command theCommand)
    {
        LogoShirtMatch newShirt;

        newShirt = new LogoShirtMatch();

        int argIndex = 1;

        newShirt.logoName = theCommand[argIndex++];
        newShirt.shirtName = theCommand[argIndex++];

        logoShirtMatches.Add(newShirt);
    }

    public void markRankingsDirty() {
        teamsByRank = null;
    }

    /// <summary>
    /// Returns a 1-based rank, or 0 for an index not in the league. Entry 0 of the win and loss
    /// lists belongs to the player's team and goes to TeamController; the rest are written onto
    /// teams by fixture index. Example: a player at 5-3 scores 2.5 and a team at 4-2 scores 2, so
    /// the player ranks first.
    /// </summary>
    public int rankForTeam(int teamIndex) {
        if (teamsByRank == null) {
            List<int> allTeamWins = FixtureController.wins(FixtureController.instance.rounds, 10);
            List<int> allTeamLosses = FixtureController.losses(FixtureController.instance.rounds, 10);

            TeamController.instance.updateWinsAndLosses(allTeamWins[0], allTeamLosses[0]);
            for (int i = 1; i < allTeamWins.Count; i++)
                LeagueManager.instance.teamWithFixtureIndex(i).wins = allTeamWins[i];
            for (int i = 1; i < allTeamLosses.Count; i++)
                LeagueManager.instance.teamWithFixtureIndex(i).losses = allTeamLosses[i];

            // OrderByDescending is stable, so any tie left keeps the allTeamsInLeague order:
            // defined teams first, the player's team last.
            teamsByRank = allTeamsInLeague()
                .OrderByDescending(t => t.wins - t.losses + (t.teamName == TeamController.instance.teamName() ? 0.5f : 0)) // sorted by the winrate but due to a technical limitation whenever two teams have the same winrate the span teams consider themselves to be one win higher to make it so that the player's team is the one ranked higher
                .Select(team => team.fixtureIndex)
                .ToList();
        }
        return teamsByRank.IndexOf(teamIndex) + 1;
    }

    public SVGAsset logoWithName(string logoName) {

        for (int i = 0; i < teamLogos.Length; i++) {
            if (string.Equals(teamLogos[i].name, logoName, System.StringComparison.OrdinalIgnoreCase))
                return teamLogos[i];
        }

        // The name match ignores case, and an unknown name falls back to the first team logo.
        return teamLogos[0];
    }

    public SVGAsset playerLogoWithName(string logoName)
    {

        for (int i = 0; i < playerLogos.Length; i++)
        {
            if (string.Equals(playerLogos[i].name, logoName, System.StringComparison.OrdinalIgnoreCase))
                return playerLogos[i];
        }

        // An unknown name falls back to the first player logo.
        return playerLogos[0];
    }

    public SVGAsset randomPlayerLogo()
    {
        // The upper bound of the integer Random.Range is exclusive, so every index can be picked.
        return playerLogos[Random.Range(0, playerLogos.Length)];
    }

    /// <summary>
    /// Negative indexes log and return null, and indexes past the defined teams return null. With
    /// three teams, 3 maps to teamsInLeague[2] and 4 to null.
    /// </summary>
    public Team teamWithFixtureIndex(int index) {
        if (index < 0) {
            MDebug.LogError(string.Format("why are you asking for team with fixture index {0}?", index));
            return null;
        }

        if (index == 0)
            return TeamController.instance.playersTeam;

        if (teamsInLeague.Count < index) // players team can be in the list, watch out
            return null;

        return teamsInLeague[index - 1];
    }

    public string getShirtNameForLogoName(string logoName)
    {
        for (int i =0; i < logoShirtMatches.Count; i++)
        {
            // Only the argument is lower-cased, so a stored logo name matches only if it is lower
            // case; otherwise the default shirt comes back.
            if(logoName.ToLower() == logoShirtMatches[i].logoName)
            {
                return logoShirtMatches[i].shirtName;
            }
        }
        return "TeamShirt01";
    }

    /// <summary>
    /// The team name match ignores case. An athlete already on the team is logged and left alone,
    /// and an unknown team name does nothing. The shirt is set before the id is added.
    /// </summary>
    public void assignAthleteToTeam(Athlete athlete, string teamName) {
        for (int i = 0; i < teamsInLeague.Count; i++) {
            if (teamName.ToLower() == teamsInLeague[i].teamName.ToLower()) {

                if (teamsInLeague[i].containsAthlete(athlete.stateID)) {
                    MDebug.LogError(string.Format("[LeagueManger] ERROR: Attempted to assign athlete [{0}] to {1} when they are already assigned!", athlete.stateID, teamName));
                    return;
                }
                    
                athlete.setShirt(teamsInLeague[i].shirtName);
                teamsInLeague[i].assignAthlete(athlete.stateID);
                return;

            }
        }
    }

    public Team teamForAthlete(Athlete athlete) {
        for (int i = 0; i < teamsInLeague.Count; i++) {
            if (teamsInLeague[i].containsAthlete(athlete.stateID)) 
                return teamsInLeague[i];
        }
        return null;
    }

    public List<int> allAthletesInOtherTeams() {
        List<int> athletesInOtherTeams = new List<int>();
        for (int i = 0; i < teamsInLeague.Count; i++) {
            // Collects ids from defined teams only, not the player's team, and keeps any
            // duplicates.
            athletesInOtherTeams.AddRange(teamsInLeague[i].athletesOnTeamIds);
        }
        return athletesInOtherTeams;
    }

    public List<Team> allTeamsInLeague() {
        List<Team> retVal = new List<Team>();
        retVal.AddRange(teamsInLeague);
        // Builds a new list on each call, with the player's team added last.
        retVal.Add(TeamController.instance.playersTeam);
        return retVal;
    }

    public int matchesInRegularSeason() {
        // Two matches against each defined team, so nine teams give 18.
        return teamsInLeague.Count * 2;
    }

    #endregion
}
