/*
 * Stand-in for the engine's AssetBundle (the older API: CreateFromMemory, Load, LoadAll,
 * mainAsset). The bundle file is a zip archive whose entries are the assets, each typed by its
 * extension (see AssetFile); entries of unknown type are left out. The entry named "main", else
 * the first one, is the main asset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<Object> m_Assets = new List<Object>();

        public Object mainAsset { get; private set; }

        /// <summary>The stand-in reads the bundle at once, so the request is already done.</summary>
        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            return new AssetBundleCreateRequest { assetBundle = CreateFromMemoryImmediate(binary) };
        }

        /// <summary>Null, with an error log, when the data is not a readable bundle.</summary>
        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            try
            {
                var ab = new AssetBundle();
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                {
                    foreach (var entry in zip.Entries)
                    {
                        if (entry.Name.Length == 0) continue;
                        var ms = new MemoryStream();
                        using (var s = entry.Open()) s.CopyTo(ms);
                        var obj = AssetFile.Load(entry.FullName, ms.ToArray());
                        if (obj == null) continue;
                        ab.m_Assets.Add(obj);
                        if (ab.mainAsset == null || obj.name == "main") ab.mainAsset = obj;
                    }
                }
                return ab;
            }
            catch (Exception ex)
            {
                Debug.LogError("AssetBundle.CreateFromMemory failed: " + ex.Message);
                return null;
            }
        }

        /// <summary>The first asset with that name; null when there is none or the bundle was unloaded.</summary>
        public Object Load(string name)
        {
            return m_Assets.Find(o => o.name == name);
        }

        public Object[] LoadAll()
        {
            return m_Assets.ToArray();
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest { asset = m_Assets.Find(o => o.name == name && type.IsInstanceOfType(o)) };
        }

        /// <summary>The bundle can load nothing more; with unloadAllLoadedObjects its assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var o in m_Assets) DestroyImmediate(o, true);
            }
            m_Assets.Clear();
            mainAsset = null;
        }
    }
}
