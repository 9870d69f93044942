/*
 * Stand-in for the engine's Material: a shader and the textures bound to its properties. A material
 * asset (`.mat`) is a text file whose first line is the shader name, found with Shader.Find.
 */
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        internal Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        Texture GetTexture(string propertyName)
        {
            Texture tex;
            return m_Textures.TryGetValue(propertyName, out tex) ? tex : null;
        }

        public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }

        /// <summary>Binds the material for drawing; fails without a usable shader or for a pass it lacks (each has one).</summary>
        public bool SetPass(int pass) { return shader != null && shader.isSupported && pass == 0; }

        internal override Object CloneObject()
        {
            var copy = (Material)base.CloneObject();
            copy.m_Textures = new Dictionary<string, Texture>(m_Textures);
            return copy;
        }

        /// <summary>Called by the asset loader with the `.mat` file's bytes.</summary>
        internal void LoadAssetData(byte[] data)
        {
            shader = Shader.Find(Encoding.UTF8.GetString(data).Trim().Split('\n')[0].Trim());
        }
    }
}
