/*
 * Stand-in for the engine's Shader: Find looks a name up among the shaders loaded so far and the
 * shaders built into the player. A shader asset (`.shader`) is a text file naming the shader,
 * either as its first line or in a `Shader "NAME"` declaration as in shader source.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>The shaders built into the player: the names the project looks up by Shader.Find.</summary>
        static readonly string[] s_BuiltIn =
        {
            "Mobile/Diffuse", "Mobile/Diffuse (Double Side)", "Mobile/Particles/Multiply",
            "Mobile/Particles/Alpha Blended", "Mobile/Particles/Additive", "Mobile/Particles/Additive Offset",
            "Mobile/Particles/VertexLit Blended", "Particles/Additive", "Transparent/VertexLit",
            "Transparent/ZTest (Double Side)", "Transparent/Diffuse", "Transparent/Diffuse (Double Side)",
            "Transparent/Cutout/VertexLit", "Transparent/Cutout/Diffuse", "Transparent/Cutout/Diffuse (Double Side)",
            "Seltenor/Terrain/FirstPass", "Seltenor/Terrain/FirstPass2", "Seltenor/Terrain/FirstPass3",
            "Unlit/Texture", "Unlit/Texture-Color", "Unlit/Transparent Cutout", "Unlit/Transparent",
            "UV Anim Add", "Anim GUI", "XShield", "XRay", "moyu/illum_nofog", "HeatDistort",
            "TestBed/Dissolve/Dissolve Diffuse", "Lines/Colored Blended", "Set Texture",
        };

        static readonly Dictionary<string, Shader> s_Loaded = new Dictionary<string, Shader>();

        internal Shader() { }

        /// <summary>Every shader compiles for the stand-in's renderer.</summary>
        public bool isSupported { get { return true; } }

        public static Shader Find(string name)
        {
            Shader sdr;
            if (name != null && s_Loaded.TryGetValue(name, out sdr) && sdr != null)
                return sdr;
            if (System.Array.IndexOf(s_BuiltIn, name) < 0)
                return null;
            sdr = new Shader { name = name };
            s_Loaded[name] = sdr;
            return sdr;
        }

        /// <summary>Called by the asset loader with the `.shader` file's bytes; registers the shader for Find.</summary>
        internal void LoadAssetData(byte[] data)
        {
            string text = Encoding.UTF8.GetString(data).Trim();
            Match m = Regex.Match(text, "^\\s*Shader\\s*\"([^\"]*)\"");
            name = m.Success ? m.Groups[1].Value : text.Split('\n')[0].Trim();
            s_Loaded[name] = this;
        }
    }
}
