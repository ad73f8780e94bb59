using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clones of a template component, parented like it. nextItem hands out a free clone, active and
/// last in the order handed out, making a new one when none is free. Count and the indexer cover the
/// clones handed out, the oldest first. reset and returnToPool hide clones and free them again. The
/// template itself stays hidden.
/// </summary>
public class TypedObjectPool<T> where T : Component {

	T template;
	List<T> handedOut = new List<T>();
	List<T> free = new List<T>();

	public TypedObjectPool(T template, int initialCount) {
		this.template = template;
		template.gameObject.SetActive(false);
		for (int i = 0; i < initialCount; i++) {
			free.Add(makeItem());
		}
	}

	T makeItem() {
		T item = Object.Instantiate(template, template.transform.parent);
		item.gameObject.name = template.gameObject.name;
		return item;
	}

	public int Count {
		get { return handedOut.Count; }
	}

	public T this[int index] {
		get { return handedOut[index]; }
	}

	public T nextItem() {
		T item;
		if (free.Count > 0) {
			item = free[0];
			free.RemoveAt(0);
		} else {
			item = makeItem();
		}
		item.gameObject.SetActive(true);
		handedOut.Add(item);
		return item;
	}

	public void returnToPool(T item) {
		if (handedOut.Remove(item)) {
			item.gameObject.SetActive(false);
			free.Add(item);
		}
	}

	public void reset() {
		foreach (T item in handedOut) {
			item.gameObject.SetActive(false);
		}
		free.InsertRange(0, handedOut);
		handedOut.Clear();
	}
}
