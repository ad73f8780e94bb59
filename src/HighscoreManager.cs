/*
 * Keeps finished-run highscores in saved state under "Highscores_" and mixes them with fixed
 * entries from "defineHighscore" commands when ranking. Each save writes a count, then team name,
 * logo name, date and score for every entry. loadState reads them back in that same order, so the
 * two must change together. Only real scores are saved; fixed entries are rebuilt from commands.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class Highscore
{
    public string teamName;
    public string logoName;
    public DateTime dateCompleted;
    public int score;
}

public class HighscoreManager : SingletonMono<HighscoreManager>, IBootable {
    GameStateList statelist;

    List<Highscore> fakeScores = new List<Highscore>();
    List<Highscore> scores = new List<Highscore>();

    public void bootstrap(Action completion) {
        CommandDispatch.dispatcher.registerFunction("defineHighscore", loadInFakeScores);
        completion();
    }

    public bool shouldCallBootstrapDidComplete() {
        return true;
    }

    public void bootstrapDidComplete(Action completion) {
        loadState();
        completion();
    }

    void loadState() {
        statelist = new GameStateList("Highscores_", true);
        // A missing list reads as 0 entries and leaves scores empty.
        int highscoreCount = statelist.nextInt(0);
        for (int i = 0; i < highscoreCount; i++) {
            Highscore newScore = new Highscore();
            newScore.teamName = statelist.nextString();
            newScore.logoName = statelist.nextString();
            // Dates are stored in the round-trip form, which Convert.ToDateTime reads under any culture.
            newScore.dateCompleted = Convert.ToDateTime(statelist.nextString());
            newScore.score = statelist.nextInt(0);
            scores.Add(newScore);
        }
    }

    void saveState() {
        if (statelist == null) return;
        statelist.reset();
        // Rewrites the whole list on each save, with the count first.
        statelist.pushState(scores.Count);
        for (int i = 0; i < scores.Count; i++) {
            statelist.pushState(scores[i].teamName);
            statelist.pushState(scores[i].logoName);
            statelist.pushState(scores[i].dateCompleted.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
            statelist.pushState(scores[i].score);
        }
        statelist.save();
    }
    /// <summary>
    /// Adds the run under the player's current team name and logo, then saves at once.
    /// </summary>
    public void recordNewHighscore(int score) {
        Highscore newScore = new Highscore();
        newScore.teamName = TeamController.instance.teamName();
        newScore.logoName = TeamController.instance.teamLogo().name;
        newScore.dateCompleted = DateTime.Now;
        newScore.score = score;
        scores.Add(newScore);
        saveState();
    }

    void loadInFakeScores(Command theCommand) {
        int index = 1;
        Highscore newScore = new Highscore();
        newScore.logoName = theCommand[index++];
        // Team names are upper-cased for fixed entries only.
        newScore.teamName = theCommand[index++].ToUpper();
        string div = theCommand[index++];
        newScore.dateCompleted = DateTime.UtcNow;
        newScore.score = theCommand.intForArg(index++);
        fakeScores.Add(newScore);
    }

    public List<Highscore> topTenHighscores() {
        List<Highscore> orderedScores = getOrderedHighscores();
        // Math.Min lets fewer than ten entries, or none, come back without GetRange throwing.
        return (orderedScores.GetRange(0, Math.Min(10, orderedScores.Count)));
    }

    List<Highscore> getOrderedHighscores() {
        List<Highscore> allScores = new List<Highscore>(fakeScores);
        allScores.AddRange(scores);
        // Negating CompareTo puts the highest score first. List.Sort is not stable, so tied
        // entries have no fixed order.
        allScores.Sort((Highscore entryA, Highscore entryB) => {
            return -1 * entryA.score.CompareTo(entryB.score);
        });
        return allScores;
    }

}
