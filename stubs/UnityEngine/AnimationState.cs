/*
 * Stand-in for the engine's AnimationState: one clip's playback on an Animation. While enabled,
 * its time runs with Time.time; a clip plays once, so at its end the state stops and rewinds.
 */

namespace UnityEngine
{
    public class AnimationState
    {
        float m_Time;
        float m_At;
        bool m_Playing;

        internal AnimationState(AnimationClip clip) { this.clip = clip; }

        public AnimationClip clip { get; private set; }

        public bool enabled
        {
            get { Advance(); return m_Playing; }
            set { Advance(); m_Playing = value; }
        }

        /// <summary>Seconds from the clip's start.</summary>
        public float time
        {
            get { Advance(); return m_Time; }
            set { Advance(); m_Time = value; }
        }

        public float normalizedTime
        {
            get { return clip.length > 0f ? time / clip.length : 0f; }
            set { time = value * clip.length; }
        }

        void Advance()
        {
            if (m_Playing)
            {
                m_Time += Time.time - m_At;
                if (m_Time >= clip.length)
                {
                    m_Playing = false;
                    m_Time = 0f;
                }
            }
            m_At = Time.time;
        }
    }
}
