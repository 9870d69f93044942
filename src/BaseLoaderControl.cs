/*
 * Drives client startup and game-server login as coroutines run through Task. _StartBase shows the
 * loading and version UI, reports platform info, initialises the cache, updates shared assets,
 * waits for shared data, shows the optional notices and then starts login. LoginGameServer posts
 * account and device fields to the chosen server, turns the JSON reply into a ServerInfoProxy,
 * resolves its data path and versions from the platform config, stores the result on model and
 * then runs _InitGameServer. That step updates private assets, then loads, creates and starts the
 * GamePlugins.PluginMain plugin. _relogin_game_server holds the last login arguments so error
 * panels can retry.
 */
using mygui2;
using resource;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

// 底层加载器的控制器, 运行时使用
public class BaseLoaderControl : Control
{
	/// <summary>
	/// Holds the account region, server region and server proxy. They are written only after a
	/// login passes every check, and Restart reads them for ChangeChar and Reconnect.
	/// </summary>
	public BaseLoaderModel model;
	/// <summary>
	/// Set just before the plugin starts. Until then Restart accepts only ChangeAccount.
	/// </summary>
	private bool _is_run_plugin = false;
	private bool _has_load_shaders = false;
	private BaseLoader.VersionPanel _ver_panel;
	/// <summary>
	/// Created on first use and reused. Its IsRunning check stops a second login coroutine from
	/// starting while one is in progress.
	/// </summary>
	private Task _login_task = null;
	/// <summary>
	/// Retry callback that captures the last LoginGameServer arguments and is handed to error and
	/// maintenance panels. It is cleared when the plugin is about to start.
	/// </summary>
	private Action _relogin_game_server = null;
	/// <summary>
	/// Created once and then kept, so later logins skip loading and call Start again on the same
	/// instance.
	/// </summary>
	private IGamePlugin _plugin;

	// 开始底层服务
	public void StartBase()
	{
		// A shared-asset failure in the coroutine passes this method back to ShowLoadError as its
		// retry action.
		Task.Run(_StartBase());
	}
	// 显示退出游戏面板
	public void ShowQuitGamePanel()
	{
		// A supported SDK shows its own quit dialog with the localized texts; otherwise a local
		// QuitGamePanel is shown.
		if (App.sdk.IsSupported)
		{
			App.sdk.Quit(LocalLang.GetLang("is_quit_game"), LocalLang.GetLang("btn_cancel"), LocalLang.GetLang("btn_ok"));
		}
		else
		{
			Log.LogGameState("ShowQuitGamePanel");
			var panel = new BaseLoader.QuitGamePanel();
			panel.Show(LocalLang.GetLang("is_quit_game"), true);
		}
	}
	// 重启游戏
	public void Restart(RestartType type, bool is_from_sdk = false)
	{
		// Before the plugin runs, no login has filled model, so only an account change may
		// restart.
		if (!_is_run_plugin && type != RestartType.ChangeAccount)
		{
			Log.LogError("cant Restart!");
			return;
		}

		// Calls that CheckFreq rejects for the "Restart" key with 3000 are dropped silently,
		// before any loading screen or event.
		if (!TimeUtils.CheckFreq("Restart", 3000))
			return;

		Log.LogGameState("Restart, type:{0}, is_from_sdk:{1}", type, is_from_sdk);
		BaseMM.big_loading.ShowBigLoading(Lang.GetString("loading_check_update"));
		BaseApp.FireRestart(type, is_from_sdk);
		BaseMM.report.ReportPhase(GamePhase.Restart, "type=" + type.ToString());

		// ChangeAccount and ChangeServer go back through the full login flow. ChangeChar and
		// Reconnect log straight into the regions stored in model.
		switch (type)
		{
			case RestartType.ChangeAccount:
			case RestartType.ChangeServer:
				BaseApp.StartPlayBackSound();
				StartLogin();
				break;
			case RestartType.ChangeChar:
			case RestartType.Reconnect:
				LoginGameServer(model.account_region, model.server_region);
				break;
			default:
				// Unknown values throw only after the restart event and phase report have already
				// fired.
				throw new Exception("未知的类型:" + type);
		}
	}
	// 开始登录
	void StartLogin()
	{
		Log.LogGameState("StartLogin");
		BaseMM.login.Start();
	}
	// 登录游戏服
	public void LoginGameServer(AccountInfoRegion account, ServerInfoRegion server)
	{
		Log.LogInfo("LoginGameServer");
		// The closure is replaced before the running check, so even a rejected call changes the
		// retry target to the new arguments.
		_relogin_game_server = () =>
		{
			LoginGameServer(account, server);
		};

		if (_login_task == null)
			_login_task = new Task(true);
		if (_login_task.IsRunning)
		{
			Log.LogError("LoginGameServer, is running! cancel.");
			return;
		}
		_login_task.Start(_LoginGameServer(account, server));
	}

