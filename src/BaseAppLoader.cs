/*
 * Runs the client's startup resource pipeline as coroutines. InitCache first seeds the cache from
 * a filelist bundled under streaming assets. UpdateShareAssets then fetches and parses the shared
 * filelist, loads the font, downloads missing files through CheckLostRes and parses the shared
 * data. UpdatePrivateAssets does the same for one per-server directory, and that directory stays
 * fixed for the rest of the session. Results pass between coroutines through static fields, such
 * as _loaded_filelist, _filelist_error and CheckResHasError, so each caller reads them right after
 * its Task.Call returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using resource;
using UnityEngine;

public static class BaseAppLoader
{
	/// <summary>
	/// Version info for the shared directory, copied from AppLoader in UpdateShareAssets.
	/// </summary>
	public static RemoteIniFile remote_version_info1;
	/// <summary>
	/// Version info for the private directory, replaced on each UpdatePrivateAssets call that
	/// reaches the remote load.
	/// </summary>
	public static RemoteIniFile remote_version_info2;
	/// <summary>
	/// Text of the last filelist LoadFileList obtained, or null after a failed load; reset at the
	/// start of every LoadFileList.
	/// </summary>
	private static string _loaded_filelist;
	private static string _filelist_error;
	/// <summary>
	/// Created on the first LoadAndParseDatas call and reused by all later calls.
	/// </summary>
	private static ParseDataThread _parse_thread;
	/// <summary>
	/// Keeps the font download item referenced once InitFont has been given its font.
	/// </summary>
	private static resource.DownloadItem _font_www;
	private static global::Task _preload_create_res;
	private static PVLoadPanel _pv_load_panel;

	private static string GetLocalAssetsPath()
	{
		// Builds the URL of the bundled local_assets folder; the result always ends with a slash
		// so file names can be appended directly.
		string text = System.IO.Path.Combine(Application.streamingAssetsPath, "local_assets/");
		if (!text.Contains("://"))
		{
			text = "file:///" + text;
		}
		return text;
	}

	/// <summary>
	/// Resets the stored version for this directory's filelist to "0". The next LoadFileList then
	/// sees a mismatch and downloads the list again unless the remote version is also "0".
	/// </summary>
	private static void SetFileListDirty(string type)
	{
		string filename = resource.FileList.Filename;
		string key = type + "-" + filename;
		global::LocalIniFile local_vi = global::AppLoader.local_version_info;
		local_vi.SetFlistVer(key, "0");
	}

	/// <summary>
	/// Returns the filelist text, decompressing it only when it does not look like plain text.
	/// </summary>
	private static string DecompressFilelist(WWWLoaderEx loader)
	{
		byte[] bytes = loader.Bytes;
		bool is_compressed = false;
		// Only the first 1024 bytes, or fewer for a short file, are sampled. An empty array is
		// treated as text and becomes an empty string.
		int count = Mathf.Min(1024, bytes.Length);
		for (int i = 0; i < count; i++)
		{
			byte b = bytes[i];
			// CR and LF are allowed. Any other byte outside printable ASCII 32 to 126, including
			// tab or a UTF-8 lead byte, marks the data as compressed.
			if (b != 13 && b != 10)
			{
				if (b < 32 || b > 126)
				{
					is_compressed = true;
					break;
				}
			}
		}
		if (is_compressed)
		{
			bytes = ZipUtils.Decompress2(bytes);
		}
		return System.Text.Encoding.UTF8.GetString(bytes);
	}

	/// <summary>
	/// Receives the marker queued last by LoadAndParseDatas; data is always null there, and only
	/// the state name is recorded.
	/// </summary>
	private static void _SetParseState(string name, byte[] data)
	{
		LoadDataState.SetLoaded(name);
	}

	/// <summary>
	/// Requires _share_filelist to be set by a successful UpdateShareAssets parse; while it is
	/// still null the call throws a NullReferenceException.
	/// </summary>
	private static List<string> GetShareDataNames()
	{
		List<string> list = new List<string>();
		resource.FileList fileList = BaseAppLoader._share_filelist;
		foreach (resource.FileInfo info in fileList.FindFiles("share_data/"))
		{
			if (info.rel_pathname.StartsWith("share_data/lang/"))
			{
				// Language files whose path contains local_lang are skipped, so only the other
				// lang files are loaded here.
				if (info.rel_pathname.Contains("local_lang"))
				{
					continue;
				}
				list.Add(info.rel_pathname);
			}
			else if (info.rel_pathname.StartsWith("share_data/ui/"))
			{
				list.Add(info.rel_pathname);
			}
		}
		// These three asset bundles are always added, whatever the filelist contains;
		// ParseShareAsset handles them by base name.
		list.Add("anim_clip_config.ab");
		list.Add("packs/shaders.sdr");
		list.Add("packs/share_texs.ab");
		return list;
	}

	private static void ParseShareData(string rel_pathname, byte[] data)
	{
		// Every non-bundle share file is expected to be compressed and is decoded as UTF-8 before
		// dispatch by path prefix.
		string text = ZipUtils.Decompress2(data, System.Text.Encoding.UTF8);
		if (rel_pathname.StartsWith("share_data/lang/base_ui"))
		{
			Dictionary<string, string> kvps = global::TextParser.ParseIni(text, null, '=', false);
			mygui2.UIResPool.AddLang(kvps);
		}
		else if (rel_pathname.StartsWith("share_data/lang/base_lang"))
		{
			global::Lang.LoadString(text);
		}
		else
		{
			// Any path without a base_ui or base_lang prefix is only logged, and its content is
			// dropped.
			global::Log.LogError("ParseShareData, unknown:{0}", new object[]
			{
				rel_pathname
			});
		}
	}

	private static void ParseShareAsset(resource.DownloadItem item)
	{
		string baseName;
		// Dispatches on the bundle's base name. A null name, or a name other than the three fixed
		// bundles, is silently ignored.
		if ((baseName = item.BaseName) != null)
		{
			if (baseName == "anim_clip_config")
			{
				string text = (item.MainObj as TextAsset).text;
				Dictionary<string, string> kvps = global::TextParser.ParseIni(text, null, '=', false);
				global::AnimClipConfig.ParseAnimTimeInfo(kvps);
				return;
			}
			if (baseName == "shaders")
			{
				resource.ShaderManager.AddShaders(item);
				return;
			}
			if (baseName == "share_texs")
			{
				resource.BundleManager.AddShareTexs(item);
				return;
			}
		}
	}

	public static bool use_new_filelist = false;
	internal static bool InitSharedAssetsOK { get; private set; }
	public static bool InitPrivateAssetsOK { get; private set; }
	public static bool IsNeedRestart { get; private set; }
	/// <summary>
	/// Set from Config.ShareAssetPath in UpdateShareAssets; UpdatePrivateAssets compares against it
	/// to skip a duplicate load.
	/// </summary>
	public static string share_dir = null;
	/// <summary>
	/// Pinned by the first UpdatePrivateAssets call that starts a load; a later call with a
	/// different directory asks for a restart.
	/// </summary>
	public static string private_dir = null;
	/// <summary>
	/// Once the player accepts the mobile-data prompt, this static flag stops CheckLostRes asking
	/// again for the rest of the process.
	/// </summary>
	private static bool has_confirm_update_res = false;
	private static resource.FileList _share_filelist = null;
	/// <summary>
	/// Filelist version of the private directory that loaded without error; a later call compares
	/// the remote version against it.
	/// </summary>
	private static string _private_filelist_version_num = null;
	public static bool CheckResHasError = false;

	/// <summary>
	/// Seeds the cache from the bundled filelist and, on the first run of a new app version, stores
	/// a texture quality derived from which list was found.
	/// </summary>
	internal static IEnumerator InitCache()
	{
		string local_version = BuilderConfig.local_version;
		string base_path = BaseAppLoader.GetLocalAssetsPath();
		global::Log.LogGameState("InitCache, local_version:{0}, basepath:{1}", new object[]
		{
			local_version,
			base_path
		});
		int tex_quality = 0;
		Dictionary<string, resource.FileInfo> filelist = null;
		string filename = resource.FileList.GetFilename(1);
		string filename2 = resource.FileList.GetFilename(2);
		string filename3 = "filelist.txt";
		List<string> names = new List<string>();
		names.Add(filename);
		names.Add(filename2);
		if (!names.Contains(filename3))
		{
			names.Add(filename3);
		}
		// Only the first two names are tried, in order. The first one that exists and reads to
		// non-null bytes ends the loop, even if it parses to no entries.
		for (int i = 0; i < 2; i++)
		{
			string fname = names[i];
			string url = base_path + fname;
			if (resource.FileManager.IsFileExist(url, fname))
			{
				byte[] bytes = resource.FileManager.ReadAllBytes(url, fname, false);
				global::Log.LogGameState("try-load, fname:{0}, url:{1}, bytes:{2}", new object[]
				{
					fname,
					url,
					(bytes == null) ? 0 : bytes.Length
				});
				if (bytes != null)
				{
					string content = System.Text.Encoding.UTF8.GetString(bytes);
					filelist = resource.FileListUtils.ParseFilelist(base_path, content, null);
					if (filelist.Count == 0)
					{
						global::Log.LogError("load local filelist, empty! fname:{0}", new object[]
						{
							fname
						});
					}
					else
					{
						// The list index picks the quality: a hit on the first name gives 1 and a
						// hit on the second gives 2. An empty parse leaves it at 0.
						if (i < 2)
						{
							tex_quality = i + 1;
						}
						global::Log.LogGameState("load local filelist, fname:{0}, count:{1}, tex_quality:{2}", new object[]
						{
							fname,
							filelist.Count,
							tex_quality
						});
					}
					break;
				}
			}
		}
		bool is_new_app_ver = false;
		if (filelist != null)
		{
			string key = "full_app_ver";
			// The stored app version differs on a fresh install or after an upgrade. The new
			// version is saved at once, so this block runs once per app version.
			string saved_version = MyPlayerPrefs.GetString(key, null);
			if (saved_version != local_version)
			{
				global::Log.LogGameState("init full app", new object[0]);
				is_new_app_ver = true;
				MyPlayerPrefs.SetString(key, local_version);
				global::Log.LogGameState("init full app done", new object[0]);
			}
		}
		// Quality is written to config only on that first run and only when a non-empty list was
		// found, so a quality chosen later by the user is not overwritten.
		if (is_new_app_ver && tex_quality != 0)
		{
			global::App.config.tex_quality = tex_quality;
			global::App.config.SaveConfig();
		}
		resource.CacheManager.InitCache();
		if (filelist != null)
		{
			resource.CacheManager.SetExtraFilelist(filelist);
		}
		global::Log.LogGameState("InitCache, done!", new object[0]);
		yield break;
	}

	/// <summary>
	/// Gets one directory's filelist text, from the local copy when its stored version matches the
	/// remote one, otherwise by download. The result is left in _loaded_filelist, or
	/// _filelist_error on failure.
	/// </summary>
	private static IEnumerator LoadFileList(RemoteIniFile remote_vi, string dir_name, bool raise_error)
	{
		BaseAppLoader._loaded_filelist = null;
		BaseAppLoader._filelist_error = null;
		string filename = resource.FileList.Filename;
		global::LocalIniFile local_vi = global::AppLoader.local_version_info;
		// The same key names both the cached file under the asset path and the version entry in
		// the local version info.
		string key = dir_name + "-" + filename;
		string pathname = System.IO.Path.Combine(resource.CacheManager.GetAssetPath(), key);
		string flist_ver = remote_vi.GetFlistVer();
		string local_version = local_vi.GetFlistVer(key);
		// 编辑器模式强制重新下载 filelist
		if (Application.isEditor)
		{
			global::Log.LogGameState("编辑器模式, 重新下载 filelist", new object[0]);
			local_version = null;
		}
		global::Log.LogInfo("LoadFileList, dir:{0}, fname:{1}, local_version:{2}, remote_version:{3}", new object[]
		{
			dir_name,
			filename,
			local_version,
			flist_ver
		});
		string text;
		// The local copy is reused only when the file exists, a stored version exists and it
		// equals the remote version. Any other case downloads again.
		if (System.IO.File.Exists(pathname) && local_version != null && local_version == flist_ver)
		{
			global::Log.LogInfo("Load local filelist, pathname:{0}", new object[]
			{
				pathname
			});
			text = System.IO.File.ReadAllText(pathname);
		}
		else
		{
			string url = Config.PrivateAssetbundlesUrl(dir_name);
			string versionedUrl = WWWLoaderEx.GetVersionedUrl(url, filename, flist_ver);
			string ip = BaseApp.GetPlatform_ResIp();
			global::Log.LogInfo("Load remote filelist, url:{0}", new object[]
			{
				versionedUrl
			});
			WWWLoaderEx loader = new WWWLoaderEx(versionedUrl, 0, ip);
			while (!loader.IsDone)
			{
				yield return null;
			}
			// On failure the loader's detail text is kept for the caller, and _loaded_filelist
			// stays null. The log line is written only when raise_error is set.
			if (loader.HasError)
			{
				if (raise_error)
				{
					global::Log.LogError("Can not load filelist, url:{0}, error:{1}", new object[]
					{
						versionedUrl,
						loader.Error
					});
				}
				BaseAppLoader._filelist_error = loader.DetailError;
				loader.Dispose();
				yield break;
			}
			global::Log.LogInfo("Load complete, save filelist & version, pathname:{0}", new object[]
			{
				pathname
			});
			text = BaseAppLoader.DecompressFilelist(loader);
			loader.Dispose();
			// The file is written before its version is recorded. An interrupted write therefore
			// never leaves a matching version pointing at a partial file.
			System.IO.File.WriteAllText(pathname, text);
			local_vi.SetFlistVer(key, flist_ver);
		}
		BaseAppLoader._loaded_filelist = text;
		yield break;
	}

	/// <summary>
	/// Downloads every named item and routes each one as it loads. Asset bundles are parsed by
	/// parse_asset on the callback, and other files are queued to the parse thread with parse_data.
	/// </summary>
	public static IEnumerator LoadAndParseDatas(List<string> names, ParseDataHandler parse_data, ParseAssetHandler parse_asset, string state)
	{
		global::Log.LogGameState("LoadAndParseDatas, state:{0}, names:{1}", new object[]
		{
			state,
			global::StringUtils.FormatList<string>(names)
		});
		if (BaseAppLoader._parse_thread == null)
		{
			BaseAppLoader._parse_thread = new ParseDataThread();
		}
		resource.ItemLoadedCallback onLoaded = delegate(resource.DownloadItem item)
		{
			if (item.IsAssetBundle)
			{
				global::Log.LogGameState("parse item:" + item.BaseName, new object[0]);
				parse_asset(item);
			}
			else
			{
				BaseAppLoader._parse_thread.Add(item.RelPathname, item.Bytes, parse_data);
			}
		};
		List<resource.DownloadItem> items = new List<resource.DownloadItem>();
		foreach (string text in names)
		{
			resource.DownloadItem download = resource.DownloadManager.GetDownload(text, true);
			download.SetCallback(onLoaded);
			items.Add(download);
		}
		// Polls with a 100 value each pass until every download reports done.
		while (!DownloadHelper.IsAllDone(items))
		{
			yield return 100;
		}
		// Queued after all item parses, so the state name is marked loaded by _SetParseState only
		// when the thread reaches this entry.
		BaseAppLoader._parse_thread.Add(state, null, new ParseDataHandler(BaseAppLoader._SetParseState));
		yield break;
	}

	/// <summary>
	/// Gets the files missing for the wanted resource and preview versions into the cache, with a
	/// progress display. It sets CheckResHasError when the player declines or when loading fails.
	/// </summary>
	private static IEnumerator CheckLostRes(string res_ver, uint res_ver2)
	{
		BaseAppLoader.CheckResHasError = false;
		BaseMM.report.ReportPhase(GamePhase.Check_Lost_Res, null);
		// 预览版本
		int want_pv = BaseApp.PreviewVersion;
		global::Log.LogInfo("CheckLostRes, res_ver:{0}=>{1}, want_pv:{2}", new object[]
		{
			res_ver,
			res_ver2,
			want_pv
		});
		List<FileInfo> lostfiles = global::resource.CacheManager.GetLostedFiles(res_ver2, want_pv, true);
		resource.CacheLoader cache_loader = new resource.CacheLoader();
		cache_loader.Init(lostfiles);
		// The size prompt appears only outside the editor, on a non-WIFI connection, and only if
		// the player has not confirmed before.
		if (!Application.isEditor && App.sdk.GetNetType() != NetType.WIFI && !BaseAppLoader.has_confirm_update_res)
		{
			float size_m = cache_loader.GetTotal() / 1024f / 1024f;
			// Tiny totals skip the prompt. The 0.001 MB threshold is about 1049 bytes, and 2621440
			// bytes would show as "2.5M".
			if (size_m >= 0.001f)
			{
				string szTmp = string.Format("{0:0.###}M", size_m);
				string text = LocalLang.GetLang("txt_update_res", szTmp);
				SimpleAlert alert = SimpleAlert.Show(text, LocalLang.GetLang("btn_cancel"), LocalLang.GetLang("btn_ok"));
				while (alert.IsShow)
				{
					yield return null;
				}
				// Any result other than 2 counts as declining: the error flag is set and the
				// application quits.
				if (alert.Result != 2)
				{
					BaseAppLoader.CheckResHasError = true;
					Application.Quit();
					yield break;
				}
				BaseAppLoader.has_confirm_update_res = true;
			}
		}
		Task.Run(cache_loader.Load2Cache());
		// In the editor, an extra alert lets the developer skip the rest of the download; the
		// alert is hidden when the task leaves.
		if (Application.isEditor)
		{
			SimpleAlert alert_strip = SimpleAlert.Show(LocalLang.GetLang("stat_check_res_update"), "Enter Game", delegate()
			{
				cache_loader.Skip();
			});
			Task.SetLeave(new Action(alert_strip.Hide));
		}
		ProgressFormater prog_fmt;
		if ((prog_fmt = BaseAppLoader._progress_formater) == null)
		{
			prog_fmt = (BaseAppLoader._progress_formater = new ProgressFormater(BaseAppLoader.FormatProgress));
		}
		global::BaseMM.big_loading.SetProgress(cache_loader, prog_fmt);
		// Errors reported while loading are shown on the loading screen at once, but the loop
		// still waits until the loader is done.
		while (!cache_loader.IsDone)
		{
			yield return null;
			if (cache_loader.HasError)
			{
				global::BaseMM.big_loading.SetErrorTitle(cache_loader.LastError);
				BaseAppLoader.CheckResHasError = true;
			}
		}
		if (cache_loader.HasError)
		{
			global::BaseMM.big_loading.SetErrorTitle(cache_loader.LastError);
			BaseAppLoader.CheckResHasError = true;
			// With an IO error recorded by the cache manager, the quit panel is shown and this
			// coroutine never finishes, so its caller never moves past this step.
			if (resource.CacheManager.IOExceptionError != null)
			{
				global::BaseLoader.QuitGamePanel panel = new global::BaseLoader.QuitGamePanel();
				string io_error = resource.CacheManager.IOExceptionError;
				panel.Show("Error:" + io_error, false);
				while (true)
				{
					yield return null;
				}
			}
		}
		bool ok = !BaseAppLoader.CheckResHasError;
		BaseMM.report.ReportPhase(GamePhase.Check_Lost_Res, "is_ok:" + ok);
		global::BaseMM.big_loading.SetProgress(null, null);
		global::Log.LogGameState("CheckLostRes Done, size:{0:N0}, max:{1:N0}", new object[]
		{
			Caching.spaceOccupied,
			Caching.maximumAvailableDiskSpace
		});
		yield break;
	}

	/// <summary>
	/// Loads the shared filelist, registers it, loads the font, brings missing files into the cache
	/// and parses the shared data. InitSharedAssetsOK becomes true only when every step succeeds.
	/// </summary>
	internal static IEnumerator UpdateShareAssets(string res_ver)
	{
		uint res_ver2 = resource.FileListUtils.ParseVer(res_ver);
		// 预览版本
		int want_pv = BaseApp.PreviewVersion;
		global::Log.LogInfo("UpdateShareAssets, res_ver:{0}=>{1}, pv:{2}", new object[]
		{
			res_ver,
			res_ver2,
			want_pv
		});
		BaseAppLoader.InitSharedAssetsOK = false;
		BaseAppLoader.use_new_filelist = false;
		if (!BaseAppLoader.use_new_filelist)
		{
			BaseAppLoader.share_dir = global::Config.ShareAssetPath;
			BaseAppLoader.remote_version_info1 = global::AppLoader.remote_version_info1;
		}
		global::Log.LogInfo("use_new_filelist:{0}, share_dir:{1}", new object[]
		{
			BaseAppLoader.use_new_filelist,
			BaseAppLoader.share_dir
		});
		global::BaseMM.big_loading.SetLoadingTitle(global::LocalLang.GetLang("stat_load_filelist"));
		yield return global::Task.Call(BaseAppLoader.LoadFileList(BaseAppLoader.remote_version_info1, BaseAppLoader.share_dir, true));
		if (BaseAppLoader._loaded_filelist == null)
		{
			global::BaseMM.big_loading.SetErrorTitle("File list loading failed! " + BaseAppLoader._filelist_error);
		}
		else
		{
			global::Log.LogInfo("parse filelist, share_dir:{0}", new object[]
			{
				BaseAppLoader.share_dir
			});
			resource.FileList _sharelist = new resource.FileList();
			string filelist_prefix = "data/";
			// Entries are parsed with the "data/" prefix unless the test flag or the new filelist
			// mode is on, in which case no prefix is passed.
			if (App.is_test_169 || BaseAppLoader.use_new_filelist)
			{
				filelist_prefix = null;
			}
			string url = global::Config.PrivateAssetbundlesUrl(BaseAppLoader.share_dir);
			yield return global::Task.Call(_sharelist.Parse(url, BaseAppLoader._loaded_filelist, filelist_prefix));
			global::Log.LogInfo("ParseFileList, share_dir:{0}, has_eror:{1}, count:{2}", new object[]
			{
				BaseAppLoader.share_dir,
				_sharelist.HasError,
				_sharelist.Count
			});
			if (_sharelist.HasError || _sharelist.Count == 0)
			{
				global::BaseMM.big_loading.SetErrorTitle(string.Concat(new object[]
				{
					"parse filelist failed! has_error:",
					_sharelist.HasError,
					", count:",
					_sharelist.Count
				}));
				// A failed or empty parse clears the stored version, so the next attempt downloads
				// the list again rather than reusing the cached copy.
				BaseAppLoader.SetFileListDirty("share_res");
			}
			else
			{
				_sharelist.Remove("share_data/plugins/GameBase.dll.gz");
				BaseAppLoader._share_filelist = _sharelist;
				resource.FileManager.SetFilelist(_sharelist, false);
				// Fonts other than BaseApp.font_name are gathered first and removed in a second
				// loop, so the list does not change while FindFiles results are being enumerated.
				List<resource.FileInfo> list = new List<resource.FileInfo>();
				foreach (resource.FileInfo fileInfo in _sharelist.FindFiles("fonts/"))
				{
					if (fileInfo.basename != global::BaseApp.font_name)
					{
						list.Add(fileInfo);
					}
				}
				foreach (resource.FileInfo item in list)
				{
					_sharelist.Remove(item.rel_pathname);
				}
				// The cache list is built after those removals, so only the chosen font is checked
				// and downloaded.
				resource.CacheManager.BuildCacheList(_sharelist.rel_pathname_map);
				BaseApp.StartPlayBackSound();
				if (BaseApp.need_load_font)
				{
					yield return global::Task.Call(BaseAppLoader.LoadFont());
				}
				global::BaseMM.big_loading.SetLoadingTitle(global::LocalLang.GetLang("stat_check_res_update"));
				// Missing files are fetched before the share data is parsed, because
				// GetShareDataNames reads the same share filelist.
				yield return global::Task.Call(BaseAppLoader.CheckLostRes(res_ver, res_ver2));
				if (!BaseAppLoader.CheckResHasError)
				{
					global::BaseMM.big_loading.SetLoadingTitle(global::LocalLang.GetLang("stat_load_share_datas"));
					List<string> names = BaseAppLoader.GetShareDataNames();
					yield return global::Task.Call(BaseAppLoader.LoadAndParseDatas(names, new ParseDataHandler(BaseAppLoader.ParseShareData), new ParseAssetHandler(BaseAppLoader.ParseShareAsset), LoadDataState.ShareAssets));
					BaseAppLoader.InitSharedAssetsOK = true;
				}
			}
		}
		yield break;
	}

	private static IEnumerator LoadFont()
	{
		string item_name = global::BaseApp.font_name + ".ab";
		global::Log.LogGameState("Load font, name:{0}", new object[]
		{
			item_name
		});
		resource.DownloadItem item = resource.DownloadManager.GetDownload(item_name, false);
		while (!item.IsDone)
		{
			yield return null;
		}
		UnityEngine.Font font = item.MainObj as UnityEngine.Font;
		if (font == null)
		{
			global::Log.LogError("Cant load font!", new object[0]);
		}
		else
		{
			global::BaseApp.InitFont(font, true);
			BaseAppLoader._font_www = item;
		}
		yield break;
	}

	/// <summary>
	/// Handles the per-server directory: the first successful call loads it, and later calls only
	/// confirm the directory and version. IsNeedRestart reports that a different directory or
	/// version would need a new session.
	/// </summary>
	internal static IEnumerator UpdatePrivateAssets(string dir_name, string res_ver)
	{
		BaseAppLoader.InitPrivateAssetsOK = false;
		BaseAppLoader.IsNeedRestart = false;
		uint res_ver2 = resource.FileListUtils.ParseVer(res_ver);
		// 预览版本
		int want_pv = BaseApp.PreviewVersion;
		global::BaseMM.big_loading.SetLoadingTitle(Lang.GetString("loading_get_private_filelist"));
		global::Log.LogInfo("UpdatePrivateAssets, dir_name:{0}, res_ver:{1}=>{2}, pv:{3}", new object[]
		{
			dir_name,
			res_ver,
			res_ver2,
			want_pv
		});
		if (BaseAppLoader.private_dir != null)
		{
			if (BaseAppLoader.private_dir != dir_name)
			{
				global::Log.LogError("dir changed! need restart", new object[0]);
				BaseAppLoader.IsNeedRestart = true;
				yield break;
			}
		}
		// A private directory equal to the share directory is already covered by the shared load
		// and is accepted as is.
		if (dir_name == BaseAppLoader.share_dir)
		{
			global::Log.LogInfo("is same dir, pass", new object[0]);
			BaseAppLoader.InitPrivateAssetsOK = true;
		}
		else
		{
			global::RemoteIniFile remote_info = BaseAppLoader.remote_version_info2 = new global::RemoteIniFile();
			Dictionary<string, string> config = global::MM.game_loader.model.platform.config;
			remote_info.Load(dir_name, config);
			string flist_ver = remote_info.GetFlistVer();
			if (BaseAppLoader._private_filelist_version_num != null)
			{
				// Once a version has loaded, a different remote version asks for a restart and the
				// same version is accepted without reloading.
				if (BaseAppLoader._private_filelist_version_num != flist_ver)
				{
					BaseAppLoader.IsNeedRestart = true;
				}
				else
				{
					BaseAppLoader.InitPrivateAssetsOK = true;
				}
			}
			else
			{
				// The directory is pinned before the load, so even a failed attempt fixes it. The
				// version is recorded only on full success, so a retry with the same directory
				// loads again.
				BaseAppLoader.private_dir = dir_name;
				yield return global::Task.Call(BaseAppLoader.LoadFileList(remote_info, dir_name, false));
				if (BaseAppLoader._loaded_filelist != null)
				{
					resource.FileList list = new resource.FileList();
					string url = global::Config.PrivateAssetbundlesUrl(BaseAppLoader.private_dir);
					yield return global::Task.Call(list.Parse(url, BaseAppLoader._loaded_filelist, null));
					global::Log.LogGameState("ParseFileList, private_dir:{0}, has_eror:{1}, count:{2}", new object[]
					{
						BaseAppLoader.private_dir,
						list.HasError,
						list.Count
					});
					if (list.HasError || list.Count == 0)
					{
						global::BaseMM.big_loading.SetErrorTitle(string.Concat(new object[]
						{
							"parse filelist failed! has_error:",
							list.HasError,
							", count:",
							list.Count
						}));
						BaseAppLoader.SetFileListDirty(dir_name);
					}
					else
					{
						int pv = BaseApp.PreviewVersion;
						// Every entry is tagged with the current preview version before the list
						// is registered and the cache list is built.
						list.SetAllPv(pv);
						resource.FileManager.SetFilelist(list, true);
						resource.CacheManager.BuildCacheList(list.rel_pathname_map);
						// Cached assets that are expired are removed before the missing files are
						// checked.
						resource.CacheManager.RemoveExpiredAssets();
						global::BaseMM.big_loading.SetLoadingTitle(Lang.GetString("loading_check_update"));
						yield return global::Task.Call(BaseAppLoader.CheckLostRes(res_ver, res_ver2));
						if (!BaseAppLoader.CheckResHasError)
						{
							BaseAppLoader.InitPrivateAssetsOK = true;
							BaseAppLoader._private_filelist_version_num = flist_ver;
						}
					}
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Waits wait_sec, passed to the task runner as milliseconds, for example 1.5 becomes 1500. It
	/// then requests the scene bundle and polls until it is done or no longer alive.
	/// </summary>
	private static IEnumerator _PreloadCreateRoleScene(float wait_sec)
	{
		int ms = (int)(wait_sec * 1000f);
		yield return ms;
		string area_id = global::BuilderConfig.area_id;
		// Area id cn2 selects the 1101 scene name, and every other area id selects the 101 name.
		string scene_name = (area_id != "cn2") ? "101_xinshoucun" : "1101_xinshoucun";
		resource.SceneBundle2 req = global::resource.BundleManager.GetSceneBundle_Empty(scene_name);
		while (req.Alive && !req.IsDone)
		{
			yield return 100;
		}
		yield break;
	}

	/// <summary>
	/// Shows the single shared preview-load panel and waits until it closes. A call made while the
	/// panel is already showing keeps the existing want_pv and cancelable values and just waits.
	/// </summary>
	public static IEnumerator pv_UpdateRes(int pv, bool cancelable)
	{
		PVLoadPanel panel = BaseAppLoader._pv_load_panel;
		if (panel == null)
			{panel = (BaseAppLoader._pv_load_panel = new PVLoadPanel());}
		if (!panel.IsShow)
		{
			panel.want_pv = pv;
			panel.cancelable = cancelable;
			panel.Show();
		}
		while (panel.IsShow)
		{
			yield return 100;
		}
		yield break;
	}

	/// <summary>
	/// Stops any running preload first, so at most one preload task exists at a time.
	/// </summary>
	public static void PreloadCreateRoleRes(float wait_sec)
	{
		BaseAppLoader.StopLoadCreateRoleRes();
		BaseAppLoader._preload_create_res = new global::Task(true);
		BaseAppLoader._preload_create_res.Start(BaseAppLoader._PreloadCreateRoleScene(wait_sec));
	}

	public static void StopLoadCreateRoleRes()
	{
		if (BaseAppLoader._preload_create_res != null)
		{
			BaseAppLoader._preload_create_res.Stop();
			BaseAppLoader._preload_create_res = null;
		}
	}

	/// <summary>
	/// True only for asset bundles whose base name starts with ui_, so "ui_main" with ".ab"
	/// qualifies but ".txt" does not.
	/// </summary>
	public static bool pv_NeedLoad(resource.FileInfo info)
	{
		return info.basename.StartsWith("ui_") && info.ext == ".ab";
	}

	/// <summary>
	/// Delegate created on the first CheckLostRes call and reused afterwards.
	/// </summary>
	private static ProgressFormater _progress_formater;
	/// <summary>
	/// Turns byte counts into megabytes and a percentage. With cur 5242880 and max 10485760 the
	/// result is "5.00/10.00M (50.00%)", and app store builds show only "(50.00%)".
	/// </summary>
	private static string FormatProgress(float cur, float max)
	{
		cur = cur / 1024f / 1024f;
		max = max / 1024f / 1024f;
		// A max of zero gives a NaN or infinite float percentage rather than an exception.
		float percent = cur * 100f / max;
		if (BuilderConfig.is_app_store)
		{
			return string.Format("({0:N2}%)", percent);
		}
		else
		{
			if (BuilderConfig.lang_id == "cn1")
			{
				return string.Format("{0:N2}/{1:N2}兆 ({2:N2}%)", cur, max, percent);
			}
			else
			{
				return string.Format("{0:N2}/{1:N2}M ({2:N2}%)", cur, max, percent);
			}
		}
	}
}
