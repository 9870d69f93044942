/*
 * Keeps one AssetBundleInfo per bundle name and defers unloading: Unload only queues a request,
 * and Update carries out queued requests once downloads have been idle long enough. Each entry
 * carries an item id, and a queued request acts only while its id still matches. A bundle reused
 * under a new id therefore survives requests issued for the old one.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace resource
{
    public static class AssetBundleManager
    {
        private class Info
        {
            public string name;
            public int item_id;
            public AssetBundleInfo ab;
        }

        private static Dictionary<string, Info> _infos = new Dictionary<string, Info>();

        private class RemoveInfo
        {
            public string name;
            public int item_id;
            public bool unload_all;
        }

        private static List<RemoveInfo> _dead_list = new List<RemoveInfo>();

        // 从block中重用, 目前只是索引计数, 没有做任何操作; 重用便于从menu中跳转;
        public static AssetBundleInfo Reuse(string name, int item_id)
        {
            Info info;
            // Example: after Add(name, 1) and a queued Unload(name, 1, true), Reuse(name, 2)
            // before the next Update makes UnloadNow compare 2 with 1 and skip, so the bundle
            // stays loaded.
            if (_infos.TryGetValue(name, out info)) {
                info.item_id = item_id;         // 更新id, 重要!!
                return info.ab;
            }
            return null;
        }

        public static AssetBundleInfo Add(string name, int item_id, AssetBundle ab)
        {
            var info = new Info() {
                name = name,
                item_id = item_id,
                ab = new AssetBundleInfo(name, ab),
            };

            // Dictionary.Add throws if the name is already registered; a null from Reuse shows the
            // name is free.
            _infos.Add(name, info);

            return info.ab;
        }

        public static void Unload(string name, int item_id, bool unload_all)
        {
            var info = new RemoveInfo() {
                name = name,
                item_id = item_id,
                unload_all = unload_all,
            };

            lock (_dead_list) {
                _dead_list.Add(info);
            }
        }

        /// <summary>
        /// Requests wait while DownloadManager.idleCount is below 5; they are not dropped, only
        /// handled on a later call.
        /// </summary>
        public static void Update()
        {
            // 别太频繁卸载, 这里可以处理
            if (DownloadManager.idleCount < 5)
                return;

            // The queue is copied and cleared inside the lock and processed outside it, so Unload
            // can keep adding while bundles are being unloaded.
            RemoveInfo[] arr = null;

            lock (_dead_list) {
                if (_dead_list.Count > 0) {
                    arr = _dead_list.ToArray();
                    _dead_list.Clear();
                }
            }

            if (arr == null)
                return;

            foreach (var info in arr) {
                UnloadNow(info.name, info.item_id, info.unload_all);
            }
        }

        private static void UnloadNow(string name, int item_id, bool unload_all)
        {
            Info info;

            if (_infos.TryGetValue(name, out info))
            {
                if (info.item_id == item_id)
                {
                    var ab = info.ab;
                    // A full unload removes the entry and destroys its objects; a partial unload
                    // keeps the entry and its cached objects and drops only the bundle.
                    if (unload_all)
                    {
                        _infos.Remove(name);
                        ab.UnloadAB(true, true);
                        ab.UnloadObjs();
                    }
                    else
                    {
                        ab.UnloadAB(false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Unloads everything at once without checking item ids; queued requests for names not
        /// added again later find no entry and do nothing.
        /// </summary>
        public static void Clear()
        {
            foreach (var info in _infos.Values) {
                var ab = info.ab;
                ab.UnloadAB(true, false);
                ab.UnloadObjs();
            }

            _infos.Clear();
        }

        public static void Dump(StringBuilder sb, string prefix)
        {
            string prefix2 = prefix + "    ";
            sb.AppendFormat("{0}AssetBundleManager\n", prefix);

            foreach (var info in _infos.Values)
            {
                var ab = info.ab;
                sb.AppendFormat("{0}  name:{1}, has_ab:{2}, has_obj:{3}\n", prefix,
                    info.name, ab.HasAB, ab.HasObj);

                if (ab.HasObj) {
                    ab.DumpObjs(sb, prefix2);
                }
            }
        }

        /// <summary>
        /// Calls to this method are compiled only when UNITY_EDITOR is defined.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private static void Trace(string fmt, params object[] args)
        {
        }
    }
}
