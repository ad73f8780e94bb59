/*
 * Forwards custom events, user IDs and flushes to Unity Analytics, and rejects event names and
 * data keys that use Unity's reserved prefix.
 */
using System.Collections.Generic;

public class UnityAnalyticsProvider : AnalyticsProvider {
	public override void bootstrap() {
	}
	
	public override void setUserID(string userID) {
		UnityEngine.Analytics.Analytics.SetUserId(userID);
	}
	
	public override void setUserProperty(string propertyName, string propertyValue) {
		// Not supported in Unity Analytics
	}
	
	public override void logEvent(string eventName, Dictionary<string, object> eventData) {
		// A name or any single data key starting with "unity" drops the whole event with an error,
		// rather than sending part of it.
		if (eventName.StartsWithFast("unity")) {
			MDebug.LogError("[UnityAnalyticsProvider] Unable to log event {0}: unity is a reserved prefix. https://docs.unity3d.com/Manual/UnityAnalyticsCustomEventScripting.html", eventName);
			return;
		}
		
		foreach (var data in eventData) {
			if (data.Key.StartsWithFast("unity")) {
				MDebug.LogError("[UnityAnalyticsProvider] Unable to log event data key {0} {1}: unity is a reserved prefix. https://docs.unity3d.com/Manual/UnityAnalyticsCustomEventScripting.html", eventName, data.Key);
				return;
			}
		}
		
		var result = UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
		// A result other than Ok is only logged; nothing is retried or thrown.
		if (result != UnityEngine.Analytics.AnalyticsResult.Ok) {
			MDebug.LogError("[UnityAnalyticsProvider] Unity Analytics error for event {0}: {1}", eventName, result.ToString());
		}
	}
	
	public override void flushEvents() {
		UnityEngine.Analytics.Analytics.FlushEvents();
	}
}
