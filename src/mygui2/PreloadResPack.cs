/*
 * Decides what to preload from downloaded interface items and caches interface objects.
 * GetPreloadInfos picks objects by the item's relative path: items under icons/ get their main
 * Texture2D, and items under data/ui/ get one GameObject for each name listed in their "deps" text
 * asset. AddToCache instantiates a named prefab and stores the copy in the UIBundle2 cache under
 * the item's base name. CollectResUse passes the usage info on to every tracked interface
 * dependency item.
 */
using System;
using System.Collections.Generic;

namespace mygui2
{
    class PreloadResPack : ResPack
    {
        #region build cache

        private List<resource.DownloadItem> _ui_deps = null;

        public PreloadResPack()
            : base(false)
        {
 
        }


        /// <summary>
        /// Each item in _ui_deps reports its own use into the same info object.
        /// </summary>
        public void CollectResUse(resource.ResUseInfo info)
        {
            foreach (resource.DownloadItem item in _ui_deps)
            {
                item.CollectResUse(info);
            }
        }

        private static void AddToCache(resource.DownloadItem item, string name)
        {
            // Only a GameObject prefab is cached; any other asset under that name, or a missing
            // one, is skipped.
            UnityEngine.GameObject prefab = item.LoadObj(name) as UnityEngine.GameObject;
            if (prefab != null)
            {
                UnityEngine.GameObject obj = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
                resource.UIBundle2.AddToCache(item.BaseName, name, obj);
            }
        }

        private static string[] GetDepNames(resource.DownloadItem item)
        {
            // Reads key=value text, for example "names=a,b" gives ["a","b"]; a missing asset,
            // empty text or no "names" key returns null.
            UnityEngine.TextAsset textAsset = (item.LoadObj("deps")) as UnityEngine.TextAsset;
            if (textAsset != null)
            {
                string content = textAsset.text;
                if (!string.IsNullOrEmpty(content))
                {
                    Dictionary<string, string> ini = TextParser.ParseIni(textAsset.text, null, '=', false);
                    string names;
                    if (ini.TryGetValue("names", out names))
                    {
                        return names.Split(',');
                    }
                }
            }
            return null;
        }

        private static void GetPreloadInfos(resource.DownloadItem item, List<resource.PreloadInfo> infos)
        {
            string name = item.RelPathname;
            // Atlas items add no preload entries.
            if (name.StartsWith("atlas/"))
            {
            }
            else if (name.StartsWith("icons/"))
            {
                infos.Add(new resource.PreloadInfo() { name = "main", type = typeof(UnityEngine.Texture2D) });
            }
            else if (name.StartsWith("data/ui/"))
            {
                string[] deps = GetDepNames(item);
                if (deps == null)
                {
                    return;
                }
            
                foreach (var sz in deps)
                {
                    // The "deps" entry is the list's own text asset, so it is not preloaded as a
                    // GameObject.
                    if (sz == "deps")
                    {
                    }
                    else
                    {
                        infos.Add(new resource.PreloadInfo() { name = sz, type = typeof(UnityEngine.GameObject) });
                    }
                }
            }
        }

        #endregion
    }
}
