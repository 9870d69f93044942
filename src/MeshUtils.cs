/*
 * Drops extra UV sets, vertex colours and tangents from a mesh, so it holds less vertex data.
 */
using UnityEngine;

public static class MeshUtils
{
    public static void ClearUnusedDatasForAnimat(Mesh mesh)
    {
        mesh.uv1 = null;
        mesh.uv2 = null;
        mesh.colors = null;
        mesh.colors32 = null;
        mesh.tangents = null;		
    }
}
