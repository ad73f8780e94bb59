/// <summary>
/// The curves AnimationHelper.curveWithType makes.
/// </summary>
public enum AnimationCurveType {
	EaseInOut,
	Expo_easeInOut,
	popFromZeroAndReturn
}
