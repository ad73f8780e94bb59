using System;
using System.Collections.Generic;

/// <summary>
/// A list whose items each have a string key, kept in the order they were first added. Adding with a
/// key that is already there replaces that item in its place; a missing key gives the default value
/// (null for objects, 0 for numbers). Removing goes by the key.
/// </summary>
[Serializable]
public class MappedList<T> {

	List<T> items = new List<T>();
	List<string> itemKeys = new List<string>();

	public int Count {
		get { return items.Count; }
	}

	public T this[int index] {
		get { return items[index]; }
	}

	public void Add(T item, string key) {
		int index = itemKeys.IndexOf(key);
		if (index >= 0) {
			items[index] = item;
			return;
		}
		items.Add(item);
		itemKeys.Add(key);
	}

	public void Remove(T item, string key) {
		int index = itemKeys.IndexOf(key);
		if (index >= 0) {
			items.RemoveAt(index);
			itemKeys.RemoveAt(index);
		}
	}

	public T itemWithKey(string key) {
		int index = itemKeys.IndexOf(key);
		return index >= 0 ? items[index] : default(T);
	}

	public List<string> keys() {
		return new List<string>(itemKeys);
	}
}
