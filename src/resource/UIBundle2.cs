/*
 * Builds interface GameObjects from a prefab bundle and keeps a static pool of built objects so
 * they can be reused instead of destroyed. ParseDepends reads the "atlas" and "texs" lists from
 * _deps and registers each one as a dependency. OnLoadDone passes the loaded atlases and textures
 * to UIResPool and preloads any objects listed under "names". OnBuild goes through BuildByName,
 * which takes a pooled instance or instantiates a new one and then runs UIResPool's ReloadResource
 * on it. Unload sends pooled objects back to the cache and destroys the rest.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using mygui2;

namespace resource
{
	public class UIBundle2 : PrefabBundle {
		private const string CACHE_KEY_PREFIX = "ui_cache_";

		private string[] _dep_atlas;
		private string[] _dep_texs;

		private static GameObjectCache _cache = null;


		public static string CurrentBundleConfig { get; private set; }

		public UIBundle2(string config, bool is_fastest) : base(config, is_fastest)
		{
			_always_build = true;	// 每次实例化后，都需要解析
		}

		protected override void ParseDepends()
		{
			ParseAndAddDeps("atlas", ref _dep_atlas, "atlas/");
			ParseAndAddDeps("texs", ref _dep_texs, "icons/");
		}

		/// <summary>
		/// Splits a comma-separated list and registers each entry under prefix + name + ".ab". For
		/// example, an "atlas" value of "common,bag" adds atlas/common.ab and atlas/bag.ab. If the
		/// key is absent the array stays null, and OnLoadDone checks for that.
		/// </summary>
		void ParseAndAddDeps(string key, ref string[] arr, string prefix)
		{
			string ss;
			if (_deps.TryGetValue(key, out ss))
			{
				arr = ss.Split(',');
				foreach(var dep in arr)
				{
					this.AddDependItem(dep, prefix + dep + ".ab");
				}
			}
		}

		protected override void OnLoadDone()
		{
			base.OnLoadDone();

			if (_dep_atlas != null)
			{
				foreach(var atlas_name in _dep_atlas)
				{
					// Each dependency is looked up by the bare name that was passed to
					// AddDependItem, not by its path.
					var item = _dep_items[atlas_name];
					UIResPool.AddAtlas(item);
				}
			}

			if (_dep_texs != null)
			{
				foreach(var tex_name in _dep_texs)
				{
					var item = _dep_items[tex_name];
					UIResPool.AddTexture(item);
				}
			}

			string ss;
			if (_deps.TryGetValue("names", out ss))
			{
				// Every listed object is loaded through _item first, and the bundle is unloaded
				// only after that. None of this happens when "names" is absent.
				string[] names = ss.Split(',');
				foreach(var name in names)
				{
					_item.LoadObj(name);
				}
				_item.UnloadAssetbundle();
			}
		}

		protected override Object OnBuild()
		{
			// CurrentBundleConfig holds a value only while this build runs, so code called inside
			// BuildByName can read which config is being built.
			CurrentBundleConfig = _config;
			var go = BuildByName("main");
			if (go != null)
				go.name = _config;
			CurrentBundleConfig = null;
			return go;
		}

		public GameObject BuildByName(string name)
		{
			// A cached instance is reused as it is. Only a fresh instance sets the Arabic resize
			// flag, while ReloadResource runs in both cases.
			var go = GetFromCache (_config, name);
			if (go == null) {
				var obj = _item.LoadObj(name);
				if (obj == null) {
					Log.LogError ("BuildByName, cant load! config:{0}, name:{1}", _config, name);
					return null;
				}
				go = GameObject.Instantiate(obj) as GameObject;
				if (BuilderConfig.lang_id == "ar")
				{
					UIResPool.NeedResizeArabic = true;
				}
			}
			go.name = name;
			UIResPool.instance.ReloadResource (go);

			return go;
		}

		/// <summary>
		/// For example, config "bag" and name "main" give "ui_cache_bag/main".
		/// </summary>
		private static string GetCacheKey(string config, string name)
		{
			return CACHE_KEY_PREFIX + config + '/' + name;
		}

		private static bool IsCacheKey(string key)
		{
			return key != null && key.StartsWith(CACHE_KEY_PREFIX);
		}

		/// <summary>
		/// Stores the key as the object's UIState.creator, which is how Unload later recognises the
		/// object as belonging to the pool.
		/// </summary>
		public static void AddToCache(string config, string name, GameObject go)
		{
			if (_cache == null) {
				_cache = new GameObjectCache("UIBundle", 5, 1, 10, 1, true, true);
				_cache.OnDestroyEvent += OnDestroy;
			}

			var key = GetCacheKey(config, name);
			var ui_state = go.GetComponent<UIState>();
			ui_state.creator = key;
			go.name = key;

			_cache.Add(key, go);
		}
		private static GameObject GetFromCache(string config, string name)
		{
			if (_cache == null)
				return null;

			string key = GetCacheKey(config, name);
			var go = _cache.Get(key);

			return go;
		}

		/// <summary>
		/// Objects whose creator is a cache key go back into the cache under that key. Every other
		/// object has its item entries cleared and is then destroyed.
		/// </summary>
		public static void Unload(GameObject go)
		{
			if (go != null) {
				// 释放对闲置列表item的持有
				ItemCache.instance.FreeNestItems(go);

				var ui_state = go.GetComponent<UIState>();

				if (ui_state != null) {
					var key = ui_state.creator;
					if (IsCacheKey(key)) {
						UIState.ClearTmpGo(go);
						go.name = key;
						_cache.Add(key, go);
						return;
					}
				}

				OnDestroy(go);
				Object.Destroy(go);
			}
		}

		private static void OnDestroy(GameObject go)
		{
			var creator = GetItemCreator(go);
			if (creator != null) {
				ItemCache.instance.ClearByCreator(creator);
			}
		}

		private static string GetItemCreator(GameObject go)
		{
			var name = go.name;
			// For the key "ui_cache_bag/main" this returns "cache_bag/main". Names without the
			// "ui_" prefix return null, so nothing is cleared.
			if (name.StartsWith("ui_")) {
				return name.Substring(3);
			}
			return null;
		}

	}
}
