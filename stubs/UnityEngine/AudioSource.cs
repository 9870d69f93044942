/*
 * Stand-in for the engine's AudioSource: a clip with its play settings and a playing state that
 * an observer can read (isPlaying, clip, volume, mute, loop). No sound is made. A clip that does
 * not loop stops playing once its length has passed in unscaled time.
 */

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        bool m_Playing;
        float m_StartedAt;

        public AudioClip clip { get; set; }

        /// <summary>0 to 1.</summary>
        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool loop { get; set; }

        /// <summary>A muted source still plays, silently.</summary>
        public bool mute { get; set; }

        /// <summary>0 is the highest priority, 256 the lowest.</summary>
        public int priority { get; set; } = 128;

        public float dopplerLevel { get; set; } = 1f;

        public float maxDistance { get; set; } = 500f;

        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;

        public bool isPlaying
        {
            get
            {
                return m_Playing && clip != null && enabled && gameObject.activeInHierarchy
                    && (loop || Time.unscaledTime - m_StartedAt < clip.length);
            }
        }

        /// <summary>Plays the clip from its start; without a clip nothing plays.</summary>
        public void Play()
        {
            m_Playing = clip != null;
            m_StartedAt = Time.unscaledTime;
        }

        public void Stop() { m_Playing = false; }
    }
}
