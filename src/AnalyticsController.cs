/*
 * Fans analytics calls out to providers chosen from environment flags. bootstrap must run first.
 * Until it sets the static sendAnalytics switch, fills the provider list and marks completion,
 * ready() stays false, and setUserID, logEvent and flushEvents log an error and return. Subclasses
 * fill analyticsDictCache and pass it to logEvent, and the helper methods bucket times into coarse
 * groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsController : BootableMonoBehaviour {
	protected Dictionary<string, object> analyticsDictCache = new Dictionary<string, object>(16);
	protected static bool sendAnalytics = false;
	bool bootstrapCompleted;
	List<AnalyticsProvider> providers = new List<AnalyticsProvider>(2);

	public class Event {
	}

	public bool isDataDodgy() {
		return MiOSUtilities.canOpenDodgyURL();
	}

	/// <summary>
	/// Floors the square root, so buckets widen as time grows: 10 s gives 3 and 100 s gives 10.
	/// </summary>
	public int groupIntToIncrement(float seconds) {
		return Mathf.FloorToInt(Mathf.Sqrt(seconds));
	}

	public int roundTime(int time, int maxTime) {
		// Integer division truncates to a multiple of 30 before the clamp: 95 gives 90 and 59
		// gives 30.
		time = Mathf.Clamp(time/30*30, 0, maxTime);
		return time;
	}

	public float roundTime(float time, float maxTime) {
		// Rounds to the nearest 30, and Mathf.Round sends halves to the even number, so 75 gives
		// 60 and 105 gives 120.
		time = Mathf.Clamp(Mathf.Round(time/30f)*30f, 0f, maxTime);
		return time;
	}

	public void initialiseAnalyticsDict() {
		analyticsDictCache.Clear();
	}

	public override void bootstrap(System.Action complete) {
		sendAnalytics = EnvironmentController.boolForKey("sendAnalytics") && EnvironmentController.boolForKey("enable analytics");
		
		// Providers
		providers.Clear();
		if (EnvironmentController.boolForKey("enable analytics unity")) {
			providers.Add(new UnityAnalyticsProvider());
		}
		
		// Bootstrap
		for (int p = providers.Count, i = 0; i < p; i++) {
			// A provider that throws while booting is logged but stays in the list, so it still
			// receives later calls.
			try {
				providers[i].bootstrap();
			} catch (Exception e) {
				MDebug.LogError("[AnalyticsController] Error booting provider '{0}': {1}", providers[i]?.GetType(), e?.Message);
			}
		}
		
		bootstrapCompleted = true;
		complete();
	}

	protected bool ready() {
		// This is false when the list is empty, for example when the Unity flag is off, even if
		// sending is enabled.
		return sendAnalytics && bootstrapCompleted && providers.Count > 0;
	}
	
	public void setUserID(string newUserID) {
		if (!ready()) {
			MDebug.LogError("[AnalyticsController] Unable to set user ID '{0}' - The analytics controller is not ready yet", newUserID);
			return;
		}
		
		// Unlike logEvent and flushEvents, there is no try/catch here, so a throwing provider ends
		// the loop and the exception reaches the caller.
		for (int p = providers.Count, i = 0; i < p; i++) {
			providers[i].setUserID(newUserID);
		}
	}
	
	protected void logEvent(string eventName, Dictionary<string, object> eventData) {
		if (!ready()) {
			MDebug.LogError("[AnalyticsController] Unable to log event '{0}' - The analytics controller is not ready yet", eventName);
			return;
		}
		
		for (int p = providers.Count, i = 0; i < p; i++) {
			try {
				providers[i].logEvent(eventName, eventData);
			} catch (Exception e) {
				MDebug.LogError("[AnalyticsController] Error logging event '{0}' for provider '{1}': {2}", eventName, providers[i]?.GetType(), e?.Message);
			}
		}
	}

	protected void flushEvents() {
		if (!ready()) {
			MDebug.LogError("[AnalyticsController] Unable to flush events - The analytics controller is not ready yet");
			return;
		}
		
		for (int p = providers.Count, i = 0; i < p; i++) {
			try {
				providers[i].flushEvents();
			} catch (Exception e) {
				MDebug.LogError("[AnalyticsController] Error flusing events for provider '{0}': {1}", providers[i]?.GetType(), e?.Message);
			}
		}
	}
}
