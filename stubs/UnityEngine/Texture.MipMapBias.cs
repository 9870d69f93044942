/*
 * Stand-in for the engine's Texture, continued: the mipmap bias, which shifts the mipmap level
 * sampled (negative values pick sharper levels).
 */

namespace UnityEngine
{
    public partial class Texture
    {
        public float mipMapBias { get; set; }
    }
}
