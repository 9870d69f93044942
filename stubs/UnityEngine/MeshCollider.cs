/*
 * Stand-in for the engine's MeshCollider: a collision shape made from a mesh, convex or not.
 */

namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }
}
