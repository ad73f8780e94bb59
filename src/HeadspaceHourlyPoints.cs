/// <summary>
/// Plain data holder pairing a points value with an hour and meridiem.
/// </summary>
public class HeadspaceHourlyPoints {
	
	public float points;
	public int hour;
	public string meridiem;


}
