/// <summary>
/// Holds a clock hour and its meridiem string as public fields.
/// </summary>
public class GameTime {
	public int hour;
	public string meridiem;
}
