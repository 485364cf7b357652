// Stand-in for the Unity engine: audio clips, sources and the listener, with playback timed by the real-time clock.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float m_Length;

        public AudioClip() { }

        internal AudioClip(string name, float length)
        {
            this.name = name;
            m_Length = length;
        }

        public float length { get { return m_Length; } }
    }

    public class AudioSource : Behaviour
    {
        internal bool m_Playing;
        internal float m_StartTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || IsNull(clip)) return false;
                if (loop) return true;
                // The end is timed from the clip length alone, unlike Unity, where pitch changes
                // the playback speed and AudioListener.pause holds playback.
                return Time.realtimeSinceStartup - m_StartTime < clip.length;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_StartTime = Time.realtimeSinceStartup;
        }

        public void Stop() { m_Playing = false; }

        public void Pause() { m_Playing = false; }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }
}
