/*
 * Base provider whose methods all do nothing, so a subclass overrides only what its backend
 * supports.
 */
using System.Collections.Generic;

public class AnalyticsProvider {
	public virtual void bootstrap() {
	}
	
	public virtual void setUserID(string userID) {
	}
	
	public virtual void setUserProperty(string propertyName, string propertyValue) {
	}
	
	public virtual void logEvent(string eventType, Dictionary<string, object> eventData) {
	}
	
	public virtual void flushEvents() {
	}
}
