/*
 * Stand-in for the engine's LightmapData (old generation, dual light-maps): the far and near
 * light-map textures of one light-map slot.
 */

namespace UnityEngine
{
    public class LightmapData
    {
        public Texture2D lightmapFar { get; set; }

        public Texture2D lightmapNear { get; set; }
    }
}
