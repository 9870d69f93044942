/*
 * Resolves shader names to Shader objects for the rest of the game through one map keyed by name.
 * Init fills the map with the built-in shaders listed in sdr_names. AddShaders later adds or
 * overwrites entries with shaders from a downloaded item, so a bundle shader replaces a built-in
 * one of the same name. Find first rewrites the requested name through ChangeName, which maps
 * desktop names to mobile ones and picks a cutout or ZTest fallback for the device, and then looks
 * it up; CreateMaterial builds on Find. Init should run before the first Find, or every built-in
 * lookup misses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace resource
{
    public static class ShaderManager
    {
        /// <summary>
        /// Names that Init looks up with Shader.Find. Any name that ChangeName can produce must
        /// resolve to an entry in the map, or Find logs it as lost.
        /// </summary>
        private static readonly string[] sdr_names =
        { 
            "Mobile/Diffuse",

            "Mobile/Diffuse (Double Side)",
            "Mobile/Particles/Multiply",
            "Mobile/Particles/Alpha Blended",
            "Mobile/Particles/Additive",
            "Mobile/Particles/Additive Offset",
            "Mobile/Particles/VertexLit Blended",
            
            "Particles/Additive",

            "Transparent/VertexLit",
            "Transparent/ZTest (Double Side)",
            "Transparent/Diffuse",
            "Transparent/Diffuse (Double Side)",
            "Transparent/Cutout/VertexLit",
            "Transparent/Cutout/Diffuse",
            "Transparent/Cutout/Diffuse (Double Side)",

            "Seltenor/Terrain/FirstPass",
            "Seltenor/Terrain/FirstPass2",
            "Seltenor/Terrain/FirstPass3",
			
			"Unlit/Texture",
        	"Unlit/Texture-Color",
			"Unlit/Transparent Cutout",
			"Unlit/Transparent",

			"UV Anim Add",

			"Anim GUI",
            "XShield",
            "XRay",

            "moyu/illum_nofog",
            "HeatDistort",

            "TestBed/Dissolve/Dissolve Diffuse",

            "Lines/Colored Blended",
        };

        /// <summary>
        /// Keyed by the shader's name. Find returns null for any key that is absent here.
        /// </summary>
        private static Dictionary<string, Shader> sdr_map = new Dictionary<string, Shader>();
        public static void Init()
        {
            foreach (string name in sdr_names)
            {
                Shader sdr = Shader.Find(name);
                // A shader missing from the build is logged and left out of the map; Init carries
                // on with the remaining names.
                if (sdr == null)
                {
                    Log.LogError("ShaderManage.Init, lost shader:{0}", name);
                    continue;
                }
                sdr_map.Add(name, sdr);
            }
        }

        public static void AddShaders(DownloadItem item)
        {
            // Hands the item to BundleManager.AddShareItem before its shaders are read.
            BundleManager.AddShareItem(item);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("AddShaders, rel_pathname:{0}\n", item.RelPathname);
            foreach (UnityEngine.Object obj in item.AllObjs)
            {
                Shader sdr = obj as Shader;
                if (sdr == null)
                {
                    continue;
                }

                // An unsupported shader is still stored below. Only in the editor is it swapped
                // for the shader of the same name that Shader.Find returns, and only when there is
                // one.
                if (!sdr.isSupported)
                {
                    if (Application.isEditor)
                    {
                        Shader repaired = Shader.Find(sdr.name);
                        if (repaired == null)
                        {
                            Log.LogError("AddShaders, cant repair shader! name:{0}, rel_pathname:{1}", sdr.name, item.RelPathname);
                        }
                        else
                        {
                            sdr = repaired;
                        }
                    }
                    else
                    {
                        Log.LogError("AddShaders, shader not support! name:{0}, rel_pathname:{1}", sdr.name, item.RelPathname);
                    }
                }
                // Indexer assignment overwrites an existing entry, so a built-in from Init, or a
                // shader from an earlier bundle, with the same name is replaced.
                sdr_map[sdr.name] = sdr;
                sb.AppendFormat("  {0}, is_support:{1}\n", sdr, sdr.isSupported);
            }
            Log.LogInfo(sb.ToString());
        }

        /// <summary>
        /// With change_name true the name passes through ChangeName first, so Find("Diffuse") looks
        /// up "Mobile/Diffuse". On a miss it logs the name it searched for and returns null.
        /// </summary>
        public static Shader Find(string name, bool change_name = true)
        {
            if (change_name)
            {
                name = ChangeName(name);
            }
            Shader sdr;
            if (sdr_map.TryGetValue(name, out sdr))
            {
                return sdr;
            }
            Log.LogError("Lost shader name:{0}", name);
            return null;
        }

        public static Material CreateMaterial(string sdr_name)
        {
            Shader sdr = Find(sdr_name, true);
            Material mat = new Material(sdr);
            // HideAndDontSave keeps the material out of the hierarchy, out of saved scenes and out
            // of unused-asset unloading, so the caller owns destroying it.
            mat.hideFlags = HideFlags.HideAndDontSave;
            return mat;
        }

        public static bool CanUseCutout
        {
            get
            {
                // One exact graphics device name turns cutout shaders off. The comparison is
                // case-sensitive, so any other spelling returns true.
                if (SystemInfo.graphicsDeviceName.Equals("adreno 205")) return false;
                return true;
            }
        }

        private static string _opengl_ver;
        public static string GetOpenGLVersion()
        {
            // Computed on the first call and cached for the rest of the process.
            if (_opengl_ver == null)
            {
                string opengl = SystemInfo.graphicsDeviceVersion;
                string open_gles = "OpenGL ES ";
                int pos = opengl.IndexOf(open_gles);
                if (pos >= 0)
                {
                    // For "OpenGL ES 2.0 build" the marker is found at 0, and the cut starts after
                    // its 10 characters and takes 3, giving "2.0".
                    _opengl_ver = opengl.Substring(pos + open_gles.Length, 3); //摘取3字长度 "2.0".
                }
                else
                {
                    // Without the marker the result starts with "0.0 ", e.g. "0.0 OpenGL 4.1", so
                    // a caller that reads the first three characters gets 0.0.
                    _opengl_ver = "0.0 " + opengl;
                }
            }
            return _opengl_ver;
        }

        public static bool IsPropertyBlockModifyMaterial(UnityEngine.Shader sdr)
        {
            // True only for these two exact shader names.
            string name = sdr.name;
            return name == "Transparent/ZTest (Double Side)" || name == "Transparent/Cutout/VertexLit";
        }

        /// <summary>
        /// Maps a requested name to the one stored in sdr_map. Names not matched below are returned
        /// unchanged.
        /// </summary>
        static string ChangeName(string name)
        {
            if (name == "Diffuse")
            {
                name = "Mobile/Diffuse";
            }
            else if (name.StartsWith("Particles"))
            {
                // "Particles/Additive" is kept as it is, because sdr_names lists it directly.
                if (name == "Particles/Additive")
                {
                }
                else if (name == "Particles/Additive (Soft)")
                {
                    name = "Mobile/Particles/Additive";
                }
                else if (name == "Particles/Alpha Blended")
                {
                    name = "Mobile/Particles/Alpha Blended";
                }
            }
            else if (name.StartsWith("Transparent"))
            {
                if (name == "Transparent/Cutout/VertexLit" ||
                    name == "Transparent/Cutout/Diffuse" ||
                    name == "Transparent/Cutout/Diffuse (Double Side)" ||
                    name == "Transparent/ZTest (Double Side)"
                    ) 
                {
                    // Example: "Transparent/Cutout/VertexLit" becomes "Transparent/Cutout/Diffuse"
                    // when cutout is usable and "Transparent/ZTest (Double Side)" when it is not.
                    // With cutout usable, "Transparent/ZTest (Double Side)" itself becomes the
                    // double-sided cutout shader.
                    if (CanUseCutout)
                    {
                        if (name.Contains("(Double Side)"))
                        {
                            name = "Transparent/Cutout/Diffuse (Double Side)";
                        }
                        else
                        {
                            name = "Transparent/Cutout/Diffuse";
                        }
                    }
                    else
                    {
                        name = "Transparent/ZTest (Double Side)";
                    }
                }
            }
            else if (name == "Mobile/Unlit (Supports Lightmap)")
            {
                name = "Mobile/Diffuse";
            }
            return name;
        }
    }
}
