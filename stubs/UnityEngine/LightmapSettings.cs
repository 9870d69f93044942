/*
 * Stand-in for the engine's LightmapSettings: the scene's light-map table, which renderers index
 * through Renderer.lightmapIndex.
 */

namespace UnityEngine
{
    public static class LightmapSettings
    {
        static LightmapData[] s_Lightmaps = new LightmapData[0];

        /// <summary>Reading or writing copies the array, as the engine does.</summary>
        public static LightmapData[] lightmaps
        {
            get { return (LightmapData[])s_Lightmaps.Clone(); }
            set { s_Lightmaps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); }
        }
    }
}
