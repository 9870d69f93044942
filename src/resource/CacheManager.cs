/*
 * Tracks which asset files are usable on disk through two static maps keyed by relative path:
 * cached and lost. InitCache reads the saved filelist.txt. BuildCacheList then puts each remote
 * entry into cached, when its version matches the local or extra list, or into lost.
 * RemoveExpiredAssets deletes local files that were left invalid. Finished downloads come back
 * through UpdateToCache, which writes the bytes, moves the entry out of lost, puts a local copy of
 * it into cached and appends a line to filelist.txt. InitCache must run before any lookup, and
 * again after ClearCache, because ClearCache nulls the maps.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace resource
{
	public static class CacheManager
	{
		private static string _asset_path; // 完整路径 file://i:/.../assets/

		private static Dictionary<string, FileInfo> _cached_map; // 已缓存文件列表, key:rel_pathname
		private static Dictionary<string, FileInfo> _losted_map; // 待下载文件列表, key:rel_pathname

		private static Dictionary<string, FileInfo> _local_filelist; // 已下载的文件列表, key:rel_pathname
		private static Dictionary<string, FileInfo> _extra_filelist; // 基础资源文件列表

		/// <summary>
		/// Resolves the path from App once and reuses it afterwards. ClearCache resets it, so the
		/// next call resolves it again.
		/// </summary>
		public static string GetAssetPath()
		{
			if (_asset_path == null)
				_asset_path = App.GetAssetPath();
			return _asset_path;
		}

		/// <summary>
		/// Deletes the whole asset directory recursively and drops every map, so all lookups fail
		/// until InitCache runs again.
		/// </summary>
		public static void ClearCache()
		{
			Log.LogGameState("CacheManager.ClearCache");
			string path = GetAssetPath();
			if (Directory.Exists(path)) {
				Directory.Delete(path, true);
			}
			_asset_path = null;
			// Resolving again here keeps _asset_path non-null for code that reads the field
			// directly, such as GetLocalFilelistName.
			GetAssetPath();
			
			_cached_map = null;
			_losted_map = null;
			_local_filelist = null;
			_extra_filelist = null;
		}

		public static void InitCache()
		{
			String path = GetAssetPath();

			// 缓存列表
			_cached_map = new Dictionary<string, FileInfo>();
			_losted_map = new Dictionary<string, FileInfo>();

			// 本地文件列表
			_local_filelist = new Dictionary<string, FileInfo>();
			string filelist = GetLocalFilelistName();
			
			if (File.Exists(filelist)) {
				// Entries read from filelist.txt get a basepath in the local asset directory.
				// UpdateToCache treats any basepath not starting with "http" as local.
				var prefix = "file:///" + _asset_path;
				var text = File.ReadAllText(filelist);
				try {
					_local_filelist = FileListUtils.ParseFilelist(prefix, text);
				} catch (Exception ex) {
					Log.LogError("InitCache, 本地 filelist 错误, fname:{0}, err:{1}", filelist, ex.Message);
					// 它会自动清理。
					_local_filelist.Clear();
					File.Delete(filelist);
				}
			}

			// SetExtraFilelist has to be called after InitCache, or BuildCacheList will ignore the
			// bundled files.
			_extra_filelist = null;
			
			Log.LogGameState ("CacheManager.InitCache, local_files:{0}", _local_filelist.Count);
		}

		public static void SetExtraFilelist(Dictionary<string, FileInfo> filelist)
		{
			_extra_filelist = filelist;
		}

		// 更新本地文件列表，删除过期的资源
		public static void RemoveExpiredAssets()
		{
			// Relies on BuildCacheList having set valid on each local entry that matched the
			// remote list; every entry still invalid is removed from the map and deleted from
			// disk. Keys are collected first because a Dictionary cannot change while it is being
			// enumerated.
			List<string> bad_list = new List<string>();
			foreach (var kv in _local_filelist) {
				var info = kv.Value;
				if (!info.valid) {
					bad_list.Add(kv.Key);
				}
			}

			Log.LogGameState ("RemoveExpiredLocalFiles, count:{0}", bad_list.Count);
			if (bad_list.Count == 0)
				return;

			foreach (var rel_path in bad_list) {
				_local_filelist.Remove(rel_path);
				string fname = Path.Combine(_asset_path, rel_path);
				File.Delete(fname);
			}
			
			// Rewrites the whole list with one line per remaining entry, which replaces any lines
			// appended earlier.
			string filelist = GetLocalFilelistName();
			string text = FileListUtils.SaveLocalFilelist(_local_filelist);
			File.WriteAllText(filelist, text);
		}

		/// <summary>
		/// Local entries are checked before extra ones. A match in either list is marked valid and
		/// stored in cached with its own basepath; otherwise the remote entry goes to lost. For
		/// example, if remote a.ab matches the local version, a.ab becomes cached. If b.ab is
		/// missing locally and has a different version in the extra list, b.ab becomes lost.
		/// </summary>
		public static void BuildCacheList(Dictionary<string, FileInfo> remote_filelist)
		{
			FileInfo local_info;
			
			// 扫描待命列表
			foreach (var remote_info in remote_filelist.Values) {
				// 1、先检查本地文件列表
				if (_local_filelist.TryGetValue (remote_info.rel_pathname, out local_info)) {
					// 如果版本匹配，则认为入选成功
					if (remote_info.IsVersionMatch(local_info)) {
						local_info.valid = true;
						_cached_map[remote_info.rel_pathname] = local_info;
						continue;
					}
				}

				// 2、再检查基本文件列表
				if (_extra_filelist != null && _extra_filelist.TryGetValue (remote_info.rel_pathname, out local_info)) {
					// 如果版本匹配，则认为入选成功
					if (remote_info.IsVersionMatch(local_info)) {
						local_info.valid = true;
						_cached_map[remote_info.rel_pathname] = local_info;
						continue;
					}
				}
				
				// 如果所有本地文件列表中都不匹配，认为没有入选，记录为lost file
				_losted_map[remote_info.rel_pathname] = remote_info;
			}
			
			Log.LogGameState ("BuildCacheList, cached:{0}, losted:{1}", _cached_map.Count, _losted_map.Count);
		}

		public static string GetCachedUrl(string rel_pathname)
		{
			FileInfo info;
			if (_cached_map.TryGetValue (rel_pathname, out info)) {
				return info.GetDownloadUrl();
			}

			// Misses are only logged outside the editor.
			if (!Application.isEditor) {
				Log.LogError ("GetCachedUrl failed! rel_pathname:{0}", rel_pathname);
			}
			return null;
		}

		// 标记为已缓存，且不需要再次下载
		public static void MarkAsCached(FileInfo info)
		{
			// Only entries that are still in the lost map are changed.
			if(_losted_map.Remove(info.rel_pathname))
			{
				info.valid = true;
				info.lost_type = LostType.None;
				_cached_map[info.rel_pathname] = info;
			}
		}

		public static string UpdateToCache_Error = null;
		public static string IOExceptionError = null; // IO写入错误（硬盘容量不足之类）

		/// <summary>
		/// Returns true without writing anything when the path is not lost or its basepath is not
		/// http. Otherwise it checks the byte count against the expected size, writes the file, and
		/// puts a copy of the entry with a local basepath into the cached and local maps, while the
		/// entry keeps its server basepath. It then appends its line to filelist.txt. On failure it
		/// returns false and leaves the reason in UpdateToCache_Error. An IOException is also kept
		/// in IOExceptionError, which stops CacheLoader from starting any more downloads.
		/// </summary>
		public static bool UpdateToCache(string rel_pathname, byte[] bytes)
		{
			// 写入本地文件缓存
			UpdateToCache_Error = null;

			FileInfo info = null;
			if (_losted_map.TryGetValue(rel_pathname, out info)) {
				if (!info.basepath.StartsWith ("http")) {
					return true; // 是本地的不需要缓存
				}

				// For example, an expected size of 2,048 with 2,000 bytes received returns false,
				// and the entry stays in the lost map.
				if (bytes.Length != info.size) {
					UpdateToCache_Error = string.Format ("size not match, rel_pathname:{0} remote:{1:N0}, local:{2:N0}", rel_pathname, bytes.Length, info.size);
					return false;
				}

				Log.LogGameState ("UpdateToCache, save: {0}", rel_pathname);

				string fname = Path.Combine (_asset_path, info.rel_pathname);
				CheckDirectory (fname);
				try {
					File.WriteAllBytes (fname, bytes);
				} catch (Exception ex) {
					BaseMM.big_loading.SetErrorTitle(ex.Message);
					UpdateToCache_Error = string.Format ("WriteAllBytes failed. rel_pathname:{0} msg:{1}", rel_pathname, ex.Message);
					if (ex is IOException) {
						IOExceptionError = ex.Message;
					}
					return false;
				}

				// 移到完整列表中. The maps take the entry as InitCache reads it back after a restart;
				// the shared entry keeps its server basepath for a later download.
				var line = FileListUtils.FormatLine(info.rel_pathname, info.version_str, info.size);
				var local = FileListUtils.ParseFilelist ("file:///" + _asset_path, line) [rel_pathname];
				local.valid = true;
				info.lost_type = LostType.None;
				_losted_map.Remove (rel_pathname);
				_cached_map [rel_pathname] = local;
				_local_filelist[rel_pathname] = local;

				// 统计文件列表
				fname = GetLocalFilelistName ();
				File.AppendAllText(fname, line);
			}

			return true;
		}

		public static void InvalidCache(FileInfo info)
		{
			string fname = GetLocalFilelistName ();
			// Appends a line with version "0" and size 0 for the path. Neither map changes.
			var line = FileListUtils.FormatLine(info.rel_pathname, "0", 0);
			File.AppendAllText (fname, line);
		}

		// 上报损失的文件（比如：文件不存在了），需要临时下载用
		public static bool ReportCacheError(FileInfo info)
		{
			// Only cached entries move. The info passed in, rather than the stored one, goes into
			// the lost map so it can be downloaded again.
			if (_cached_map.ContainsKey(info.rel_pathname)) {
				_cached_map.Remove (info.rel_pathname);
				_losted_map.Add (info.rel_pathname, info);
				return true;
			}

			return false;
		}

		public static void CheckDirectory(string pathname)
		{
			string dir = Path.GetDirectoryName (pathname);
			if (!Directory.Exists (dir))
				Directory.CreateDirectory (dir);
		}

		/// <summary>
		/// Classifies every lost entry and returns only the loadable ones. Entries outside the
		/// wanted preview version, or with res_ver above the limit, are left out. A res_ver of 0
		/// becomes uint.MaxValue, so the version check then excludes nothing. For example, a limit
		/// of 5 and an entry at 7 gives ResVer, and that entry is not returned. When set_lost_type
		/// is true, each entry also keeps its reason.
		/// </summary>
		public static List<FileInfo> GetLostedFiles(uint res_ver, int want_pv, bool set_lost_type)
		{
			if (res_ver == 0) // 调试时，其值为0
				res_ver = uint.MaxValue;

			List<FileInfo> list = new List<FileInfo> ();
			foreach (var info in _losted_map.Values) {
				// 检查预览版号
				LostType lost_type;
				string lost_msg;
				if (BaseApp.IsOutOfPreview (want_pv, info.pv)) {
					lost_type = LostType.PreviewVer;
					lost_msg = string.Format ("预览版号不匹配, 期望:{0}, 资源:{1}", want_pv, info.pv);
				} else if (info.res_ver > res_ver) {
					lost_type = LostType.ResVer;
					lost_msg = string.Format ("策划版号不匹配, 期望:{0}, 资源:{1}", res_ver, info.res_ver);
				}
				else {
					lost_type = LostType.NotLoad;
					lost_msg = "未加载";
				}
				
				if (set_lost_type) {
					info.lost_type = lost_type;
					info.lost_msg = lost_msg;
				}
				if (lost_type == LostType.NotLoad) {
					list.Add (info);
				}
			}
			return list;
		}

		public static bool IsCached(string rel_pathname)
		{
			return _cached_map.ContainsKey (rel_pathname);
		}

		public static bool IsLosted(string rel_pathname)
		{
			return _losted_map.ContainsKey (rel_pathname);
		}

		public static string DumpLost()
		{
			StringBuilder sb = new StringBuilder ();
			sb.AppendLine ("DumpLost:");
			foreach (var kv in _losted_map) {
				sb.AppendLine(kv.Value.ToString());
			}
			return sb.ToString();
		}

		public static int GetLostNum()
		{
			return _losted_map.Count;
		}

		public static int GetCachedNum()
		{
			return _cached_map.Count;
		}

		public static string GetLocalFilelistName()
		{
			// Needs _asset_path to have been set already through GetAssetPath.
			return Path.Combine (_asset_path, "filelist.txt");
		}

	}
}
