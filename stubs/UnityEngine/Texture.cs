/*
 * Stand-in for the engine's Texture: an image with a size; nothing is drawn.
 */
namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }

        public virtual int height { get { return m_Height; } set { m_Height = value; } }

        /// <summary>Shifts the mipmap level sampled; negative values pick sharper levels.</summary>
        public float mipMapBias { get; set; }
    }
}
