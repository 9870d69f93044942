/*
 * Stand-in for the engine's legacy ParticleEmitter: the switch for emitting new particles.
 */

namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
    }
}
