/*
 * Stand-in part shared by AssetBundle and Resources: turns one asset file into an engine object by
 * its extension. A view (.view) becomes a GameObject tree; text files a TextAsset; images a
 * Texture2D; the other registered extensions the engine type named for them, created empty and
 * filled through its non-public LoadAssetData(byte[]) when it has one. The object is named after
 * the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    internal static class AssetFile
    {
        static readonly Dictionary<string, string> s_Types = new Dictionary<string, string>
        {
            { ".view", "GameObject" }, { ".txt", "TextAsset" }, { ".bytes", "TextAsset" }, { ".xml", "TextAsset" },
            { ".ini", "TextAsset" }, { ".png", "Texture2D" }, { ".jpg", "Texture2D" }, { ".wav", "AudioClip" },
            { ".ogg", "AudioClip" }, { ".shader", "Shader" }, { ".font", "Font" }, { ".anim", "AnimationClip" },
            { ".mat", "Material" }, { ".mesh", "Mesh" },
        };

        /// <summary>The engine type an extension gives, or null for an unknown extension.</summary>
        public static Type TypeOf(string ext)
        {
            string name;
            return s_Types.TryGetValue(ext.ToLowerInvariant(), out name) ? typeof(Object).Assembly.GetType("UnityEngine." + name) : null;
        }

        /// <summary>Null for an unknown extension.</summary>
        public static Object Load(string pathname, byte[] data)
        {
            var type = TypeOf(Path.GetExtension(pathname));
            if (type == null) return null;
            Object obj;
            if (type == typeof(GameObject))
            {
                obj = ViewReader.Read(Encoding.UTF8.GetString(data));
                obj.name = Path.GetFileNameWithoutExtension(pathname);
            }
            else
            {
                obj = (Object)Activator.CreateInstance(type, true);
                obj.name = Path.GetFileNameWithoutExtension(pathname);
                var load = type.GetMethod("LoadAssetData", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(byte[]) }, null);
                if (load != null) load.Invoke(obj, new object[] { data });
            }
            return obj;
        }
    }
}
