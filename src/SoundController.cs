using UnityEngine;

/// <summary>
/// Plays the sound keys posted with PlaySoundKeyNotification. A MUSIC_ key is a looping event: it replaces the
/// music playing. Any other key plays once. Music and sound can be turned off; the choice is kept in PlayerPrefs.
/// The music mix is lowered while a dialog or story is up.
/// </summary>
public class SoundController : SingletonMono<SoundController> {

	const string musicPrefKey = "musicOn";
	const string soundPrefKey = "soundOn";
	const string musicPrefix = "MUSIC_";

	public float standardMusicVolume = 1f;
	public float loweredMusicVolume = 0.4f;

	AudioSource musicSource;
	AudioSource soundSource;
	string musicKey;

	protected override void Awake() {
		base.Awake();
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
		musicSource.volume = standardMusicVolume;
		soundSource = gameObject.AddComponent<AudioSource>();
		NotificationServer.instance.addObserver(gameObject, thirdPartySFX.PlaySoundKeyNotification, playSoundKey);
	}

	public static bool isMusicOn() {
		return PlayerPrefs.GetInt(musicPrefKey, 1) == 1;
	}

	public static bool isSoundOn() {
		return PlayerPrefs.GetInt(soundPrefKey, 1) == 1;
	}

	/// <summary>
	/// Turning music off stops it; turning it on plays again the music last asked for.
	/// </summary>
	public static void toggleMusic() {
		PlayerPrefs.SetInt(musicPrefKey, isMusicOn() ? 0 : 1);
		PlayerPrefs.Save();
		instance.playMusic();
	}

	public static void toggleSound() {
		PlayerPrefs.SetInt(soundPrefKey, isSoundOn() ? 0 : 1);
		PlayerPrefs.Save();
	}

	public static void stopLoopingEvent(string eventKey) {
		if (instance.musicKey == eventKey) {
			MDebug.Log("[SoundController] Stopping " + eventKey);
			instance.musicKey = null;
			instance.musicSource.Stop();
		}
	}

	public void lowerMusicMix() {
		musicSource.volume = loweredMusicVolume;
	}

	public void setMusicMixToStandard() {
		musicSource.volume = standardMusicVolume;
	}

	void playSoundKey(object note) {
		string key = note as string;
		if (string.IsNullOrEmpty(key)) {
			MDebug.LogWarning("[SoundController] A sound was asked for with no key");
			return;
		}
		if (key.StartsWith(musicPrefix)) {
			if (key != musicKey || !musicSource.isPlaying) {
				musicKey = key;
				playMusic();
			}
			return;
		}
		if (isSoundOn()) {
			soundSource.PlayOneShot(clipForKey(key));
		}
	}

	void playMusic() {
		musicSource.Stop();
		if (musicKey == null || !isMusicOn()) {
			return;
		}
		musicSource.clip = clipForKey(musicKey);
		musicSource.Play();
	}

	static AudioClip clipForKey(string key) {
		return Resources.Load<AudioClip>("Sounds/" + key);
	}
}
