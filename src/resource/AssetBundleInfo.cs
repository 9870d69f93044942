/*
 * Wraps one loaded AssetBundle and caches objects taken from it in three places: the main object,
 * the full LoadAll array and a name-keyed dictionary. Every cached object gets DontSave hide
 * flags, so Unity's unused-asset sweep skips it and only UnloadObjs frees it. The bundle and the
 * cached objects are released separately: UnloadAB drops the bundle, and UnloadObjs destroys
 * whatever the caches still hold.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace resource
{
    public class AssetBundleInfo
    {
        private AssetBundle _ab;
        private UnityEngine.Object _main_obj;
        private UnityEngine.Object[] _obj_arr;          // LoadAll时
        private Dictionary<string, UnityEngine.Object> _obj_dict;       // LoadAsync所获得的Object在这里
        /// <summary>
        /// Set once UnloadAB has released the bundle; read only by the AssertHasAB log, so a late
        /// access can be told apart from a bundle that was never there.
        /// </summary>
        private bool _has_unload_ab;
        private string _name;               // debug

        public AssetBundleInfo (string name, AssetBundle ab)
        {
            _name = name;
            _ab = ab;
        }

        public void CollectResUse(ResUseInfo info)
        {
            if (_main_obj != null) {
                info.AddObj(_main_obj);
            }
            if (_obj_arr != null) {
                foreach (var obj in _obj_arr) 
                    info.AddObj(obj);
            }
            if (_obj_dict != null) {
                foreach (var pair in _obj_dict)
                    info.AddObj(pair.Value);
            }
        }

        public void DumpObjs(StringBuilder sb, string prefix)
        {
            if (_main_obj != null)
                sb.AppendFormat("{0}main_obj:{1}\n", prefix, _main_obj.name);

            if (_obj_arr != null)
            {
                for (var i = 0; i < _obj_arr.Length; ++i)
                {
                    var obj = _obj_arr[i];
                    if (obj == null)
                        continue;
                    sb.AppendFormat("{0}[{1}]:{2}\n", prefix, i, obj.name);
                }
            }

            if (_obj_dict != null)
            {
                foreach (var pair in _obj_dict)
                {
                    if (pair.Value == null)
                        continue;
                    sb.AppendFormat("{0}[{1}]:{2}\n", prefix, pair.Key, pair.Value.name);
                }
            }
        }

        public bool HasAB
        {
            get { return _ab != null; }
        }

        /// <summary>
        /// True while any cache has been filled, even after the bundle itself is unloaded; a filled
        /// dictionary counts even if every value in it is null.
        /// </summary>
        public bool HasObj
        {
            get { return _main_obj != null || _obj_arr != null || _obj_dict != null; }
        }

        public UnityEngine.Object MainObj
        {
            get { 
                // Loaded lazily: the bundle's mainAsset is tried first and an asset named main is
                // the fallback; a null result is not remembered, so the next read asks the bundle
                // again.
                if (_main_obj == null && AssertHasAB("MainObj")) {
                    _main_obj = _ab.mainAsset;
                    if (_main_obj == null)
                        _main_obj = _ab.Load("main");
                    if (_main_obj != null) {
                        SetHideFlags(_main_obj);
                    }
                }
                return _main_obj;
            }
        }

        public UnityEngine.Object LoadedMainObj { get { return _main_obj; } }

        public UnityEngine.Object[] AllObjs
        {
            get
            {
                // LoadAll runs once; from then on LoadObj looks names up only in this array and no
                // longer calls into the bundle.
                if (_obj_arr == null) {
                    AssertHasAB("AllObjs");
                    _obj_arr = _ab.LoadAll();
                    foreach (var obj in _obj_arr) {
                        SetHideFlags(obj);
                    }
                }
                return _obj_arr;
            }
        }

        public UnityEngine.Object LoadObj(string name)
        {
            if (name == "main") {
                if (_main_obj != null)
                    return _main_obj;
            }

            // With the full array loaded, a name not in it returns null without asking the bundle;
            // if two assets share a name, the first in array order wins.
            if (_obj_arr != null) {
                foreach (var obj in _obj_arr) {
                    if (obj.name == name)
                        return obj;
                }
                return null;
            } else {
                if (_obj_dict == null)
                    _obj_dict = new Dictionary<string, UnityEngine.Object>();
                UnityEngine.Object obj;
                if (!_obj_dict.TryGetValue(name, out obj)) {
                    if (AssertHasAB(name))
                        obj = _ab.Load(name);
                    if (obj != null) {
                        SetHideFlags(obj);
                    }
                    // A null load result is stored too, so a missing name is asked of the bundle
                    // only once.
                    _obj_dict.Add(name, obj);
                }
                return obj;
            }
        }

        /// <summary>
        /// Puts an externally loaded object, such as a finished LoadAsync result, into the cache;
        /// main simply replaces the old value, while any other name already in the dictionary makes
        /// Dictionary.Add throw.
        /// </summary>
        public void AddObj(string name, UnityEngine.Object obj)
        {
            if (name == "main") {
                _main_obj = obj;
            } else {
                if (_obj_dict == null)
                    _obj_dict = new Dictionary<string, UnityEngine.Object>();
                _obj_dict.Add(name, obj);
            }
            if (obj != null) {
                SetHideFlags(obj);
            }
        }

        /// <summary>
        /// Only starts the request; the loaded asset is not cached here, so the caller passes it to
        /// AddObj when the request completes.
        /// </summary>
        public AssetBundleRequest LoadAsync(string name, System.Type type)
        {
            var req = AssertHasAB(name) ? _ab.LoadAsync(name, type) : null;

            if (req == null) {
                Log.LogError("LoadAsync failed, name:{0}, type:{1}, _name:{2}",
                    name, type, _name);
            }

            return req;
        }

        private bool AssertHasAB(string name2)
        {
            if (_ab == null) {
                Log.LogError("[REPORT]AssetHasAB failed!, _name:{0}, _has_unload_ab:{1}, name2:{2}",
                    _name, _has_unload_ab, name2);
                return false;
            }
            return true;
        }

        private void SetHideFlags(UnityEngine.Object obj)
        {
            obj.hideFlags = HideFlags.DontSave;
        }

        /// <summary>
        /// With unload_all false, Unity drops just the bundle and keeps already loaded objects
        /// alive, so the caches stay usable; with true it destroys those objects as well. A second
        /// call returns at once because _ab is null.
        /// </summary>
        public void UnloadAB(bool unload_all, bool check_time)
        {
            if (_ab == null)
                return;

            _ab.Unload(unload_all);
            _ab = null;
            _has_unload_ab = true;
        }

        public void UnloadObjs()
        {
            if (_main_obj != null) {
                UnloadObj(_main_obj);
                _main_obj = null;
            }
            if (_obj_arr != null) {
                foreach (var obj in _obj_arr) {
                    UnloadObj(obj);
                }
                _obj_arr = null;
            }
            if (_obj_dict != null) {
                foreach (var pair in _obj_dict) {
                    UnloadObj(pair.Value);
                }
                _obj_dict = null;
            }
        }

        /// <summary>
        /// allowDestroyingAssets is true because these are assets, and their DontSave flag keeps
        /// Unity from unloading them any other way.
        /// </summary>
        private void UnloadObj(UnityEngine.Object obj)
        {
            if (obj != null) {
                UnityEngine.Object.DestroyImmediate(obj, true);
            }
        }
    }
}
