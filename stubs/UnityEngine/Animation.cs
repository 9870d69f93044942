/*
 * Stand-in for the engine's legacy Animation component: its default clip, one AnimationState per
 * clip (looked up by the clip's name), and Play/Stop, which start and rewind those states.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        AnimationClip m_Clip;
        Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        /// <summary>The default clip; setting it also adds a state for it.</summary>
        public AnimationClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                if (value != null && !m_States.ContainsKey(value.name))
                    m_States[value.name] = new AnimationState(value);
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                return m_States.TryGetValue(name, out state) ? state : null;
            }
        }

        public bool Play() { return m_Clip != null && Play(m_Clip.name); }

        /// <summary>Plays the named state from where it is and stops the others; false when there is no such state.</summary>
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null)
                return false;
            foreach (var other in m_States.Values)
                if (other != state) { other.enabled = false; other.time = 0f; }
            state.enabled = true;
            return true;
        }

        public void Stop()
        {
            foreach (var state in m_States.Values)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        internal override Component CloneComponent()
        {
            var copy = (Animation)base.CloneComponent();
            copy.m_States = new Dictionary<string, AnimationState>();
            copy.clip = m_Clip;
            return copy;
        }
    }
}
