/// <summary>
/// One outcome of a LootDropTable and its weight.
/// </summary>
public class LootEntry {

	public string outcomeID;
	public int weight;

	public LootEntry(string outcomeID, int weight) {
		this.outcomeID = outcomeID;
		this.weight = weight;
	}
}
