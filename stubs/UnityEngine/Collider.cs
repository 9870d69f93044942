/*
 * Stand-in for the engine's Collider: the base of an object's collision shapes, which can be
 * switched off.
 */

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