	// 显示需要重启游戏
	void ShowNeedRestart()
	{
		Log.LogGameState("ShowNeedRestart");
		var panel = new BaseLoader.QuitGamePanel();
		panel.Show(LocalLang.GetLang("quit_game_relogin"), false);
	}

	// 开始底层服务
	IEnumerator _StartBase()
	{
		Log.LogInfo("_StartBase");
		var plat = MM.game_loader.model.platform;
		BaseMM.big_loading.ShowBigLoading(LocalLang.GetLang("stat_load_start_base"));
		BaseMM.big_loading.ShowHealthGame(true);

		App.DrawBigLoadingEnabled = false;
		_ver_panel = new BaseLoader.VersionPanel();
		_ver_panel.Show();

		// 初始化缓存
		BaseMM.report.InitPlatformReport(plat);
		BaseMM.report.ReportSystemInfo();
		BaseMM.report.ReportPhase(GamePhase.Start_Base);
		KLCrashReport.TryReportCrash();
		var report_sb = new StringBuilder();
		report_sb.AppendFormat("platform:{0}", plat.name);
		report_sb.AppendFormat(", sys_mem:{0}", SystemInfo.systemMemorySize);
		report_sb.AppendFormat(", gph_mem:{0}", SystemInfo.graphicsMemorySize);
		KLCrashReport.AddCustomInfo("base_info", report_sb.ToString(), true);

		BaseMM.quality.SetDefaultQuality();
		// Each yield return Task.Call waits for the nested coroutine to finish before the next
		// step runs.
		yield return Task.Call(BaseAppLoader.InitCache());

		// 更新共享资源
		FileList.SetQuality(App.config.tex_quality);
		BaseMM.report.ReportPhase(GamePhase.Init_Share_Assets);
		yield return Task.Call(BaseAppLoader.UpdateShareAssets("1.02"));
		// On failure, the retry action reruns the whole _StartBase sequence from the start.
		if (!BaseAppLoader.InitSharedAssetsOK)
		{
			BaseMM.report.ReportPhase(GamePhase.Init_Share_Assets, "error");
			AppLoader.ShowLoadError(StartBase);
			yield break;
		}
		BaseMM.big_loading.SetLoadingTitle(LocalLang.GetLang("stat_parse_share_datas"));

		// 等待读取本地化及通用页面
		yield return Task.Call(LoadDataState.WaitData(LoadDataState.ShareAssets));

		// 禁书提示
		if ((BuilderConfig.area_id == "cn" && !BaseApp.IsMajia && BuilderConfig.ly_name != "dravirix") && !BaseApp.isyushi)
		{
			yield return Task.Call(_ShowBanShuNotice());
		}

		// 首次进入显示预约物品
		if (BaseApp.IsKorea)
		{
			yield return Task.Call(_ShowKoreanItem());
		}

		// 显示公告
		BaseMM.notice.initNoticeView();

		// 开始登录
		StartLogin();
		SoundManager.LoadAudioSettings();

		// 预加载和平创建角色
		BaseAppLoader.PreloadCreateRoleRes(0.1f);
	}

	IEnumerator _ShowBanShuNotice()
	{
		MyPanel2 panel;
		// The "dravirix_ios" channel uses its own notice panel. Either panel waits 1500 through
		// the task runner, starts its hide animation, and then waits each frame until it is no
		// longer shown.
		if (BuilderConfig.ly_name == "dravirix_ios")
			panel = new BaseLoader.BanShuNoticeJaltelin();
		else
			panel = new BaseLoader.BanShuNotice();
		panel.Show();
		yield return 1500;
		panel.PlayHide();
		while (panel.IsShow)
		{
			yield return null;
		}
	}

