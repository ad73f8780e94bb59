using System.Collections.Generic;

/// <summary>
/// Items with whole-number weights. dropLoot picks one at random, each with the chance of its weight
/// in the total; with no weight at all it gives null.
/// </summary>
public class GenericLootDropTable {

	List<object> items = new List<object>();
	List<int> weights = new List<int>();
	int totalWeight;

	public int Count {
		get { return items.Count; }
	}

	public void addEntry(object item, int weight) {
		items.Add(item);
		weights.Add(weight);
		totalWeight += weight;
	}

	public object dropLoot() {
		int index = dropIndex();
		return index < 0 ? null : items[index];
	}

	/// <summary>Picks as dropLoot does and takes the item out of the table.</summary>
	public object removeLoot() {
		int index = dropIndex();
		if (index < 0) {
			return null;
		}
		object item = items[index];
		totalWeight -= weights[index];
		items.RemoveAt(index);
		weights.RemoveAt(index);
		return item;
	}

	int dropIndex() {
		if (totalWeight <= 0) {
			return -1;
		}
		int roll = UnityEngine.Random.Range(0, totalWeight);
		for (int i = 0; i < items.Count; i++) {
			roll -= weights[i];
			if (roll < 0) {
				return i;
			}
		}
		return items.Count - 1;
	}
}
