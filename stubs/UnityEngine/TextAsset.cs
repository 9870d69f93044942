/*
 * Stand-in for the engine's TextAsset: a text or binary file read from Resources or an asset bundle.
 */
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] m_Bytes = new byte[0];

        public TextAsset() { }

        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }

        internal void LoadAssetData(byte[] data) { m_Bytes = data; }

        public byte[] bytes { get { return m_Bytes; } }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
    }
}
