/*
 * Stand-in for the engine's MeshRenderer: the renderer that draws its object's MeshFilter mesh.
 */

namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
