/*
 * Hands out bundles by config name from bounded per-type caches and creates a bundle only on a
 * miss. Init must run first, because every other method reads the caches it builds. The bundle
 * type's name picks the cache, while scene bundles use a separate small cache whose removals
 * destroy them. The class also keeps shared textures by name and holds on to the download items
 * that supplied them. Usage collection, dumps and a memory test that removes hidden scenes one at
 * a time are provided as well.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Object = System.Object;

namespace resource
{
    public static class BundleManager
    {
        private static Dictionary<string, ManagedCache<string, BaseBundle>> caches;
        private static CachedDictionary<string, SceneBundle2> scene_bundles;

        public static void Init()
        {
            // Low-memory devices get smaller capacities, half as large in most caches.
            var is_lowmem = QualityUtils.IsLowMem;
            caches = new Dictionary<string, ManagedCache<string, BaseBundle>>();
            caches["AnimatBundle"] = new ManagedCache<string, BaseBundle>(is_lowmem ? 5 : 10);
            caches["PrefabBundle"] = new ManagedCache<string, BaseBundle>(is_lowmem ? 10 : 20);
            caches["ScenePrefabBundle"] = new ManagedCache<string, BaseBundle>(is_lowmem ? 10 : 20);
            caches["AnimClipBundle"] = new ManagedCache<string, BaseBundle>(is_lowmem ? 25 : 50);      // 动画可能有很多, 有50根别的动画
            caches["AudioBundle"] = new ManagedCache<string, BaseBundle>(is_lowmem ? 10 : 20);
            caches["SingleBundle"] = new ManagedCache<string, BaseBundle>(is_lowmem ? 10 : 20);
            caches["UIBundle2"] = new ManagedCache<string, BaseBundle>(is_lowmem ? 8 : 10);

            scene_bundles = new CachedDictionary<string, SceneBundle2>(  // 只是在SetSceneCacheSize中初始化，忘了这里还有一个初始化，于是scene_bundles为null，导致init崩掉 
                is_lowmem ? 2 : 2
            );
            scene_bundles.OnRemoveEvent += OnRemoveSceneBundle;
        }

        /// <summary>
        /// Scene cache capacity becomes 1 on low-memory devices and 2 otherwise, replacing the
        /// value set in Init.
        /// </summary>
        public static void SetSceneCacheSizeNew()
        {
            var is_lowmem = QualityUtils.IsLowMem;
            scene_bundles.SetMax(is_lowmem ? 1 : 2);
        }

        /// <summary>
        /// Each typed cache reports under one entry, and each scene bundle reports under its own
        /// entry named after the scene.
        /// </summary>
        public static void CollectResUse(ResUseMap map)
        {
            foreach (var pair in caches)
            {
                string name = string.Format("BundleManager.cache({0})", pair.Key);
                ResUseInfo info = map.GetOrCreate(name);
                var arr = pair.Value.GetAllValues();
                foreach (var bundle in arr)
                {
                    bundle.CollectResUse(info);
                }
            }

            var scene_arr = scene_bundles.GetAllValues();
            foreach (var bundle in scene_arr)
            {
                string name = string.Format("BundleManager.scene({0})", bundle.Name);
                ResUseInfo info = map.GetOrCreate(name);
                bundle.CollectResUse(info);
            }
        }

        private static void OnRemoveSceneBundle(SceneBundle2 sb)
        {
            sb.Destroy();
        }

        /// <summary>
        /// The result is not put into the scene cache and is flagged dont_create_go, so cache
        /// removal never reaches it and the caller owns it.
        /// </summary>
        public static SceneBundle2 GetSceneBundle_Empty(string scene_name)
        {
            var sb = new SceneBundle2(scene_name, false);
            sb.dont_create_go = true;
            return sb;
        }

        public static SceneBundle2 GetSceneBundle(string scene_name, bool is_fastest)
        {
            var sb = scene_bundles.Get(scene_name);

            if (sb == null)
            {
                // Before a new scene is added, each visible scene is passed to Use, refreshing its
                // standing in the cache just before Add may have to make room; any entry the cache
                // removes is destroyed through OnRemoveSceneBundle.
                var arr = scene_bundles.GetAllValues();
                foreach (var bundle in arr)
                {
                    if (bundle.Visible)
                    {
                        scene_bundles.Use(bundle.Config);
                    }
                }

                sb = new SceneBundle2(scene_name, is_fastest);
                scene_bundles.Add(scene_name, sb);
            }

            return sb;
        }

        public static BaseBundle GetBundle(string config, bool is_fastest, Type type, string type_name = null)
        {
            // Scene bundles bypass the typed caches entirely and ignore type_name.
            if (type == typeof(SceneBundle2))
            {
                return GetSceneBundle(config, is_fastest);
            }

            // type_name picks the cache, so a bundle can be stored in another type's cache by
            // passing that name; a name with no cache from Init throws KeyNotFoundException.
            if (type_name == null)
                type_name = type.Name;

            var cache = caches[type_name];

            BaseBundle bundle = cache.Get(config);

            if (bundle == null)
            {
                // Created by reflection, so every bundle type needs a constructor taking (string
                // config, bool is_fastest).
                bundle = Activator.CreateInstance(type, config, is_fastest) as BaseBundle;
                cache.Add(config, bundle);
            }
            else
            {
                // A cache hit with is_fastest still calls Speedup, so a later urgent request also
                // reaches a bundle first requested at normal speed.
                if (is_fastest)
                {
                    bundle.Speedup();
                }
            }

            return bundle;
        }

        public static T GetBundle<T>(string config, bool is_high_pri = false) where T : BaseBundle
        {
            return GetBundle(config, is_high_pri, typeof(T)) as T;
        }

        public static void DumpBundles(StringBuilder sb, string prefix)
        {
            sb.AppendFormat("{0}DumpBundles\n", prefix);

            foreach (var pair in caches)
            {
                sb.AppendFormat("{0}  {1}:\n", prefix, pair.Key);
                var values = pair.Value.GetAllValues();
                foreach (var b in values)
                {
                    sb.AppendFormat("{0}    {1}\n", prefix, b.Config);
                }
            }

            var sbs = scene_bundles.GetAllValues();
            foreach (var sb2 in sbs)
            {
                sb.AppendFormat("{0}  {1}\n", prefix, sb2.Config);
            }
        }

        public static void TestSceneBundleMemory()
        {
            Task.Run(_TestSceneBundleMemory());
        }

        /// <summary>
        /// Measures the memory each hidden scene bundle holds: a full unload and GC sets the
        /// baseline, then each hidden scene is removed and followed by another unload and GC.
        /// Deltas are cumulative against the first baseline: with 100,000 GC bytes at the start,
        /// 90,000 after the first removal and 85,000 after the second, the log shows (-10,000) and
        /// then (-15,000).
        /// </summary>
        private static IEnumerator _TestSceneBundleMemory()
        {
            yield return Task.Call(MySystemInfo.UnloadAndGC());

            long old_system_mem = System.GC.GetTotalMemory(false);
            long old_unity_mem = Profiler.usedHeapSize;

            var sb = new StringBuilder();
            sb.AppendFormat("_TestSceneBundleMemory, init, gc:{0:N0}, heap:{1:N0}", old_system_mem, old_unity_mem);
            sb.AppendLine();

            var arr = scene_bundles.GetAllKeys();

            foreach (var scene in arr)
            {
                var bundle = scene_bundles.Get(scene);
                if (bundle.Visible)
                    continue;

                scene_bundles.Remove(scene);

                yield return Task.Call(MySystemInfo.UnloadAndGC());

                long system_mem = System.GC.GetTotalMemory(false);
                long unity_mem = Profiler.usedHeapSize;

                sb.AppendFormat("  remove scene:{0}, gc:{1:N0}({2:N0}), heap:{3:N0}({4:N0})", scene,
                    system_mem, system_mem - old_system_mem, unity_mem, unity_mem - old_unity_mem);
                sb.AppendLine();
            }

            Log.LogInfo(sb.ToString());
        }

        /// <summary>
        /// Typed caches are emptied completely; scene bundles are cleared only when asked, and even
        /// then the visible ones stay.
        /// </summary>
        public static void ClearCache(bool clearScene)
        {
            foreach (var dic in caches)
            {
                dic.Value.Clear();
            }

            if (clearScene)
                ClearHiddenSceneBundles();
        }

        public static void ClearHiddenSceneBundles()
        {
            var arr = scene_bundles.GetAllKeys();
            foreach (var config in arr)
            {
                var bundle = scene_bundles.Get(config);
                if (!bundle.Visible)
                    scene_bundles.Remove(config);
            }
        }

        private static Dictionary<string, Texture2D> _share_texs = new Dictionary<string, Texture2D>();

        /// <summary>
        /// Keeps the item itself referenced through _share_items and indexes each Texture2D in it
        /// by name; objects of other types are ignored.
        /// </summary>
        public static void AddShareTexs(DownloadItem item)
        {
            AddShareItem(item);     // 保留引用, 当然,如果这个图片就在这个AshBundle中, 也会有引用的;

            var sb = new StringBuilder();
            sb.AppendFormat("AddShareTexs, rel_pathname:{0}\n", item.RelPathname);     // 当前加进去的

            var objs = item.AllObjs;
            foreach (var obj in objs)
            {
                var tex = obj as Texture2D;
                if (tex != null)
                {
                    _share_texs[tex.name] = tex;        // 如果有同名的, 会覆盖, 所以公共资源的名字一定要唯一
                    sb.AppendFormat("  {0}\n", tex);
                }
            }

            Log.LogInfo(sb.ToString());
        }

        /// <summary>
        /// A missing name is logged, and null is returned to the caller as is.
        /// </summary>
        public static Texture2D GetShareTexture(string name)
        {
            Texture2D tex = null;
            if (!_share_texs.TryGetValue(name, out tex))
            {
                Log.LogError("GetShareTexture, cant find name:{0}", name);
            }
            return tex;
        }

        /// <summary>
        /// Only grows; items are never removed, so every shared item stays referenced for the rest
        /// of the run.
        /// </summary>
        private static List<DownloadItem> _share_items;

        public static void AddShareItem(DownloadItem item)
        {
            if (_share_items == null)
                _share_items = new List<DownloadItem>();
            _share_items.Add(item);
        }
    }
}
