/*
 * A bundle whose main asset is a prefab. The bundle file may also hold a text asset "deps" in ini
 * form; its keys land in _deps, and subclasses turn them into more downloads in ParseDepends
 * (UIBundle2 reads atlas, texs and names). Unless _always_build is set, the main prefab is taken
 * once the loads are done (which releases the bundle file) and, when NeedInitGo, made inactive
 * with the clear_mask parts removed. Build makes a new copy of it each time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace resource
{
	public class PrefabBundle : BaseBundle
	{
		/// <summary>
		/// Mask passed to GameObjectUtils.ClearByMask on prepared prefabs and built copies; 0
		/// clears nothing.
		/// </summary>
		public static uint clear_mask;

		public bool NeedInitGo = true;

		/// <summary>
		/// Set by bundles that load objects by name on every build; the bundle file then stays
		/// loaded and the main prefab is not prepared.
		/// </summary>
		protected bool _always_build;
		protected DownloadItem _item;
		protected Dictionary<string, string> _deps = new Dictionary<string, string>();
		protected Dictionary<string, DownloadItem> _dep_items = new Dictionary<string, DownloadItem>();

		public PrefabBundle(string config, bool is_fastest)
			: base(config, is_fastest, false)
		{
		}

		/// <summary>
		/// Bundle short name of a prefab or effect id: "34071480" gives "prefab_34071480", served
		/// as prefab/prefab_34071480.ab.
		/// </summary>
		public static string GetResName(string name)
		{
			return "prefab_" + name.ToLower();
		}

		protected override bool CollectAllItems()
		{
			_item = AddDownload(_config);
			return true;
		}

		protected override IEnumerator CollectSubItems()
		{
			while (!_item.IsDone)
				yield return null;
			if (_item.HasError)
				yield break;

			var deps = _item.LoadObj("deps") as TextAsset;
			if (deps != null)
				TextParser.ParseIni(deps.text, _deps, '=', false);
			ParseDepends();
		}

		protected virtual void ParseDepends()
		{
		}

		/// <summary>
		/// Adds a download the bundle waits for, found later in _dep_items under name.
		/// </summary>
		protected void AddDependItem(string name, string rel_pathname)
		{
			_dep_items[name] = AddDownload(rel_pathname);
		}

		protected override void OnLoadDone()
		{
			if (!_always_build && _item.MainObj != null && NeedInitGo)
				_item.InitMainGo(clear_mask);
		}

		protected override Object OnBuild()
		{
			var main = _item.MainObj as GameObject;
			if (main == null)
			{
				Log.LogError("PrefabBundle, no main GameObject! config:{0}", _config);
				return null;
			}
			return Object.Instantiate(main);
		}
	}
}
