using System.Collections.Generic;

/// <summary>
/// Loot tables defined by the data files: each "defineLootEntry" line adds an outcome with its weight
/// to the table it names (fields: table ID, outcome ID, weight).
/// </summary>
public class LootDropTableController : SingletonMono<LootDropTableController> {

	Dictionary<string, LootDropTable> tables = new Dictionary<string, LootDropTable>();

	public void registerConfigsMethods() {
		CommandDispatch.dispatcher.registerFunction("defineLootEntry", defineLootEntry);
	}

	void defineLootEntry(Command theCommand) {
		string tableID = theCommand[1];
		if (!tables.ContainsKey(tableID)) {
			tables[tableID] = new LootDropTable();
		}
		tables[tableID].addEntry(new LootEntry(theCommand[2], theCommand.intForArg(3)));
	}
}
