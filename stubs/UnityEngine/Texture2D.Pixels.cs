/*
 * Stand-in for the engine's Texture2D, continued: textures made with a format and mipmap choice,
 * and their pixels, which SetPixels/SetPixels32 write and GetPixels32 reads (rows from the bottom
 * up). Apply can make the texture no longer readable, after which reading or writing pixels fails.
 */
using System;

namespace UnityEngine
{
    public partial class Texture2D
    {
        Color32[] m_Pixels;
        bool m_Mipmap = true;
        bool m_Readable = true;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height)
        {
            m_Mipmap = mipmap;
        }

        /// <summary>1 without mipmaps; otherwise one level per halving of the larger side down to 1.</summary>
        public int mipmapCount
        {
            get
            {
                int count = 1;
                for (int size = Math.Max(width, height); m_Mipmap && size > 1; size /= 2) count++;
                return count;
            }
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])Pixels().Clone();
        }

        public void SetPixels(Color[] colors)
        {
            var pixels = Pixels();
            CheckLength(colors.Length);
            for (int i = 0; i < pixels.Length; ++i) pixels[i] = colors[i];
        }

        public void SetPixels32(Color32[] colors)
        {
            var pixels = Pixels();
            CheckLength(colors.Length);
            Array.Copy(colors, pixels, pixels.Length);
        }

        public void Apply() { Apply(true, false); }

        /// <summary>Uploads the pixels; with makeNoLongerReadable the pixel copy is dropped.</summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            if (!makeNoLongerReadable) return;
            m_Readable = false;
            m_Pixels = null;
        }

        Color32[] Pixels()
        {
            if (!m_Readable)
                throw new InvalidOperationException("Texture '" + name + "' is not readable.");
            if (m_Pixels == null || m_Pixels.Length != width * height)
                m_Pixels = new Color32[width * height];
            return m_Pixels;
        }

        void CheckLength(int length)
        {
            if (length < width * height)
                throw new ArgumentException("Array size must be at least width*height");
        }
    }
}
