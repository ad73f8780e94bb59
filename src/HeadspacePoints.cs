/// <summary>
/// Plain data holder pairing an activity key with a points value.
/// </summary>
public class HeadspacePoints {
	
	public string activityKey;
	public float points;


}
