/*
 * Downloads the lost files into the cache, up to ten at a time, and reports progress through
 * IProgress. Init counts the files and bytes to fetch. Load2Cache is a coroutine that, once per
 * frame, fills free slots from the list and hands finished bytes to CacheManager.UpdateToCache. It
 * sums finished and in-flight bytes as progress. It ends when no slot is busy and the list is
 * exhausted, or when Skip has been called.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace resource
{
	internal class CacheLoader : IProgress {
		class LoadInfo
		{
			public WWWLoaderEx loader;
			public FileInfo file_info;
		}

		private List<FileInfo> _lost_list;
		private int _lost_num;
		private int _lost_size;

		private int _loaded_num;
		private int _loaded_size;

		/// <summary>
		/// Holds only the most recent error; each new error overwrites the previous one.
		/// </summary>
		private string _last_error;

		private bool _is_done;
		private bool _skip;

		public void Skip()
		{
			_skip = true;
		}

		public float GetLoaded()
		{
			return _loaded_size;
		}
		public float GetTotal()
		{
			return _lost_size;
		}
		public bool IsDone {
			get{return _is_done;}
		}
		public bool HasError {
			get{ return !string.IsNullOrEmpty(_last_error);}
		}
		public string LastError {
			get{ return _last_error;}
		}

		/// <summary>
		/// Must run before Load2Cache, because GetTotal and the progress reports use these totals.
		/// </summary>
		public void Init(List<FileInfo> lost_list)
		{
			_lost_list = lost_list;
			_lost_num = 0;
			_lost_size = 0;
			foreach (var info in lost_list) {
				// 先计数
				++_lost_num;
				_lost_size += info.size;
			}
		}

		public IEnumerator Load2Cache()
		{
			Log.LogInfo ("Load2Cache, lost_num:{0}, lost_size:{1:N0}", _lost_num, _lost_size);

			_loaded_num = 0;
			_loaded_size = 0;
			_last_error = null;

			// The callback passed to Task.SetLeave is the only place that sets _is_done.
			Task.SetLeave (() => {
				_is_done = true;
				Log.LogInfo("Load2Cache, done");
			});

			int idx = 0;
			// Returns the next entry that still needs downloading and advances idx, which is
			// shared across calls. Entries not served over http, or no longer lost, are marked
			// cached as it passes them. Returns null once the list is exhausted or after any IO
			// write error, so no new download starts.
			Func<FileInfo> FileIter = delegate {
				if (CacheManager.IOExceptionError != null) // 写入失败
					return null;

				while(idx < _lost_num) {
					var fi = _lost_list [idx++];
					if(fi.basepath.StartsWith("http") && CacheManager.IsLosted(fi.rel_pathname)) {
						return fi;
					} else {
						CacheManager.MarkAsCached(fi);
					}
				}
				return null;
			};

			// done_size counts each finished file whether it succeeded or not, so progress can
			// reach the total even when there are errors.
			int done_size = 0;
			int max_num = 10;
			var infos = new LoadInfo[max_num];

			float next_post_phase = 0;
			float start_time = UnityEngine.Time.time;
			string serverIp = BaseApp.GetPlatform_ResIp();
			// Only the first three errors are reported; all errors are still logged.
			int report_error_num = 3;
			for(; !_skip; ) {
				int loading_size = 0;
				bool has_working = false;
				int debug_wait_num = 0;

				for (int i = 0; i < max_num; ++i) {
					var info_i = infos [i];
					// 创建它们
					if (info_i == null) {
						var info = FileIter();

						if(info != null) {
							var url = info.GetDownloadUrl();
							info_i = new LoadInfo();
							info_i.loader = new WWWLoaderEx(url, info.size, serverIp);
							info_i.file_info = info;

							infos [i] = info_i;
						}
					}

					if(info_i == null) {
						continue;
					}
					var loader = info_i.loader;
					var info2 = info_i.file_info;

					has_working = true;

					// A finished slot is refilled on the next pass. A failed download never
					// reaches UpdateToCache, so its entry stays in the lost map.
					if (loader.IsDone) {
						// 写入文件中
						_loaded_num++;
						done_size += info2.size;

						if (loader.HasError) {
							_last_error = loader.DetailError;
							if(report_error_num-- > 0) {
								BaseMM.report.ReportPhase(GamePhase.Check_Lost_Res, "error: " + _last_error);
							}
							Log.LogError ("LoadUpdate error, error:{0}", _last_error);
						} else {
							// 验证文件完整性、写入文件
							bool ret = CacheManager.UpdateToCache (info2.rel_pathname, loader.Bytes);
							if (!ret) {
								_last_error = "UpdateToCache failed:" + CacheManager.UpdateToCache_Error;
								if(report_error_num-- > 0) {
									BaseMM.report.ReportPhase(GamePhase.Check_Lost_Res, "error: " + _last_error);
								}
							}
						}

						loader.Dispose();
						infos [i] = null;
					} else {
						// For example, finished files of 100 and 300 bytes plus 50 bytes received
						// by an active loader give a _loaded_size of 450.
						loading_size += (int)loader.GetLoaded();
						debug_wait_num++;
					}
				}

				_loaded_size = done_size + loading_size;

				float now_time = UnityEngine.Time.time;
				// next_post_phase starts at 0, so the first pass reports immediately and later
				// ones follow every 30 seconds of game time.
				if(now_time > next_post_phase) {
					next_post_phase = now_time + 30;
					string state = string.Format("time:{0}, num:{1}/{2}, size:{3}/{4}", 
					                             now_time - start_time,
					                             _loaded_num, _lost_num,
					                             _loaded_size, _lost_size);
					Log.LogInfo("Load2Cache, {0}", state);
					BaseMM.report.ReportPhase(GamePhase.Check_Lost_Res, "state: " + state);
				}

				// has_working is false only when every slot is empty and FileIter had nothing left
				// to hand out.
				if(!has_working)
					break;
				yield return null;
			}
			// After Skip, the loaders still busy in the slots are let go.
			foreach (var info_i in infos) {
				if (info_i != null)
					info_i.loader.Dispose();
			}
			yield break;
		}
	}
}
