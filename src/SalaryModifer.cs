/// <summary>
/// Plain data holder tying a stat id to a float lower and upper range.
/// </summary>
public class SalaryModifer {
    public string statId;
    public float lowerRange;
    public float upperRange;
}
