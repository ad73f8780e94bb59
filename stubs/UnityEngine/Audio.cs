// Plain stand-in for the Unity engine (AudioSource, AudioClip), not the engine: a source keeps its settings and
// logs the clip it is told to play; nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        float playingUntil = -1f;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>Playing from Play until the clip's length has passed (for ever when it loops), or until Stop.</summary>
        public bool isPlaying => playingUntil >= 0f && (loop || Time.time < playingUntil);
        public void Play()
        {
            playingUntil = Time.time + (m_Clip != null ? m_Clip.length : 0f);
            Debug.Log("[AudioSource] " + name + " plays " + (m_Clip != null ? m_Clip.name : "nothing") + (loop ? " (loop)" : ""));
        }
        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);
        public void PlayOneShot(AudioClip oneShot, float volumeScale) =>
            Debug.Log("[AudioSource] " + name + " plays once " + (oneShot != null ? oneShot.name : "nothing"));
        public void Stop() => playingUntil = -1f;
    }
}
