/*
 * Stand-in for the engine's StaticBatchingUtility: Combine merges the meshes of the given objects
 * under one root into static batches; here it marks their mesh renderers as batched.
 */

namespace UnityEngine
{
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
            foreach (GameObject go in gos)
            {
                MeshRenderer r = go.GetComponent<MeshRenderer>();
                if (r != null && go.GetComponent<MeshFilter>() != null)
                    r.isPartOfStaticBatch = true;
            }
        }
    }
}
