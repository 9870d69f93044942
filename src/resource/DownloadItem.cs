/*
 * Loads one asset file and keeps its result for callers. A constructor starts the LoadingProc
 * coroutine, and DownloadManager then steps it once per frame through UpdateLoading. The file is
 * either read at once or downloaded, with retries while CacheManager allows them. It is written to
 * the cache, and then kept either as raw bytes or as an asset bundle that is registered with
 * AssetBundleManager under this item's id. SetDone marks the end. DownloadManager then calls
 * EndLoading, which runs the queued callbacks. After that, the accessors expose the text, the
 * bytes, the texture or the bundle objects, and some of them free memory as a side effect.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace resource
{
    public class DownloadItem : IProgress, IDump
    {
        #region var

        /// <summary>
        /// Stays null for lost items and after ClearAll, so the accessors below return null in
        /// those cases.
        /// </summary>
        private FileInfo _info;
        private LoadingConfig _cfg;
        /// <summary>
        /// The two frame fields give the load time shown by Dump and ToString, counted in frames
        /// rather than seconds.
        /// </summary>
        private int _frame_create;
        private int _frame_loaded;
        private bool _is_done;
        private bool _is_lost;
        private string _error;
        private bool _has_destroy;

        #endregion // end of var

        #region init

        /// <summary>
        /// Each item that gets past the lost checks takes the next id. AssetBundleManager uses the
        /// pair of path and id in Reuse, Add and Unload.
        /// </summary>
        static int s_next_id = 1;
        private int _id;

        public object data;

        public GetPreloadInfos GetPreloadInfos;

        /// <summary>
        /// for lost pre want
        /// </summary>
        public DownloadItem(string name)
        {
            // The item is finished with an error from the start, so IsDone and HasError are true
            // and DownloadManager never queues it.
            SetDone("lost! name=" + name);
            _is_lost = true;
        }
        public DownloadItem(FileInfo info,bool is_fastest)
        {
            _load_fn = LoadingProc(info,is_fastest);
            // The first step runs inside the constructor, so the lost checks and the config lookup
            // happen right away. With a synchronous file read and synchronous bundle creation, the
            // whole load can finish here.
            _load_fn.MoveNext();
        }
        ~DownloadItem()
        {
            ClearAll();
        }
        /// <summary>
        /// 已经销毁了
        /// </summary>
        public bool HasDestroy
        {
            get { return _has_destroy; }
        }
        public FileInfo info
        {
            get { return _info; }
        }
        public bool IsRemote
        {
            // A null config counts as remote. DownloadManager uses this flag to pick which
            // concurrency limit applies.
            get { return _cfg == null || _cfg.is_remote; }
        }
        public void Dump(StringBuilder sb, string sp)
        {
            sb.AppendFormat("{0}DownloadItem", sp);
            if (_info != null) sb.AppendFormat(", rel_pathname:{0}", _info.rel_pathname);
            if (_cfg != null)
            {
                sb.AppendFormat(", is_ab:{0}, async:{1}{2}{3}",
                    _cfg.is_ab,
                    _cfg.load_file_sync ? 0 : 1,
                    _cfg.load_ab_async ? 1 : 0,
                    _cfg.preload != null ? 1 : 0);
            }
            sb.AppendFormat(", is_done:{0}", _is_done);
            if (_is_done)
            {
                sb.AppendFormat(", time_load:{0}", (_frame_loaded - _frame_create));
            }
            if (_error != null)
            {
                sb.AppendFormat(", error:{0}", _error);
            }
            sb.Append("\n");
        }
        public void ClearAll()
        {
            // The bundle unload and texture cleanup run only for items that got a config. Lost
            // items skip straight to resetting the fields.
            if (_cfg != null)
            {
                if (_ab != null)
                {
                    AssetBundleManager.Unload(_info.rel_pathname,_id, true);
                    _ab = null;
                }
                _loaded_text = null;
                _loaded_bytes = null;
                if (_info.is_dynamic_added)
                {
                    AssetDestroyer.Destroy(_dynamic_added_tex);
                    _dynamic_added_tex = null;
                }
            }
            // GetDownload treats a destroyed item as missing and builds a fresh one for the same
            // path.
            _has_destroy = true;
            _cfg = null;
            _info = null;
            _load_fn = null;
            _callback = null;
        }
        public void UpdateLoading()
        {
            if(!_is_done)
            {
                // Advances the coroutine by one step, up to its next yield. The enumerator is
                // dropped once the load finishes.
                _load_fn.MoveNext();
                if(_is_done)
                {
                    _load_fn = null;
                }
            }
        }

        #endregion

        #region LoadingProc

        private System.Collections.IEnumerator LoadingProc(FileInfo info,bool is_fastest)
        {
            // A preview-version file may first be updated through the preview pack panel. The item
            // steps the panel's wait itself, so lost_type is checked again only after the panel
            // has closed.
            if (info.lost_type == LostType.PreviewVer)
            {
                if (BaseAppLoader.pv_NeedLoad(info))
                {
                    for (var pv_load = BaseAppLoader.pv_UpdateRes(info.pv, true); pv_load.MoveNext(); )
                        yield return null;
                }
            }
            if(info.lost_type != LostType.None)
            {
                var error = string.Format("{0}, lost_type:{1}, rel_pathname:{2}", info.lost_msg, info.lost_type, info.rel_pathname);
                SetDone(error);
                yield break;
            }
            _info = info;
            _cfg = FileManager.GetLoadConfig(info,is_fastest);
            _frame_create = Time.frameCount;
            _id = s_next_id++;

            _has_load_file = false;
            var cfg = _cfg;

            byte[] bytes = null;
            _bytes_loaded = 0;
            _bytes_total = info.size;
            if (cfg.load_file_sync)
            {
                bytes = FileManager.ReadAllBytes(cfg.url, info.rel_pathname, from_url:true);
            }
            if (bytes == null)
            {
                // This yield returns control to the caller, so the download starts only when
                // DownloadManager steps the item under its remote limit.
                yield return null;

                while (true)
                {
                    // Progress is reset on every attempt, because a retry downloads from scratch.
                    _bytes_loaded = 0;
                    _bytes_total = info.size;
                    var loader = new WWWLoaderEx(cfg.url, info.size);
                    // The loader is kept in _tmp_loader so that SpeedUp can raise its priority
                    // while the download is running.
                    SetPriority(_tmp_loader = loader, null,null);
                    while (!loader.IsDone)
                    {
                        _bytes_loaded = (int)loader.GetLoaded();
                        yield return null;
                    }
                    if (loader.HasError)
                    {
                        loader.Dispose();

                        // The loop repeats only while ReportCacheError returns true. Otherwise the
                        // loader's error ends the load.
                        if (CacheManager.ReportCacheError(info))
                        {
                            // try from server
                            cfg.url = info.GetDownloadUrl();
                            continue;
                        }

                        SetDone(loader.Error);
                        yield break;
                    }
                    bytes = loader.Bytes;
                    loader.Dispose();
                    break;
                }
            }

            // save 2 file system
            CacheManager.UpdateToCache(info.rel_pathname, bytes);

            // The real byte count replaces info.size. For example, if info.size is 4000 and 4096
            // bytes arrive, GetLoaded and GetTotal both report 4096.
            _bytes_loaded = _bytes_total = bytes.Length;
            // From now on, DownloadManager counts this item under the local limit even if it is
            // remote.
            _has_load_file = true;

            if (cfg.is_ab)
            {
                // When a bundle for this path is already registered, it is reused, and the
                // decompression and creation steps are skipped.
                var ab = AssetBundleManager.Reuse(info.rel_pathname,_id);
                bool isReused = ab != null;

                if (ab == null)
                {
                    if (cfg.is_compress)
                    {
                        bytes = ZipUtils.Decompress2(bytes);
                    }

                    AssetBundle bundle = null;
                    // This flag is read here, after the file stage, so a SpeedUp before this point
                    // still switches the item to CreateFromMemoryImmediate.
                    if (cfg.load_ab_async)
                    {
                        var abrq = AssetBundle.CreateFromMemory(bytes);
                        if (abrq == null)
                        {
                            SetDone("call AssetBundle.CreateFromMemory failed.");
                            yield break;
                        }

                        SetPriority(null, _tmp_abcr = abrq,null);

                        while (!abrq.isDone)
                        {
                            yield return null;
                        }
                        bundle = abrq.assetBundle;
                    }
                    else
                    {
                        bundle = AssetBundle.CreateFromMemoryImmediate(bytes);
                    }
                    if (bundle != null)
                    {
                        ab = AssetBundleManager.Add(info.rel_pathname, _id, bundle);
                    }
                }
                if (ab == null)
                {
                    SetDone("ab is null.");
                    yield break;
                }

                _ab = ab;
                _has_unload_false = false;

                TryFreeAssetBundle();
            }
            else
            {
                // Non-bundle files keep their raw bytes for Text, Bytes, DecodedBytes and
                // DynamicTexture.
                _loaded_bytes = bytes;
            }

            SetDone(null);
        }
        #endregion // LoadingProc

        #region interface

        /// <summary>
        /// Called by DownloadManager after the item is done. It drops the request handles and fires
        /// the callbacks once.
        /// </summary>
        internal void EndLoading()
        {
            _tmp_loader = null;
            _tmp_abcr = null;
            _tmp_abr = null;
            if(_callback != null)
            {
                try
                {
                    // All callbacks are combined into one multicast delegate. If one throws, the
                    // rest of the chain is skipped and the exception is logged instead of
                    // propagated.
                    _callback(this);
                }
                catch (Exception e)
                {
                    Log.LogError("_SetComplete, callback error! name:{0}, error:{1}", RelPathname, e.Message);
                }
                _callback = null;
            }
        }
        /// <summary>
        /// Takes effect only once. The config changes affect only the branches the coroutine has
        /// not reached yet. For example, a download that has already started keeps going, but it
        /// now runs at High priority. The item also moves to the front of DownloadManager's list,
        /// so it gets a slot before the limits are reached.
        /// </summary>
        public void SpeedUp()
        {
            if (_is_speedup) return;
            _is_speedup = true;
            if(_cfg != null)
            {
                if(_cfg.support_file_sync)
                {
                    _cfg.load_file_sync = true;
                }
                _cfg.load_ab_async = false;
                _cfg.preload = null;
            }
            SetPriority(_tmp_loader,_tmp_abcr,_tmp_abr);
            DownloadManager.Speedup(this);
        }
        private void SetPriority(WWWLoaderEx loader,AssetBundleCreateRequest abrq,AssetBundleRequest abr)
        {
            // These priorities stay at Normal or 0 until SpeedUp sets _is_speedup.
            if(loader != null) loader.Priority = _is_speedup ? ThreadPriority.High : ThreadPriority.Normal;
            if(abrq != null) abrq.priority = _is_speedup ? 1 : 0;
            if(abr != null) abr.priority = _is_speedup ? 1 : 0;
        }

        #endregion
        #region LoadFile

        bool _has_load_file = false;
        public bool HasLoadFile { get { return _has_load_file; } }

        #endregion

        void SetDone(string error)
        {
            // The error is logged before the fields are set. RelPathname is null when _info was
            // never set, as with lost items.
            if (error != null) Log.LogError("Set Done, error:{0}, rel_pathname:{1}", error, RelPathname);
            _is_done = true;
            _error = error;
            _frame_loaded = Time.frameCount;
        }
        private System.Collections.IEnumerator _load_fn = null;

        int _bytes_loaded = 0, _bytes_total = 0;
        ItemLoadedCallback _callback;
        public void SetCallback(ItemLoadedCallback cb)
        {
            // If the load is already done, the callback runs immediately and synchronously and is
            // not stored.
            if (IsDone)
            {
                cb(this);
                return;
            }

            _callback += cb;
        }
        #region complete之后 做的工作

        void TryFreeAssetBundle()
        {
            var rel_pathname = _info.rel_pathname;
            
            // Only names that do not end in ".ab" go further. For those, reading MainObj fetches
            // the main object, which makes UnloadAssetbundle run right after loading.
            if (rel_pathname.EndsWith(".ab"))
            {
            }
            else
            {
                var mainObj = this.MainObj;
            }
        }
        private bool _is_speedup;

        private WWWLoaderEx _tmp_loader;
        private AssetBundleCreateRequest _tmp_abcr;
        private AssetBundleRequest _tmp_abr;
        #endregion

        #region interface

        public override string ToString()
        {
            string info = string.Format("DownloadItem, name:{0}, is_done:{1}",
                _info != null ? _info.rel_pathname : null, _is_done);
            if(_cfg != null)
            {
                info += string.Format(", load_time:{0}, sync:{1}{2}{3}, _is_speedup:{4}, ab:{5}, url:{6}",
                    _frame_loaded - _frame_create,
                    _cfg.load_file_sync?0:1,
                    _cfg.load_ab_async ? 1 : 0,
                    _cfg.preload != null ? 1 : 0,
                    _is_speedup,
                    _ab != null && _ab.HasAB,
                    _cfg.url
                    );
            }
            return info;
        }

        public float GetLoaded()
        {
            return _bytes_loaded;
        }

        public float GetTotal()
        {
            return _bytes_total;
        }

        public string BaseName { get { return _info != null ? _info.basename : null; } }
        public string RelPathname { get { return _info != null ? _info.rel_pathname : null; } }
        public string Url { get { return _cfg != null ? _cfg.url : null; } }
        public bool IsDone { get { return _is_done; } }
        public bool IsLost { get { return _is_lost; } }
        public bool HasError { get { return _error != null; } }
        public string Error { get { return _error; } }
        /// <summary>
        ///  文件是动态创建的.. 没有Load 过
        /// </summary>
        public bool IsDynamicAdded { get { return _info.is_dynamic_added; } }
        public bool IsAssetBundle { get { return _cfg != null && _cfg.is_ab; } }

        AssetBundleInfo _ab;
        private bool _has_unload_false = false;
        public void UnloadAssetbundle()
        {
            // Runs at most once for each loaded bundle, because _has_unload_false is reset
            // whenever a new bundle is assigned. It passes false to AssetBundleManager.Unload,
            // while ClearAll passes true.
            if (_ab != null && !_has_unload_false)
            {
                _has_unload_false = true;
                if (_info != null) AssetBundleManager.Unload(_info.rel_pathname, _id,false);
            }
        }

        #region dynamic

        Texture2D _dynamic_added_tex;
        public Texture2D DynamicTexture
        {
            get
            {
                // Built lazily, only for dynamically added files. LoadImage replaces the 2x2
                // placeholder size. Because the raw bytes are then released, Bytes and Text return
                // null afterwards.
                if (_dynamic_added_tex == null && _loaded_bytes != null && _info.is_dynamic_added)
                {
                    var tex2d = _dynamic_added_tex = new Texture2D(2, 2);
                    tex2d.LoadImage(_loaded_bytes);
                    _loaded_bytes = null; // clear memory
                }
                return _dynamic_added_tex;
            }
        }
        #endregion

        public UnityEngine.Object MainObj
        {
            get
            {
                // Returns null for items without a bundle. Otherwise it calls UnloadAssetbundle
                // after fetching the object.
                if (_ab == null) return null;
                var obj = _ab.MainObj;
                UnloadAssetbundle(); // unload assets file, not asset bundle file
                return obj;
            }
        }
        public UnityEngine.Object LoadedMainObj
        {
            get
            {
                // Unlike MainObj, this does not unload anything, but it needs _ab to be set.
                return _ab.LoadedMainObj;
            }
        }
        /// <summary>
        /// 激活对象 并 delete not need 组件
        /// 只调用一次.. 调用后 不能再调用 LoadObj, MainObj, AllObjs 等资源路径
        /// </summary>
        bool _has_init_main_go = false;
        public bool InitMainGo(uint clear_mask)
        {
            // Only the first call does any work. Later calls return false, and so does a first
            // call whose main object is not a GameObject.
            if (_has_init_main_go) return false;
            _has_init_main_go = true;
            var go = this.LoadedMainObj as GameObject;
            if (go == null)
            {
                Log.LogError("InitMainGo, no main_go, name:{0}", BaseName);
                return false;
            }
            // The object is deactivated before any components are cleared. A clear_mask of 0 only
            // deactivates it.
            go.SetActive(false);
            if (clear_mask != 0)
            {
                GameObjectUtils.ClearByMask(go, clear_mask);
            }
            return true;
        }
        
        public UnityEngine.Object[] AllObjs
        {
            get
            {
                // Calls UnloadAssetbundle after fetching, like MainObj.
                var objs = _ab.AllObjs;
                UnloadAssetbundle(); // unload asset bundle file, not assets file
                return objs;
            }
        }
        public UnityEngine.Object LoadObj(string name)
        {
            var obj = _ab.LoadObj(name);
            // do not unload ab when load sth
            return obj;
        }
        string _loaded_text;
        byte[] _loaded_bytes;
        public string Text
        {
            get
            {
                // Decodes the bytes as UTF-8 once, then releases them. After that, Bytes returns
                // null and DynamicTexture has nothing to build from.
                if (_loaded_text == null && _loaded_bytes != null)
                {
                    _loaded_text = System.Text.Encoding.UTF8.GetString(_loaded_bytes);
                    _loaded_bytes = null; // clear memory
                }
                return _loaded_text;
            }
        }
        public byte[] Bytes { get { return _loaded_bytes; } }

        byte[] _decoded_bytes;
        public byte[] DecodedBytes
        {
            get
            {
                // Reads _loaded_bytes, so it must be read before Text or DynamicTexture release
                // them. The result is cached once it is non-null.
                if (_decoded_bytes == null) _decoded_bytes = ZipUtils.DecompressFast(_loaded_bytes);
                return _decoded_bytes;
            }
        }
        #endregion

        #region ResUse
        /// <summary>
        /// 收集资源使用情况
        /// </summary>
        public void CollectResUse(ResUseInfo info)
        {
            // Items without a bundle add nothing to the usage info.
            if(_ab != null)
            {
                _ab.CollectResUse(info);
            }
        }

        #endregion

    } // end of class
} // end of namespace
