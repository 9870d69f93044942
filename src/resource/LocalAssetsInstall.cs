/*
 * Reports install progress through IProgress. Install resets the counters with a total of 1 so a
 * progress bar appears at once. _Install_Ios clears the cache and copies each listed file found
 * under streamingAssets/local_assets into the asset directory. It then writes a filelist.txt that
 * names only the files it copied.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace resource
{
	internal class LocalAssetsInstall : IProgress {
		private int _total;
		private int _current;
		private bool _done;

		public bool InstallOk {
			get {
				// 拷贝基础资源完成
				return _done;
			}
		}

		private void SaveFileList(string text)
		{
			string filelist = CacheManager.GetLocalFilelistName ();
			File.WriteAllText (filelist, text);
		}

		public float GetLoaded()
		{
			return _current;
		}
		
		public float GetTotal()
		{
			return _total;
		}

		//---------------------------------------

		public IEnumerator Install(Dictionary<string, FileInfo> flist_data)
		{
			Log.LogGameState ("LocalAssetsInstall.Install");
			_current = 0;
			_total = 1; // 优先提示有进度条

			yield break;
		}

		private IEnumerator _Install_Ios(Dictionary<string, FileInfo> flist_data)
		{
			_current = 0;
			_total = flist_data.Count;
			Log.LogGameState ("_Install_Ios, total:{0}", _total);

			// ClearCache also drops CacheManager's maps, so InitCache has to run again after this.
			CacheManager.ClearCache ();

			StringBuilder sForApp = new StringBuilder ();
			string path = "";
			string tar_root = Application.streamingAssetsPath + "/local_assets/";
			string root = CacheManager.GetAssetPath ();
			using (var enm = flist_data.Values.GetEnumerator ()) {
				while (enm.MoveNext()) {
					var info = enm.Current;
					path = tar_root + info.rel_pathname;
					string path2 = root + info.rel_pathname;
					if (File.Exists (path)) {
						// 登记文件列表，并拷贝本地资源
						sForApp.Append (FileListUtils.FormatLine(info.rel_pathname, info.version_str, info.size));
						CacheManager.CheckDirectory (path2);
						File.Copy (path, path2);
					}
					_current++;
					// Yields once every 100 files so the copying is spread over several frames.
					if(_current % 100 == 0)
						yield return null;
				}
			}

			// 更新 filelist
			SaveFileList (sForApp.ToString ());
			// _done becomes true only after filelist.txt has been written.
			_done = true;
		}

	}

}
