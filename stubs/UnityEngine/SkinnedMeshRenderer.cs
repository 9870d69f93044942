/*
 * Stand-in for the engine's SkinnedMeshRenderer: a renderer that draws its own mesh, deformed by
 * bones.
 */

namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }
}
