/*
 * Stand-in for the engine's MeshCollider: a collision shape made from a mesh, convex or not.
 */

namespace UnityEngine
{
    public partial class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }
}
