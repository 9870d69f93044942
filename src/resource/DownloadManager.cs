/*
 * A static scheduler for DownloadItem loads. GetDownload turns a name into a FileInfo, reuses the
 * cached item for that path or creates a new one, and adds unfinished items to _loading_list. Init
 * starts a coroutine that calls Update every frame. Update steps items in list order under
 * separate limits for remote and local loads, then removes finished items and passes them to
 * ProcessDone, which records stats and errors before firing the item's callbacks. Nothing
 * progresses until Init has run once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.Security.Cryptography;

namespace resource
{

    public static class DownloadManager
    {
        #region static members
        /// <summary>
        /// Keyed by rel_pathname. URLs that have no FileInfo are keyed by the URL itself.
        /// </summary>
        static WeakDictionary<string, resource.DownloadItem> _cache = new WeakDictionary<string, resource.DownloadItem>();
        /// <summary>
        /// The list order is the update order, so items near the front get limited slots first.
        /// </summary>
        static List<resource.DownloadItem> _loading_list = new List<DownloadItem>();
        public static int totalItems = 0;
        public static int totalSize = 0;
        /// <summary>
        /// Limits remote items that have not finished their file stage. Remote items past that
        /// stage count against maxLoadingLocal instead.
        /// </summary>
        public static int maxLoadingRemote = 10; // 最大同时下载数
        public static int maxLoadingLocal = 30; // 最大同时下载数
        /// <summary>
        /// Counts consecutive frames in which no item was stepped. Any frame that steps an item
        /// resets it to 0.
        /// </summary>
        public static int idleCount = 0;
        public static int newItemsThisFrame = 0;
        public static bool hasError = false;
        public static string LastErrorUrl = null;
        public static string LastErrorMsg = null;
        #endregion


        #region static methods

        /// <summary>
        /// 请求的 rel_pathname
        /// </summary>
        public static MaxSizeList<string> NameList = new MaxSizeList<string>(1000);

        public static void Init()
        {
            Task.Run(Loop());
        }
        static IEnumerator Loop()
        {
            for (; ; )
            {
                try
                {
                    // The bundle updates run in the same frame, right after the downloads.
                    Update();

                    BaseBundle.UpdateLoading(); // do some low priority here
                }
                catch (Exception e)
                {
                    var handled = MyExpception.HandleException(e);
                    // An exception that is not handled is rethrown out of the coroutine, which
                    // stops the per-frame loop.
                    if (!handled) throw;
                }

                yield return null;
            }
        }
        /// <summary>
        /// These counts come from the most recent Update pass.
        /// </summary>
        public static int GetLoadingRemoteCount()
        {
            return _loading_remote_count;
        }
        public static int GetLoadingLocalCount()
        {
            return _loading_local_count;
        }
        public static int GetLoadingWaitCount()
        {
            return _loading_wait_count;
        }
        /// <summary>
        /// Counts items created since the last Update. For example, after 10 new items in one frame
        /// this returns true until the next Update resets the counter.
        /// </summary>
        public static bool IsTooManyNewItemsThisFrame { get { return newItemsThisFrame >= 10; } }

        static int _loading_remote_count;
        static int _loading_local_count;
        static int _loading_wait_count;

        public static void SetPriorityChanged()
        {
            _need_sort = true;
        }
        static bool _need_sort = false;

        public static int GetLoading1Count() { return _loading_remote_count; }
        public static int GetLoading2Count() { return _loading_local_count; }
        public static void Speedup(DownloadItem item)
        {
            // Only items that are still queued are moved. A finished item or one that was never
            // queued is left alone.
            if(_loading_list.Remove(item))
            {
                _loading_list.Insert(0,item);
            }
        }

        public static string GetLoadErrorDetail()
        {
            return hasError ? string.Format("Load Error, url:{0}\nmsg:{1}"
                , LastErrorUrl
                , LastErrorMsg) : "";
        }

        public static DownloadItem GetDownload(string name, bool is_high_pri = false)
        {
            DownloadItem item = null;
            var info = FileManager.FindFileInfo(name);
            FileInfo fi;

            // lost or dynamic create files
            if(info == null)
            {
                // A URL with no FileInfo gets a synthetic dynamic FileInfo. Its rel_pathname is
                // the URL itself, so later cache lookups by path hit the same item.
                bool is_url = name.StartsWith("http");
                if (is_url)
                {
                    item = _cache.Get(name);
                    if (item == null || item.HasDestroy)
                    {
                        info = fi = new FileInfo();
                        fi.basepath = "";
                        fi.rel_pathname = name;
                        fi.is_dynamic_added = true;
                    }
                }
                else 
                {
                    Log.LogError("Can't find FileInfo, name:{0}", name);
                    // An unknown name that is not a URL gets a lost item that is already done. It
                    // is neither cached nor queued.
                    return new DownloadItem(name);
                }
            }

            if(item == null || item.HasDestroy)
            {
                item = _cache.Get(info.rel_pathname);
                // Destroyed items are replaced. is_high_pri takes effect only when an item is
                // created here, not for an item that is already cached.
                if (item == null || item.HasDestroy)
                {
                    NameList.Add(info.rel_pathname);

                    item = new DownloadItem(info,is_high_pri);
                    _cache.Add(info.rel_pathname, item);
                    newItemsThisFrame++;
                }
            }

            if(!item.IsDone)
            {
                // The Contains check keeps an item from being queued twice when callers ask for it
                // repeatedly.
                if(!_loading_list.Contains(item))
                {
                    _loading_list.Add(item);
                }
            }
            return item;
        }

        public static void RemoveCache(DownloadItem item)
        {
            _cache.Remove(item.info.rel_pathname);
        }

        static void Update()
        {
            _loading_remote_count = 0;
            _loading_local_count = 0;
            _loading_wait_count = 0;
            newItemsThisFrame = 0;
            if(_need_sort)
            {
                _need_sort = false;
            }
            // For example, with maxLoadingRemote at 10 and 12 remote items still downloading, the
            // first 10 are stepped and the other 2 add to the wait count. They stay queued and are
            // checked again next frame.
            for (int i = 0; i < _loading_list.Count; i++)
            {
                var item = _loading_list[i];

                // The item is classified before it is stepped, so an item that finishes its file
                // stage in this step is still counted as remote for this frame.
                if (item.IsRemote && !item.HasLoadFile)
                {
                    if (_loading_remote_count >= maxLoadingRemote)
                    {
                        _loading_wait_count++;
                        Trace("wait remote", item);
                        continue;
                    }
                    else
                    {
                        _loading_remote_count++;
                        item.UpdateLoading();
                    }
                }
                else 
                {
                    if (_loading_local_count >= maxLoadingLocal)
                    {
                        _loading_wait_count++;
                        Trace("wait local", item);
                        continue;
                    }
                    else
                    {
                        _loading_local_count++;
                        item.UpdateLoading();
                    }
                }
                if (item.IsDone)
                {
                    _loading_list.Remove(item);
                    // Stepping the index back keeps the loop aligned after the removal, so the
                    // next item is not skipped.
                    i--;
                    ProcessDone(item);
                }
            }

            var count = _loading_local_count + _loading_remote_count;
            idleCount =  count > 0 ? 0 : (idleCount + 1);
        }
        static void Trace(string state, DownloadItem item)
        {
        }
        static void ProcessDone(DownloadItem item)
        {
            // Failed items count toward totalItems, but only successful ones add their actual byte
            // length to totalSize.
            totalItems++;

            if (item.HasError) // error
            {
                hasError = true;
                LastErrorUrl = item.Url;
                LastErrorMsg = item.Error;
                Log.LogError("Load Error, url: {0}, ips:{1}, err:{2}", item.Url, DnsUtils.GetIpsFromUrl(item.Url), item.Error);
            }
            else
            {
                totalSize += (int)item.GetTotal();
            }

            // The callbacks run after the stats and error fields are updated, so callbacks can
            // read them.
            item.EndLoading(); // call it after others
        }

        public static void CancelAll()
        {
            // Cached items stay in _cache but are marked destroyed, so the next GetDownload for
            // the same path builds a new item.
            _loading_list.Clear();
            var items = DebugGetAllDownloads();
            foreach (var item in items)
            {
                item.ClearAll();
            }
        }
        #endregion // end static methods

        #region debug


        public static List<DownloadItem> DebugGetAllDownloads()
        {
            return _cache.GetAllValues();
        }

        public static void DumpItems(StringBuilder sb, string prefix)
        {
            sb.AppendFormat("{0}DumpItems:\n", prefix);
            var items = _cache.GetAllValues();
            foreach (var item in items)
            {
                sb.AppendFormat("{0}  {1}\n", prefix, item.ToString());
            }
        }
        public static void DebugGetDownloadInfo(out int numItems
            , out int num_remote
            , out int num_local
            , out int num_wait)
        {
            var items = DebugGetAllDownloads();
            // numItems counts all cached items, while the other outputs come from the last Update
            // pass.
            numItems = items.Count;
            num_remote = _loading_remote_count;
            num_local = _loading_local_count;
            num_wait = _loading_wait_count;
        }

        #endregion

    } // end of class
} // end of namespace
