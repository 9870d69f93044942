/*
 * Stand-in for the engine's Renderer (old generation, with `lightmapTilingOffset`): whether it
 * draws, its material and its place in the scene's light-map table.
 */

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get; set; }

        /// <summary>Index into LightmapSettings.lightmaps; 255 means no light-map.</summary>
        public int lightmapIndex { get; set; } = 255;

        /// <summary>Scale (x, y) and offset (z, w) of this renderer's area on its light-map.</summary>
        public Vector4 lightmapTilingOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

        /// <summary>Set once StaticBatchingUtility.Combine has merged this renderer's mesh.</summary>
        public bool isPartOfStaticBatch { get; internal set; }
    }
}
