/*
 * Stand-in for the engine's RenderTexture (old generation, with `generateMips`): an offscreen
 * target of a size, depth-buffer bits and pixel format.
 */

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>Bits of the depth buffer.</summary>
        public int depth { get; set; }

        public RenderTextureFormat format { get; set; }

        /// <summary>Whether mipmaps are rebuilt after each render into this texture.</summary>
        public bool generateMips { get; set; } = true;
    }
}
