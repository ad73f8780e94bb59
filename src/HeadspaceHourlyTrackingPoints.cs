using System.Collections.Generic;

/// <summary>
/// The hourly headspace points that one activity gave an athlete, kept for a window of hours.
/// </summary>
public class HeadspaceHourlyTrackingPoints {

	public string activityId;
	public List<HeadspaceHourlyPoints> points = new List<HeadspaceHourlyPoints>();

	/// <summary>
	/// Drops the points whose hour lies outside the last windowHours of game time.
	/// </summary>
	public void knockOffOutdatedPoints(int windowHours) {
		points.RemoveAll(point => !GameTimeManager.instance.timeIsInWindow(point.hour, point.meridiem, windowHours));
	}

	public float totalPoints() {
		float total = 0f;
		for (int i = 0; i < points.Count; i++) {
			total += points[i].points;
		}
		return total;
	}
}
