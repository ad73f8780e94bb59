using System.Collections.Generic;

/// <summary>
/// List helpers: a random element (the default value, null for objects, from an empty list) and
/// removing the last element.
/// </summary>
public static class ListExtensions {

	public static T PickRandom<T>(this IList<T> list) {
		if (list.Count == 0) {
			return default(T);
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	public static T PopLast<T>(this List<T> list) {
		T last = list[list.Count - 1];
		list.RemoveAt(list.Count - 1);
		return last;
	}
}
