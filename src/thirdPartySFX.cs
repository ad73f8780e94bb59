/// <summary>
/// The notification that asks the sound controller to play a sound key.
/// </summary>
public static class thirdPartySFX {

	public const string PlaySoundKeyNotification = "PlaySoundKeyNotification";
}
