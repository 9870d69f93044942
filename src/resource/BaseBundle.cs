/*
 * Base of every bundle: a named group of downloads that together give one object. The constructor
 * queues a loading task, and the static UpdateLoading (called each frame from DownloadManager's
 * loop) steps all of them. Loading runs CollectAllItems, which adds the first downloads, then
 * CollectSubItems, which may add more in stages, waits for every download and calls OnLoadDone.
 * Build then hands out what OnBuild makes from the loaded items.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace resource
{
	public abstract class BaseBundle : IProgress
	{
		static TaskRunner s_loading = new TaskRunner();

		protected string _config;
		protected bool _is_fastest;
		/// <summary>
		/// Free for the owner's bookkeeping; SceneBundle2 marks the bundles it has handled with 1.
		/// </summary>
		public int state;

		readonly bool _is_low_pri;
		readonly List<DownloadItem> _items = new List<DownloadItem>();
		readonly Task _task;
		bool _is_done;
		string _error;

		/// <summary>
		/// A low-priority bundle (is_low_pri) starts its downloads only while no other download is
		/// waiting for a slot, unless it is fastest or sped up.
		/// </summary>
		protected BaseBundle(string config, bool is_fastest, bool is_low_pri)
		{
			_config = config;
			_is_fastest = is_fastest;
			_is_low_pri = is_low_pri;
			_task = s_loading.AddTask();
			_task.Start(Load());
		}

		public static void UpdateLoading()
		{
			s_loading.Update();
		}

		IEnumerator Load()
		{
			// The items are collected at once (a SingleBundle's item is read right after creation),
			// a low-priority bundle's only once no download waits. The first step then only yields,
			// so the creator can still set options such as PrefabBundle.NeedInitGo.
			bool collected = _is_low_pri || CollectAllItems();
			yield return null;
			while (_is_low_pri && !_is_fastest && DownloadManager.GetLoadingWaitCount() > 0)
				yield return null;

			if (!collected || (_is_low_pri && !CollectAllItems()))
			{
				_error = "collect items failed, config:" + _config;
			}
			else
			{
				yield return Task.Call(CollectSubItems());
				while (!DownloadHelper.IsAllDone(_items))
					yield return null;
				var item = DownloadHelper.GetErrorItem(_items);
				if (item != null)
					_error = item.Error;
				else
					OnLoadDone();
			}
			if (_error != null)
				Log.LogError("Bundle load failed, config:{0}, error:{1}", _config, _error);
			_is_done = true;
		}

		public string Config { get { return _config; } }
		public string Name { get { return _config; } }
		public bool IsDone { get { return _is_done; } }
		public bool HasError { get { return _error != null; } }

		/// <summary>
		/// Adds a download that this bundle waits for and speeds up.
		/// </summary>
		public DownloadItem AddDownload(string rel_pathname)
		{
			var item = DownloadManager.GetDownload(rel_pathname, _is_fastest);
			_items.Add(item);
			return item;
		}

		/// <summary>
		/// Null (with an error log) until loading has finished without error.
		/// </summary>
		public Object Build()
		{
			if (!_is_done || _error != null)
			{
				Log.LogError("Build, bundle not ready! config:{0}, is_done:{1}, error:{2}", _config, _is_done, _error);
				return null;
			}
			return OnBuild();
		}

		/// <summary>
		/// Takes effect once: later downloads are requested at top priority and the running ones
		/// are moved ahead.
		/// </summary>
		public void Speedup()
		{
			if (_is_fastest)
				return;
			_is_fastest = true;
			foreach (var item in _items)
				item.SpeedUp();
			OnSpeedUp();
		}

		/// <summary>
		/// Readies a built copy: drops the parts PrefabBundle.clear_mask selects and sets its
		/// active state.
		/// </summary>
		public void InitGO(GameObject go, bool active)
		{
			if (PrefabBundle.clear_mask != 0)
				GameObjectUtils.ClearByMask(go, PrefabBundle.clear_mask);
			go.SetActive(active);
		}

		/// <summary>
		/// Stops the loading task; the bundle then never reports done.
		/// </summary>
		public void StopSubItems()
		{
			_task.Stop();
		}

		public virtual float GetLoaded()
		{
			return DownloadHelper.GetLoaded(_items);
		}

		public virtual float GetTotal()
		{
			return DownloadHelper.GetTotal(_items);
		}

		public virtual void CollectResUse(ResUseInfo info)
		{
			foreach (var item in _items)
				item.CollectResUse(info);
		}

		public override string ToString()
		{
			return string.Format("{0}({1}), is_done:{2}, error:{3}", GetType().Name, _config, _is_done, _error);
		}

		/// <summary>
		/// Adds the first downloads; false fails the bundle.
		/// </summary>
		protected virtual bool CollectAllItems()
		{
			return true;
		}

		/// <summary>
		/// Runs after CollectAllItems as a task step by step, e.g. to add downloads named by
		/// earlier ones.
		/// </summary>
		protected virtual IEnumerator CollectSubItems()
		{
			yield break;
		}

		/// <summary>
		/// Called once every download has loaded without error.
		/// </summary>
		protected virtual void OnLoadDone()
		{
		}

		protected virtual void OnSpeedUp()
		{
		}

		protected abstract Object OnBuild();
	}
}
