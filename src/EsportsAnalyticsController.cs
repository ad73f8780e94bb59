/*
 * Game-specific analytics layer: a scene singleton that adds app-lifecycle and gameplay events on
 * top of the provider fan-out in AnalyticsController. Each event method returns early unless
 * ready(), then clears the shared dictionary before filling it. logLASEvent passes the dictionary
 * to logEvent under the LAS name. The lifecycle callbacks log background, resume or close events
 * and then flush.
 */
using UnityEngine;

public class EsportsAnalyticsController : AnalyticsController {
	private const string LAS_TRACKING		= "LAS";
		
	private const string PURCHASE_COUNT_KEY = "ALYT_PC";
	private const string OPEN_COUNT_KEY = "ALYT_OC";

	private static EsportsAnalyticsController sharedInstance = null;
	public static EsportsAnalyticsController instance {
		get {
			// The instance is looked up once and cached. When none exists, an error is logged and
			// null is returned, so callers must handle null.
			if (sharedInstance == null) {
				sharedInstance = FindObjectOfType(typeof(EsportsAnalyticsController)) as EsportsAnalyticsController;
				if (sharedInstance == null) {
					MDebug.LogError("[EsportsAnalyticsController] Could not locate an EsportsAnalyticsController object. You have to have exactly one EsportsAnalyticsController in the scene.");
					return null;
				}
			}
			
			return sharedInstance;
		}
	}

	public class Event {
	}

	public override void bootstrap(System.Action complete) {
		// The base runs first because it sets sendAnalytics and the providers that ready() checks;
		// it also calls complete before the install check below.
		base.bootstrap(complete);
		
		// GAME INSTALLED
		if (PlayerPrefs.GetInt(OPEN_COUNT_KEY, 0) == 0) {
			logEventGameInstalled();
		}
	}

	void OnDestroy() {
	}

	void OnApplicationPause(bool paused) {
		// The static flag is checked here directly, but each event method still checks ready()
		// itself.
		if (AnalyticsController.sendAnalytics) {
			if (paused) {
				logEventAppBackground();
			} else {
				logEventAppResume();
			}
			flushEvents(); //Needed because Unity Analytics doesn't flush on pause/resume like it should
		}
	}

	void OnApplicationQuit() {
		if (AnalyticsController.sendAnalytics) {
			logEventAppClosed();
			flushEvents(); //Needed because Unity Analytics doesn't flush on quit like it should
		}
	}

	#region Events

	private void logEventGameInstalled() {
		if(!ready()) {
			return;
		}

		initialiseAnalyticsDict();
	}

	public void logEventAppOpened() {
		if(!ready()) {
			return;
		}

		initialiseAnalyticsDict();
	}
	
	public void logEventAppClosed() {
		if(!ready()) {
			return;
		}

		initialiseAnalyticsDict();
	}
	
	public void logEventAppBackground() {
		if(!ready()) {
			return;
		}

		initialiseAnalyticsDict();
	}
	
	public void logEventAppResume() {
		if(!ready()) {
			return;
		}
		
		initialiseAnalyticsDict();
	}
	
	public void logEventLevelStart(int levelNumber, string revision = "", string mapID = "") {
		if(!ready()) {
			return;
		}

		initialiseAnalyticsDict();
	}
	
	public void logEventTutorialStart(string tutorialID) {
		if(!ready()) {
			return;
		}

		initialiseAnalyticsDict();
	}

	public void logEventTutorialComplete(string tutorialID, float seconds) {
		if(!ready()) {
			return;
		}

		initialiseAnalyticsDict();

		analyticsDictCache["tutorial_id"] = tutorialID;
		analyticsDictCache["open_count"] = PlayerPrefs.GetInt(OPEN_COUNT_KEY, 0);
	}
	
	public void logCorruptSavesFound(object note) {

		if(!ready()) {
			return;
		}
		
		initialiseAnalyticsDict();
 	}

	public void logLASEvent(string label, int score, string grouping, int currentWeek, float gameHoursPassed, string eventType) {
		if(!ready()) {
			return;
		}

		// Clearing first keeps keys from a previous event out of this one. The same dictionary
		// object goes to every provider and is reused by the next event, so providers must use the
		// data before returning.
		initialiseAnalyticsDict();

		analyticsDictCache["modifier_label"] = label;
		analyticsDictCache["modifier_score"] = score;
		analyticsDictCache["modifier_grouping"] = grouping;
		analyticsDictCache["event_type"] = eventType;
		analyticsDictCache["current_week"] = currentWeek;
		analyticsDictCache["gameHoursPassed"] = gameHoursPassed;
		logEvent(LAS_TRACKING, analyticsDictCache);
	}
	#endregion
}
