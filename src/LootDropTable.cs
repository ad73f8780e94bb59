using System.Collections.Generic;

/// <summary>
/// Weighted outcome IDs. dropLoot picks one, by weight or, when weighted is false, each alike.
/// dropLootFromBag picks by weight among the outcomes not yet drawn from the bag, and fills the bag
/// again once it is empty. An empty table gives "".
/// </summary>
public class LootDropTable {

	GenericLootDropTable weightedEntries = new GenericLootDropTable();
	GenericLootDropTable evenEntries = new GenericLootDropTable();
	GenericLootDropTable bag = new GenericLootDropTable();
	List<LootEntry> entries = new List<LootEntry>();

	public void addEntry(LootEntry entry) {
		entries.Add(entry);
		weightedEntries.addEntry(entry, entry.weight);
		evenEntries.addEntry(entry, 1);
		bag.addEntry(entry, entry.weight);
	}

	public string dropLoot(bool weighted) {
		LootEntry entry = (LootEntry)(weighted ? weightedEntries : evenEntries).dropLoot();
		return entry != null ? entry.outcomeID : string.Empty;
	}

	public string dropLootFromBag() {
		if (bag.Count == 0) {
			foreach (LootEntry entry in entries) {
				bag.addEntry(entry, entry.weight);
			}
		}
		LootEntry drawn = (LootEntry)bag.removeLoot();
		return drawn != null ? drawn.outcomeID : string.Empty;
	}
}
