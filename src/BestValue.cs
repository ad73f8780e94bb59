/// <summary>
/// Tracks a best score and its holder under the player key "best &lt;key&gt;", loading a stored
/// "name,value" pair on creation. Update saves any value that beats the stored one, or any value
/// when no holder was loaded.
/// </summary>
public class BestValue {
    
    public string key;
    public string athleteName;
    public int value;

    public BestValue(string key) {
        this.key = "best " + key;
        string existing = GameStateController.playerStringForKey(this.key, null);
        if(existing != null) { 
            string[] split = existing.Split(',');
            athleteName = split[0];
            value = int.Parse(split[1]);
        }
    }

    public void Update(Athlete athlete, int value) {
        if(value > this.value || athleteName == null) {
            this.value = value;
            athleteName = athlete.conjurerName;
            string finalValue = athleteName + "," + value;
            GameStateController.setPlayerStringForKey(key, finalValue);
        }
    }
}
