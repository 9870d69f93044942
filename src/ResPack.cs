/*
 * Collects the downloads a feature needs and reports when all are finished. AddItems routes each
 * known file by its relative path: bundles under prefab/ or scenes/ become prefab bundles, those
 * under data/ui/ or share_data/ui/ become UI bundles, atlas bundles are skipped, and everything
 * else is a plain download; names with no file info are ignored. Every request uses the priority
 * set at construction, and each name is added only once.
 */
using System.Collections.Generic;

using resource;

public class ResPack {
	protected List<DownloadItem> _items = new List<DownloadItem>();
	protected List<PrefabBundle> _prefab_bundles = new List<PrefabBundle>();
	List<string> _names = new List<string>();
	bool _is_fastest;
	bool _is_done;

	public List<DownloadItem> AllItems {
		get {
			return _items;
		}
	}

	public List<PrefabBundle> AllBundles {
		get {
			return _prefab_bundles;
		}
	}

	public ResPack(bool is_fastest) {
		_is_fastest = is_fastest;
	}

	public void CollectResUse(ResUseInfo info) {
		foreach (var item in _items) {
			item.CollectResUse(info);
		}

		foreach (var item in _prefab_bundles) {
			item.CollectResUse(info);
		}
	}

	public DownloadItem GetItem (string name) {
		foreach (var item in _items) {
			if (item.BaseName == name) return item;
		}
		return null;
	}

	public List<string> GetNames() {
		return _names;
	}

	public void AddItems(params string[] names) {
		if (names == null) return;

		foreach (var name in names) {
			var fi = FileManager.FindFileInfo(name);
			if (fi == null) {
				continue;
			}

			if (fi.rel_pathname.EndsWith(".ab")) {
				// For example, prefab/hero.ab becomes a prefab bundle, while a file not ending in
				// .ab is always a plain download.
				if (fi.rel_pathname.StartsWith("prefab/") || fi.rel_pathname.StartsWith("scenes/")) {
					AddPrefab(name);
				} else if (fi.rel_pathname.StartsWith("atlas/")) {
					// atlases are skipped here
				} else if (fi.rel_pathname.StartsWith("data/ui/") || fi.rel_pathname.StartsWith("share_data/ui/")) {
					AddUI(name);
				} else {
					AddSingle(name);
				}
			} else {
				AddSingle(name);
			}
		}
	}

	public void AddPrefab(string name) {
		if (_names.Contains(name)) return;

		_names.Add(name);
		var prefab = BundleManager.GetBundle<PrefabBundle>(name, is_high_pri:_is_fastest);
		_prefab_bundles.Add(prefab);
	}

	public void AddUI(string name) {
		if (_names.Contains(name)) return;

		_names.Add(name);
		var ui = BundleManager.GetBundle<UIBundle2>(name, is_high_pri:_is_fastest);
		_prefab_bundles.Add(ui);
	}

	public void AddSingle(string name) {
		if (_names.Contains(name)) return;

		_names.Add(name);
		var item = DownloadManager.GetDownload(name, is_high_pri:_is_fastest);
		_items.Add(item);
	}

	public void AddAudio(int sound_id) {
		// Audio is fetched as a plain download under the name AudioBundle gives for the id.
		var name = AudioBundle.GetResName(sound_id);
		AddSingle(name);
	}

	public bool IsDone {
		get {
			if (_is_done) return true;
			return CheckDone();
		}
	}

	public System.Collections.IEnumerator CheckLoad() {
		while (!IsDone) yield return null;
	}

	bool CheckDone() {
		if (!DownloadHelper.IsAllDone(_items)) return false;
		if (!DownloadHelper.IsAllDone(_prefab_bundles)) return false;
		// OnLoaded runs only once, when everything first reports done; the result is then latched,
		// so later calls return true without checking.
		OnLoaded();
		return _is_done = true;
	}

	protected virtual void OnLoaded() {
	}
}
