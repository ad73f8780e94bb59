using System;
using System.Collections.Generic;

/// <summary>
/// A one-off event effect. Both wellbeing and distress can change from the same event.
/// </summary>
[Serializable]
public class HeadspaceEvent { // this event is for events that are singletons. e.g. one time events NOT ongoing events like going to the gym / mental sparring etc...

	public string wantStatId;
	public string activityId;
	public string activityGroup;
	public float wellbeingEffect;
	public float distressEffect;
	public bool ongoing; // ongoing events aren't processed on week transition. Their effects are processed as soon as they are done. e.g. goint to the gym.
}

/// <summary>
/// Pairs an event name with every athlete it touched, for one notice.
/// </summary>
public class HeadspaceNotification {

	public string theEvent;
	public List<Athlete> athletesAffected;
}

/// <summary>
/// Per want-stat multiplier bounds. higherRange should not be below lowerRange.
/// </summary>
public class WantStatMultiplierRange {

	public string wantStatId;
	public float lowerRange;
	public float higherRange;
}
