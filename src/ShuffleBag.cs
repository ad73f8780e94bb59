using System.Collections.Generic;

/// <summary>
/// A bag of items drawn in random order: Next gives each item once before any comes again, then the
/// bag starts a new round. Count is the number of items in the bag.
/// </summary>
public class ShuffleBag<T> {

	List<T> items = new List<T>();
	int cursor = -1;

	public int Count {
		get { return items.Count; }
	}

	public void Add(T item) {
		items.Add(item);
		cursor = items.Count - 1;
	}

	public void AddRange(IEnumerable<T> newItems) {
		items.AddRange(newItems);
		cursor = items.Count - 1;
	}

	public void Clear() {
		items.Clear();
		cursor = -1;
	}

	/// <summary>Draws from the items not yet drawn this round, moving the drawn one out of their range.</summary>
	public T Next() {
		if (cursor < 0) {
			cursor = items.Count - 1;
		}
		int pick = UnityEngine.Random.Range(0, cursor + 1);
		T item = items[pick];
		items[pick] = items[cursor];
		items[cursor] = item;
		cursor--;
		return item;
	}
}
