/*
 * Stand-in for the engine's Mesh (old generation, with `uv1` as another name of the second UV set):
 * the vertex data arrays the code sets or clears.
 */

namespace UnityEngine
{
    public class Mesh : Object
    {
        Color[] m_Colors;

        public Mesh() { }

        public Vector2[] uv2 { get; set; }

        public Vector2[] uv1 { get { return uv2; } set { uv2 = value; } }

        public Vector4[] tangents { get; set; }

        public Color[] colors { get { return m_Colors; } set { m_Colors = value; } }

        /// <summary>The same vertex colours as `colors`, in bytes.</summary>
        public Color32[] colors32
        {
            get
            {
                if (m_Colors == null) return null;
                var arr = new Color32[m_Colors.Length];
                for (int i = 0; i < arr.Length; ++i) arr[i] = m_Colors[i];
                return arr;
            }
            set
            {
                if (value == null) { m_Colors = null; return; }
                m_Colors = new Color[value.Length];
                for (int i = 0; i < value.Length; ++i)
                    m_Colors[i] = new Color(value[i].r / 255f, value[i].g / 255f, value[i].b / 255f, value[i].a / 255f);
            }
        }

        /// <summary>Bytes held by the vertex arrays (Profiler.GetRuntimeMemorySize).</summary>
        internal int dataSize
        {
            get { return (uv2 == null ? 0 : uv2.Length * 8) + (tangents == null ? 0 : tangents.Length * 16) + (m_Colors == null ? 0 : m_Colors.Length * 16); }
        }
    }
}
