/*
 * Stand-in for the engine's ParticleSystem (old generation, with `enableEmission`): whether it
 * emits and its playback time, which Simulate advances.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;

        /// <summary>Seconds of playback so far.</summary>
        public float time { get; set; }

        /// <summary>Advances the system by t seconds (from its start when restart is set), and its child systems too with withChildren.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            if (withChildren)
            {
                var list = new List<ParticleSystem>();
                GetComponentsInChildren(true, list);
                foreach (var ps in list)
                    ps.Simulate(t, false, restart);
                return;
            }
            if (restart)
                time = 0f;
            time += t;
        }
    }
}
