/// <summary>
/// How much the device can draw. The game runs on desktop machines, which draw at high quality.
/// </summary>
public static class DeviceInfo {

	public enum QualityLevel {
		LOW,
		HIGH
	}

	public static QualityLevel deviceQuality = QualityLevel.HIGH;
}
