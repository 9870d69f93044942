/*
 * Stand-in for the engine's Resources: Load reads Application.dataPath/Resources/<path> plus the
 * extension of the file found there whose asset type (see AssetFile) fits the type asked for.
 */
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>Null when no such file of a fitting type exists.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
            {
                var type = AssetFile.TypeOf(Path.GetExtension(file));
                if (type == null || !systemTypeInstance.IsAssignableFrom(type)) continue;
                try
                {
                    return AssetFile.Load(file, File.ReadAllBytes(file));
                }
                catch (Exception ex)
                {
                    Debug.LogError("Resources.Load failed, path:" + path + ", error:" + ex.Message);
                    return null;
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>Loaded assets are plain objects here, freed by the garbage collector.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }
}