	IEnumerator _ShowKoreanItem()
	{
		var key = "show_korean_item";
		bool has_show = MyPlayerPrefs.GetBoolean(key, false);
		// When _use_last_loc_lang is false, the stored flag is ignored and the panel shows again.
		// The flag is saved only after the panel closes.
		if (!App.config._use_last_loc_lang)
			has_show = false;
		if (!has_show)
		{
			var panel = new BaseLoader.KoreanItemPanel();
			panel.Show();
			while (panel.IsShow)
			{
				yield return null;
			}
			MyPlayerPrefs.SetBoolean(key, true);
		}
	}

	// 登录游戏服
	IEnumerator _LoginGameServer(AccountInfoRegion account, ServerInfoRegion server)
	{
		Log.LogInfo("_LoginGameServer, account:{0}, server:{1}", account.account, server.title);

		// 更新配置
		var plat = MM.game_loader.model.last_platform;
		// Platform data is refreshed when more than 60 seconds have passed since config_time. For
		// example, config_time 100 with realtimeSinceStartup 170 gives dt 70, so the platform is
		// fetched and the version rechecked.
		var dt = Time.realtimeSinceStartup - plat.config_time;
		if (dt > 60)
		{
			BaseMM.big_loading.SetLoadingTitle(LocalLang.GetLang("stat_get_platform_info"));
			yield return Task.Call(MM.game_loader.UpdatePlatform());
			if (MM.game_loader.model.platform == null)
			{
				// A null platform after the update means it failed, and the retry goes through
				// _relogin_game_server.
				BaseApp.ShowLoadError(MM.game_loader.UpdatePlatformError, _relogin_game_server);
				yield break;
			}

			yield return Task.Call(MM.game_loader.CheckVersion1());
			// A version-check error ends the login with only an error title and offers no retry
			// action.
			if (MM.game_loader.CheckVersion1Error != null)
			{
				BaseMM.big_loading.SetErrorTitle(MM.game_loader.CheckVersion1Error);
				yield break;
			}
		}

		BaseMM.big_loading.ShowBigLoading(LocalLang.GetLang("stat_login_game"));
		BaseMM.big_loading.ShowHealthGame(true);
		BaseMM.report.ReportPhase(GamePhase.Login_Game_Server);

		ServerInfoProxy svr_proxy = null;
		Log.LogInfo("login game server, svr_id:{0}, svr_title:{1}, url:{2}, ip:{3}, account:{4} id:{5}",
			server.server_id, server.title, server.login_url, server.login_ip, account.account, server.id);
		BaseMM.big_loading.SetLoadingTitle(Lang.GetString("loading_login_server"));

		// 发送POST消息
		var form = new WWWForm();
		form.AddField("account", account.account);
		form.AddField("region_token", account.region_token);
		form.AddField("os_name", BuilderConfig.os_name);
		form.AddField("ly_name", BuilderConfig.ly_name);
		form.AddField("lang_id", BuilderConfig.lang_id);
		form.AddField("kl_unition_id", BaseMM.login.unionid);
		form.AddField("version", BuilderConfig.local_version);
		form.AddField("systemLanguage", (int)Application.systemLanguage);
		form.AddField("country", App.GetDeviceLocationId());
		form.AddField("language", App.GetDeviceLangId());
		form.AddField("server_id", server.server_id);
		form.AddField("login_url", server.login_url);
		form.AddField("device_name", SystemInfo.deviceName);
		form.AddField("device_model", SystemInfo.deviceModel);
		form.AddField("pack_name", BuilderConfig.app_id_prefix);
		Log.LogInfo("login url:{0}", server.login_url);
		// The loader gets both the login URL and login_ip, and it is polled once per frame until
		// done.
		var loader = new WWWLoaderEx(server.login_url, server.login_ip, form);
		while (!loader.IsDone)
		{
			yield return null;
		}
		if (loader.HasError)
		{
			var msg = string.Format("login game server({0}) failed!", server.title);
			BaseApp.ShowLoadError(msg, _relogin_game_server, loader, GamePhase.Login_Game_Server);
			yield break;
		}

		// 解析消息
		try
		{
			var hash = MiniJSON.JsonDecode(loader.Text) as Hashtable;
			// cn 用pid区分区服, 因靠前审核, 所以特意设置
			if (BuilderConfig.area_id == "cn" || BuilderConfig.area_id == "cn2" || BuilderConfig.area_id == "cn3")
			{
				// For the cn, cn2 and cn3 areas, the reply's pid is forced to 0 before conversion.
				hash["pid"] = 0;
			}
			Log.LogInfo("login resp:{0}", loader.Text);
			svr_proxy = ConvertUtils.ChangeType4Hashtable<ServerInfoProxy>(hash);
			// err_id 404 means maintenance and shows a maintenance panel with a retry instead of
			// the generic error.
			if (svr_proxy.err_id == 404)
			{
				// 维护 
				NetworkStatusPanel.ShowMaintain(svr_proxy.err_msg, _relogin_game_server);
				yield break;
			}

		}
		catch (Exception e)
		{
			// A decode or conversion failure includes the raw response text in the error message.
			var msg = string.Format("login gs failed!, err:{0}, text:{1}", e.Message, loader.Text);
			BaseApp.ShowLoadError(msg, _relogin_game_server, null, GamePhase.Login_Game_Server);
			yield break;
		}

		// 错误处理
		if (svr_proxy.err_id != 0)
		{
			BaseMM.big_loading.SetLoadingTitle(svr_proxy.err_msg);
			AppLoader.ShowLoadError(_relogin_game_server);
			BaseMM.report.ReportPhase(GamePhase.Login_Game_Server, "err4:" + svr_proxy.err_msg);
			yield break;
		}
		Log.LogInfo("_LoginGameServer, ok, server_proxy:{0}", svr_proxy);
		if (App.sdk.IsSupported)
		{
			App.sdk.InitServerId(svr_proxy.voucher_aid.ToString());
		}

		// 解析配置数据
		var map_config = MM.game_loader.model.platform.config;
		// ParseConfig fills data_path, code_ver and res_ver on the proxy from the platform config
		// selected by config_aid. A failure shows an error title without a retry.
		if (!BaseApp.ParseConfig(map_config, svr_proxy.config_aid, out svr_proxy.data_path, out svr_proxy.code_ver, out svr_proxy.res_ver))
		{
			var msg = string.Format("parse version config failed!, cfg_aid:{0}, path:{1}, code_ver:{2}, res_ver:{3}",
				svr_proxy.config_aid, svr_proxy.data_path, svr_proxy.code_ver, svr_proxy.res_ver);
			BaseMM.big_loading.SetErrorTitle(msg);
			yield break;
		}
		Log.LogInfo("ParseConfig, cfg_aid:{0}, version:{1}, data_path:{2}", svr_proxy.config_aid, svr_proxy.code_ver, svr_proxy.data_path);

		// 切换服务器如果需要的资源不一样就重启
		if (model.server_proxy != null && model.server_proxy.data_path != svr_proxy.data_path)
		{
			ShowNeedRestart();
			yield break;
		}

		// 更新完成, 设置数据
		model.account_region = account;
		model.server_region = server;
		model.server_proxy = svr_proxy;

		KLCrashReport.AddCustomInfo("server", string.Format("{0}({1}){2}", server.server_id, server.title, server.id), true);

		// 进入游戏服调度
		yield return Task.Call(_InitGameServer());
	}

