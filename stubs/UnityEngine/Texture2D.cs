/*
 * Stand-in for the engine's Texture2D: an image whose size LoadImage reads from a PNG or JPEG
 * header; the pixels are not decoded.
 */
using System;

namespace UnityEngine
{
    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        internal Texture2D() : this(2, 2) { }

        internal void LoadAssetData(byte[] data) { LoadImage(data); }

        /// <summary>Takes the size of a PNG or JPEG image; false for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                m_Width = ReadInt(data, 16);
                m_Height = ReadInt(data, 20);
                return true;
            }
            for (int i = 2; i + 9 < data.Length && data[0] == 0xFF && data[1] == 0xD8;)
            {
                if (data[i] != 0xFF) return false;
                int marker = data[i + 1];
                int len = (data[i + 2] << 8) | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    m_Height = (data[i + 5] << 8) | data[i + 6];
                    m_Width = (data[i + 7] << 8) | data[i + 8];
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }

        private static int ReadInt(byte[] d, int at) { return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3]; }
    }
}
