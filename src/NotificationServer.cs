using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Posts named notifications to observers, each registered by its owner GameObject and the name. An
/// observer on an inactive object still hears; one whose owner is destroyed is dropped.
/// </summary>
public class NotificationServer : SingletonMono<NotificationServer> {

	class Observer {
		public GameObject owner;
		public Action handler;
		public Action<object> payloadHandler;
	}

	Dictionary<string, List<Observer>> observers = new Dictionary<string, List<Observer>>();

	public void addObserver(GameObject owner, string notificationName, Action handler) {
		addObserver(owner, notificationName, new Observer { owner = owner, handler = handler });
	}

	/// <summary>
	/// The payload form. Its last parameter only keeps a parameterless anonymous method bound to the
	/// form above.
	/// </summary>
	public void addObserver(GameObject owner, string notificationName, Action<object> handler, bool withPayload = true) {
		addObserver(owner, notificationName, new Observer { owner = owner, payloadHandler = handler });
	}

	void addObserver(GameObject owner, string notificationName, Observer observer) {
		if (!observers.TryGetValue(notificationName, out var list)) {
			list = new List<Observer>();
			observers[notificationName] = list;
		}
		// Registering again stacks a second observer; callers remove first to avoid that.
		list.Add(observer);
	}

	public void removeObserver(GameObject owner, string notificationName) {
		if (observers.TryGetValue(notificationName, out var list)) {
			list.RemoveAll(o => o.owner == owner);
		}
	}

	public void postNotification(string notificationName) {
		postNotification(notificationName, null);
	}

	public void postNotification(string notificationName, object payload) {
		if (!observers.TryGetValue(notificationName, out var list)) {
			return;
		}
		list.RemoveAll(o => o.owner == null);
		foreach (Observer observer in list.ToArray()) {
			if (observer.owner == null || !list.Contains(observer)) {
				continue;
			}
			if (observer.payloadHandler != null) {
				observer.payloadHandler(payload);
			} else {
				observer.handler();
			}
		}
	}
}