	// 进入游戏服务器
	IEnumerator _InitGameServer()
	{
		Log.LogGameState("_InitGameServer");
		var svr_proxy = model.server_proxy;

		// 更新私有资源
		BaseMM.report.ReportPhase(GamePhase.Init_Private_Assets);
		yield return Task.Call(BaseAppLoader.UpdatePrivateAssets(svr_proxy.data_path, svr_proxy.res_ver));
		// IsNeedRestart picks between the restart panel and an ordinary retry.
		if (!BaseAppLoader.InitPrivateAssetsOK)
		{
			if (BaseAppLoader.IsNeedRestart)
			{
				BaseMM.report.ReportPhase(GamePhase.Init_Private_Assets, "err1");
				ShowNeedRestart();
			}
			else
			{
				BaseMM.report.ReportPhase(GamePhase.Init_Private_Assets, "err2");
				AppLoader.ShowLoadError(_relogin_game_server);
			}
			yield break;
		}

		BaseApp.CancelLoadBackShound();

		// 运行插件, 若调用IEnumerator最后一行前的waiter.IsDone, 会回收项然后指向空
		var is_run_ok = false;
		resource.FileInfo finfo = null;
		Task.SetLeave(() => {
			if (!is_run_ok && finfo != null)
				CacheManager.InvalidCache(finfo);
		});

		if (_plugin == null)
		{
			var txt_start = Lang.GetString("loading_start_plugin");
			BaseMM.big_loading.SetLoadingTitle(txt_start + " 1");
			var plugin_type_name = "GamePlugins.PluginMain";
			// Without an assembly-qualified name, Type.GetType searches only the calling assembly
			// and mscorlib. A plugin compiled into the main assembly is therefore used directly
			// and nothing is loaded.
			var plugin_type = Type.GetType(plugin_type_name);
			BaseMM.report.ReportPhase(GamePhase.Load_Plugin);

			// 先尝试从本地文件加载
			if (plugin_type == null)
			{
				var asm_name = "GamePlugins.dll";
				var sym_name = asm_name + ".mdb";
				var file = new DataFile();
				var has_load_data = false;
				// In the editor, with _use_local_dll_plugin set, the DLL and an optional .mdb
				// symbol file are read from the working directory.
				if (Application.isEditor && App.config._use_local_dll_plugin && File.Exists(asm_name))
				{
					Log.LogGameState("load editor dll: {0}", asm_name);
					var data = File.ReadAllBytes(asm_name);
					file.AddData(asm_name, data);
					if (File.Exists(sym_name))
					{
						Log.LogGameState("load editor symbol: {0}", sym_name);
						data = File.ReadAllBytes(sym_name);
						file.AddData(sym_name, data);
					}
					has_load_data = true;
				}

				// When the profiler is on, a DLL in the local save path is used, without symbols.
				if (!has_load_data && Profiler.enabled)
				{
					var dll_path = Path.Combine(App.GetLocalSavePath(), asm_name);
					if (File.Exists(dll_path))
					{
						Log.LogGameState("load local-profile dll: {0}", dll_path);
						var data = File.ReadAllBytes(dll_path);
						file.AddData(asm_name, data);
						has_load_data = true;
					}
				}

				if (!has_load_data)
				{
					// 开始下载插件, 地址取自 builder_config.txt 的 plugin_url
					var res_url = Config.plugin_url;
					var waiter = new WWWLoader(res_url);
					while (!waiter.IsDone)
					{
						yield return null;
					}
					// A download error stops startup with an error title and offers no retry.
					if (waiter.HasError)
					{
						BaseMM.big_loading.SetErrorTitle("Cant load plugin, info:" + (finfo != null ? finfo.VersionInfo : "lost") + ", error: " + waiter.Error);
						yield break;
					}
					BaseMM.big_loading.SetLoadingTitle(txt_start + " 2");
					try
					{
						var data = waiter.Bytes;
						file.AddData(asm_name, data);
						has_load_data = true;
						BaseMM.big_loading.SetLoadingTitle(txt_start + " 3");
					}
					catch
					{
						BaseMM.big_loading.SetErrorTitle("cant unzip plugin:" + plugin_type_name);
						yield break;
					}
					waiter = null;
				}

				// 加载程序集
				Assembly asm = null;
				try
				{
					Log.LogGameState("load assembly");
					var asm_bytes = file.GetData2(asm_name);
					var sym_bytes = file.GetData2(sym_name);
					asm = Assembly.Load(asm_bytes, sym_bytes);
					plugin_type = asm.GetType(plugin_type_name);
					BaseMM.big_loading.SetLoadingTitle(txt_start + " 4");
				}
				catch
				{
					BaseMM.big_loading.SetErrorTitle("cant load plugin1:" + plugin_type_name);
					yield break;
				}
				// asm.GetType returns null rather than throwing when the type is missing, so this
				// case is checked separately.
				if (plugin_type == null)
				{
					BaseMM.big_loading.SetErrorTitle("cant load plugin2:" + plugin_type_name);
					yield break;
				}

				// 加载后回收
				asm_name = null;
				sym_name = null;
				file = null;
			}

			// 创建插件
			try
			{
				_plugin = Activator.CreateInstance(plugin_type) as IGamePlugin;
				BaseMM.big_loading.SetLoadingTitle(txt_start + " 5");
			}
			catch
			{
				BaseMM.big_loading.SetErrorTitle("cant create plugin:" + plugin_type_name);
				yield break;
			}

			// 创建完回收
			txt_start = null;
			plugin_type_name = null;
			plugin_type = null;
		}

		// 开始插件
		_is_run_plugin = true;
		_relogin_game_server = null;
		try
		{
			// If Start throws, is_run_ok stays false and startup ends with an error title.
			_plugin.Start();
		}
		catch
		{
			BaseMM.big_loading.SetErrorTitle("cant run plugin");
			yield break;
		}
		is_run_ok = true;
		finfo = null;
	}
}
