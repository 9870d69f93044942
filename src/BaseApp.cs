/*
 * Boots the game's shared managers once, then runs on the App's per-frame and lifecycle events for
 * the rest of the session. Init logs, records the first-run time, brings up the managers, checks
 * whether the skin font covers the current language, creates the fps counter, settings component
 * and effect manager, and only then subscribes its handlers and applies the settings. Each frame
 * it clears the error dump, schedules garbage collection and asset unloading, runs one-shot
 * actions, handles the back key and copies BaseConfig values into the sound, scene, list and
 * effect systems. It also shows load errors with retry and copy buttons, and parses line configs.
 * Most remaining members are exact string tests on BuilderConfig build values. All state is static
 * and shared by every caller.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using mygui2;
using resource;
using scenario;

/// <summary>
/// 游戏 App, 这个类是对 App 的补充
/// </summary>
public static class BaseApp
{
    // ------------------------------------------------------------------------
    // public

    public static bool DrawVersionEnabled = true;

    /// <summary>
    /// OnUpdate copies this delegate and clears it before invoking, so each subscriber runs once,
    /// on the next frame only; handlers added while it runs wait for the following frame.
    /// </summary>
    private static Action _App_NextUpdateEvent;
    /// <summary>
    /// Fired after either the focus flag or the pause flag changes, together with its timestamp, so
    /// subscribers read is_app_focus and is_app_pause themselves.
    /// </summary>
    private static Action OnAppFocusPauseEvent_;

    public static event Action NextUpdateEvent { add { _App_NextUpdateEvent += value; } remove { _App_NextUpdateEvent -= value; } }
    public static event Action OnAppFocusPauseEvent { add { OnAppFocusPauseEvent_ += value; } remove { OnAppFocusPauseEvent_ -= value; } }

    /// <summary>
    /// Created in Init with 150 passed to the constructor; OnUpdate calls Update on it every frame
    /// and DrawVersion reads Fps, so it is null before Init.
    /// </summary>
    public static FpsEx fps;
    /// <summary>
    /// A BaseConfig component added in Init. UpdateConfig reads it every frame and OnAppQuit saves
    /// it.
    /// </summary>
    public static BaseConfig config;
    public static SimpleEffectManager simpleEffect;
    public static int cur_scene_id;
    public static bool is_from_sdk;

    /// <summary>
    /// Unscaled pixels; DrawVersion passes this through GUIScale.Scale and raises the bottom edge
    /// of the version label by the result.
    /// </summary>
    public static int VersionBottomSpace = 0;
    public static bool IsAndroid = true;
    public static bool IsIos = false;

    // 字体
    public static bool need_load_font = false;
    /// <summary>
    /// Set only by InitSkin when the skin font lacks the needed glyphs, as "font_" plus lang_id;
    /// "vi" gives "font_vi".
    /// </summary>
    public static string font_name = null;

    // 调试相关
    public static bool is_debug = false;

    // Application.isFocused 或者 Application.isPaused 有问题
    // 在 Android 上, 这两个值并不靠谱
    public static bool is_app_focus = false;
    /// <summary>
    /// Written only by OnAppFocus and OnAppPause, from the App events or from Init.
    /// </summary>
    public static bool is_app_pause = false;
    /// <summary>
    /// Client time in milliseconds from TimeUtils.GetClientTimeMs at the last focus change;
    /// time_app_pause does the same for pause.
    /// </summary>
    public static long time_app_focus = 0;
    public static long time_app_pause = 0;

    // ------------------------------------------------------------------------
    internal static void Init()
    {
        Log.LogGameState("BaseApp.Init");
        // The full system info dump happens only when game-state logging is enabled.
        if (Log.EnableGameState) MySystemInfo.DumpAllInfo();

        CheckBuildOptions();

        // Stores the first-run time once, before any manager starts; later launches leave it
        // alone.
        SaveFirstRunTime();

        CameraUtils.SetMainCamera(Camera.main);

        // 各种管理器
        /// main.cs > Start()
        DownloadManager.Init();
        // Managers start one after another, and UIManager is running before InitSkin touches the
        // UI resource pool.
        BundleManager.Init();
        ShaderManager.Init();
        TimeUtils.Init();
        SoundManager.Init();
        UIManager.Init();
        UISoundHelper.Init();

        // May set need_load_font; when it does not, the skin font becomes the default UI font
        // straight away.
        InitSkin();

        fps = new FpsEx(150);
        // The component must exist before UpdateConfig below, which reads its fields.
        config = App.main.gameObject.AddComponent<BaseConfig>();
        simpleEffect = SimpleEffectManager.CreateInstance("_Simple Effect");

        // 机器识别码, 会在本地存储一份, 不会改变
        var duid = SystemInfo.deviceUniqueIdentifier;

        // ---- 页面管理器初始化 ----
        hide_error = ReflectionUtils2.GetStaticField<bool>(typeof(App), "_hide_error", false);
        // hide_error is read by reflection from App's private static "_hide_error", with false as
        // the default. After InitEventHandlers, the On* handlers below run on App's events.
        InitEventHandlers();

        // ---- 参数设置 ----
        UpdateConfig();

        // 标记有效app
        OnAppFocus(true);
        // Calling both handlers directly starts the flags as focused and not paused, with fresh
        // timestamps; OnAppFocusPauseEvent fires twice here.
        OnAppPause(false);
    }

    /// <summary>
    /// 记录程序首次运行时间
    /// </summary>
    private static void SaveFirstRunTime()
    {
        // GetFirstRunTime returns null only when the key was never written, so the first launch's
        // time is kept for good.
        var str = GetFirstRunTime();
        if (str == null)
        {
            str = TimeUtils.ToDateTimeStr(DateTime.Now);
            MyPlayerPrefs.SetString(KEY_FRT, str);
        }
    }

    private const string KEY_FRT = "time_first_run";
    public static string GetFirstRunTime()
    {
        // Null until SaveFirstRunTime has run once; the stored text comes from
        // TimeUtils.ToDateTimeStr.
        return MyPlayerPrefs.GetString(KEY_FRT, null);
    }

    /// <summary>
    /// 检查 Editor
    /// </summary>
    private static void CheckBuildOptions()
    {
        // Only logs; both branches then set is_debug.
        if (Application.isEditor)
        {
            Log.LogWarning("editor, 丢失 ENABLE_PROFILER");
            Log.LogWarning("editor, 丢失 UNITY_EDITOR");
        }
        else
        {
            Log.LogError("runtime, 不支持 DEBUG");
        }

        is_debug = true;
    }

    /// <summary>
    /// 检查字体是否需要切换
    /// </summary>
    private static void InitSkin()
    {
        var ss = App.skin;

        var f = ss.font;
        need_load_font = false;
        // In the editor the check is skipped, so the skin font is always used there.
        if (!Application.isEditor)
        { // 在编辑器是支持中文的
            // App.skin 中的字体, 有可能不支持中文
            if (!IsSupportChinese(f))
            {
                need_load_font = true;
                // InitFont is not called in this branch, so the UI pool default stays unchanged
                // until a caller supplies the font through InitFont(font, true).
                font_name = "font_" + BuilderConfig.lang_id;
                Log.LogWarning("InitSkin, not support chinese! load font:{0}", font_name);
            }
        }

        if (!need_load_font)
        {
            InitFont(f, false);
        }
    }

    /// <summary>
    /// With is_load false only the UIResPool default is set. With true the font also replaces
    /// App.skin.font and is pushed to existing Text objects through Text.SetAllFonts.
    /// </summary>
    public static void InitFont(Font font, bool is_load)
    {
        Log.LogGameState("InitFont, font:{0}", font);
        mygui2.UIResPool.SetDefaultFont(font);
        if (is_load)
        {
            App.skin.font = font;
            Text.SetAllFonts(font);
        }
    }

    /// <summary>
    /// 检查字体是否支持中文
    /// </summary>
    private static bool IsSupportChinese(Font font)
    {
        // "th" and "vi" always count as unsupported, so those languages take the load path
        // whatever the skin font is.
        if (BuilderConfig.lang_id == "th")
            return false;

        if (BuilderConfig.lang_id == "vi")
            return false;

        CharacterInfo info;

        // The localized "quit_game_relogin" text is the sample; every character in it must render.
        // A missing string or null font counts as unsupported.
        var str = LocalLang.GetLang("quit_game_relogin");
        if (str == null || font == null)
        {
            Log.LogError("IsSupportChinese, false! font:{0}, str:{1}", font, str);
            return false;
        }

        // Unity's dynamic fonts rasterize glyphs only on request, so GetCharacterInfo can fail for
        // characters not requested first.
        font.RequestCharactersInTexture(str);
        foreach (var c in str)
        {
            var b = font.GetCharacterInfo(c, out info);
            // A failed lookup or a zero-width glyph counts as missing, and one missing character
            // is enough to return false.
            if (!b || info.width <= 0)
            {
                return false;
            }
        }

        return true;
    }

    // ------------------------------------------------------------------------
    private static Action RestartEvent_;
    /// <summary>
    /// Handlers get a SysKeyInfo whose used flag OnPressBack checks after they run, to skip the
    /// default back handling.
    /// </summary>
    private static SysKeyHandler PressSysKeyEvent_;

    /// <summary>
    /// <para>游戏程序 reset 所有状态到最开始, 重新开始, 不是重启 App</para>
    /// </summary>
    public static event Action RestartEvent
    {
        add { RestartEvent_ += value; }
        remove { RestartEvent_ -= value; }
    }

    public static event SysKeyHandler PressSysKeyEvent
    {
        add { PressSysKeyEvent_ += value; }
        remove { PressSysKeyEvent_ -= value; }
    }

    /// <summary>
    /// Stores the restart type and the SDK flag in static fields, resets UI flags, hides scene
    /// panels, clears the loading error title and toggle selections, then raises RestartEvent. If a
    /// subscriber throws, later subscribers do not run. The exception is rethrown only when
    /// MyExpception.HandleException returns false.
    /// </summary>
    internal static void FireRestart(RestartType type, bool is_from_sdk)
    {
        try
        {
            restart_type = type;
            // The parameter hides the static field of the same name, so the class name is required
            // here.
            BaseApp.is_from_sdk = is_from_sdk;

            UILogic.ResetFlags();

            MyPanel2.HideByLeaveScene();

            BaseMM.big_loading.SetErrorTitle(null);

            mygui_ext.ClearToggleGroupSelection();

            if (RestartEvent_ != null) RestartEvent_();
        }
        catch (Exception e)
        {
            if (!MyExpception.HandleException(e)) throw;
        }
    }

    // ------------------------------------------------------------------------
    // private
    private static void InitEventHandlers()
    {
        // Init is the only caller shown; subscribing a second time would make every handler run
        // twice.
        App.PrepUpdateEvent += OnPrepUpdate;
        App.UpdateEvent += OnUpdate;
        App.LateUpdateEvent += OnLateUpdate;
        App.OnGUIEvent += OnGUI;
        App.OnApplicationFocusEvent += OnAppFocus;
        App.OnApplicationPauseEvent += OnAppPause;
        App.OnApplicationQuitEvent += OnAppQuit;
    }

    // ---- 全局事件处理 ----
    static void OnPrepUpdate()
    {
    }

    /// <summary>
    /// Order each frame: clear the error dump, check GC, advance time, count fps, save prefs, run
    /// one-shot actions, update the report, handle Escape, then re-apply the settings.
    /// </summary>
    static void OnUpdate()
    {
        // 复位, UILogic 执行期间可能会改变
        SetErrorDump(null);

        // 回收垃圾内存
        CheckGC();

        /// 更新时间
        TimeUtils.UpdateFrame();

        // 帧率计算
        fps.Update();

        // 保存 PlayerPrefs
        MyPlayerPrefs.Save();

        // 1 帧恰好执行 1 次的 Actions
        if (_App_NextUpdateEvent != null)
        {
            // Cleared before the call, so an action that subscribes again runs on the next frame,
            // not in this loop.
            var tmp = _App_NextUpdateEvent;
            _App_NextUpdateEvent = null;
            tmp();
        }

        BaseMM.report.Update();

        // 按后退键
        if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
        {
            // On Android, Unity reports the back key as KeyCode.Escape.
            OnPressBack();
        }

        // Settings are copied every frame, so a change to BaseConfig takes effect on the next
        // frame without any notice.
        UpdateConfig();
    }

    /// <summary>
    /// Copies settings from both config objects into static switches. For example, show_ex_effect
    /// false sets PrefabBundle.clear_mask to 1 &lt;&lt; 18, and true sets it to 0.
    /// </summary>
    static void UpdateConfig()
    {
        var App_config = App.config;
        var config = BaseApp.config;

        // ---- 设置声音 ---- 
        SoundManager.MusicEnable = config.music_enable;
        SoundManager.SoundEnable = config.sound_enable;

        // ---- 设置场景动态 ----
        ScenarioHelper.EnableDrawing = config.draw_scenario;

        // ---- 设置列表动画 ----
        List.enable_fly_anim = config.list_fly_anim;

        SceneBundle2.use_fog = config.use_fog;
        // Fog is on only when the setting allows it and the current scene has fog.
        RenderSettings.fog = SceneBundle2.use_fog && SceneBundle2.has_fog;
        CanvasUpdateRegistry.TraceUpdate = config.trace_layout;

        // ---- 记录网络异常信息 ---- 
        WWWLoaderEx.EnableInfo = App_config.trace_www;

        // ---- 清除不必要的效果 ---- 
        PrefabBundle.clear_mask = (uint)(config.show_ex_effect ? 0 : 1 << 18);
    }

    /// <summary>
    /// 按后退键
    /// </summary>
    public static void OnPressBack()
    {
        // In auto-hide mode the back key only toggles UIManager.HideUI; the handlers and the quit
        // panel are skipped.
        if (BaseApp.config.auto_hide_ui)
        {
            Log.LogInfo("BaseApp.OnPressBack, auto_hide_ui");
            UIManager.HideUI = !UIManager.HideUI;
            return;
        }

        // Three stages: PressSysKeyEvent handlers, then UIManager.OnPressBack, then the quit
        // panel, each running only while info.used is still false.
        var info = new SysKeyInfo();
        info.code = KeyCode.Escape;
        info.used = false;

        if (PressSysKeyEvent_ != null)
        {
            PressSysKeyEvent_(info);
        }

        if (!info.used)
        {
            // A true return means the UI used the key, for example by closing a panel.
            if (UIManager.OnPressBack())
            {
                Log.LogInfo("BaseApp.OnPressBack, ui");
                info.used = true;
            }
        }

        if (!info.used)
        {
            Log.LogInfo("BaseApp.OnPressBack, leave_game");
            info.used = true;

            // Reached only when neither the handlers nor the UI used the key.
            BaseMM.base_loader.ShowQuitGamePanel();
        }
    }

    /// <summary>
    /// UI logic updates before UIManager, and asset destruction runs after both.
    /// </summary>
    static void OnLateUpdate()
    {
        UILogic.LateUpdate();
        UIManager.LateUpdate();

        // 析构没用的资源
        AssetDestroyer.Update();
        AssetBundleManager.Update();
    }

    static void OnGUI()
    {
        DrawVersion();
    }

    static void OnAppFocus(bool focus)
    {
        Log.LogInfo("OnAppFocus, focus=" + focus);
        is_app_focus = focus;
        // The timestamp is taken before subscribers run, so they see the new time.
        time_app_focus = TimeUtils.GetClientTimeMs();
        if (OnAppFocusPauseEvent_ != null) OnAppFocusPauseEvent_();
    }

    static void OnAppPause(bool pause)
    {
        Log.LogInfo("OnAppPause, pause=" + pause);
        is_app_pause = pause;
        time_app_pause = TimeUtils.GetClientTimeMs();
        if (OnAppFocusPauseEvent_ != null) OnAppFocusPauseEvent_();
    }

    /// <summary>
    /// Downloads are cancelled before bundles are cleared, then pending destroys are flushed and
    /// the config and prefs are saved.
    /// </summary>
    static void OnAppQuit()
    {
        Log.LogInfo("OnAppQuit");
        DownloadManager.CancelAll();
        AssetBundleManager.Clear();
        AssetDestroyer.Update();
        config.SaveConfig();
        MyPlayerPrefs.Save();
    }

    // ------------------------------------------------------------------------
    public static bool hide_error = false;
    public static RestartType restart_type = RestartType.None;

    /// <summary>
    /// Starts at 0, so the first frame where Time.time is above 0 triggers a collection;
    /// UnloadUnusedAndGC moves it forward at its start.
    /// </summary>
    private static float _time_next_gc = 0;
    /// <summary>
    /// Polled every frame from OnUpdate; it does nothing until Time.time passes _time_next_gc.
    /// </summary>
    public static void CheckGC()
    {
        if (Time.time > _time_next_gc)
        {
            Task.Run(UnloadUnusedAndGC());
        }
    }

    public static IEnumerator UnloadUnusedAndGC()
    {
        var cur_time = Time.time;
        // The interval is 60 s on low-memory devices and 180 s otherwise; a run at 100 s on a
        // low-memory device sets the next one for 160 s.
        var space = QualityUtils.IsLowMem ? 60 : 180;
        _time_next_gc = cur_time + space;

        var sb = new StringBuilder();
        sb.Append("UnloadUnusedAndGC");
        sb.Append(GetMemoryInfo(", mem1:"));

        GC.Collect();

        // ItemCache is cleared only while the scene is not hidden.
        if (!mygui2.UIManager.HideScene)
            ItemCache.instance.ClearByMoveScene();

        // Waits frame by frame on the AsyncOperation, so the "mem2" reading is taken after
        // unloading ends.
        var t = Resources.UnloadUnusedAssets();
        while (!t.isDone)
            yield return null;

        sb.Append(GetMemoryInfo(", mem2:"));
        // Elapsed time in Time.time seconds, including the frames spent waiting.
        sb.AppendFormat(", time:{0}", Time.time - cur_time);
        Log.LogInfo(sb.ToString());
    }

    /// <summary>
    /// 这个操作卡顿时间小, 适合经常做
    /// </summary>
    public static void UnloadUnusedAndGC_Fast()
    {
        // Resets the same schedule as UnloadUnusedAndGC but starts the unload without waiting for
        // it and logs nothing.
        var cur_time = Time.time;
        var space = QualityUtils.IsLowMem ? 60 : 180;
        _time_next_gc = cur_time + space;

        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    public static string GetMemoryInfo(string prefix)
    {
        // Integer division into MiB; the text reads prefix, managed memory, then
        // allocated/reserved, for example ", mem1:45,120/200".
        const int size = 1024 * 1024;
        return string.Format("{0}{1},{2}/{3}", prefix,
            GC.GetTotalMemory(false) / size,
            Profiler.GetTotalAllocatedMemory() / ((ulong)size),
            Profiler.GetTotalReservedMemory() / ((ulong)size));
    }

    // ----------------------------------------
    private static GUIStyle _ver_style = null;
    private static string _fps_prefix = null;
    private static void DrawVersion()
    {
        if (!DrawVersionEnabled)
        {
            // 防止没有任何 GUI 操作 GUI.Repaint 失败
            var old_color = GUI.color;
            // Drawn with a clear color, and the old color is restored, so the box is invisible.
            GUI.color = Color.clear;
            GUI.Box(new Rect(0, 0, 10, 10), "");
            GUI.color = old_color;
            return;
        }

        App.DrawVersionEnabled = false;

        if (_ver_style == null)
        {
            // Built once from the skin label and aligned lower-left, so the text sits at the
            // bottom-left of rt.
            _ver_style = new GUIStyle(App.skin.label);
            _ver_style.alignment = TextAnchor.LowerLeft;
        }

        // The version prefix is built once; only the fps number changes each frame.
        if (_fps_prefix == null) _fps_prefix = BuilderConfig.GetVersionAndLianYun() + ", fps:";
        var str = _fps_prefix + fps.Fps;

        var bottom_space = GUIScale.Scale(VersionBottomSpace);
        var rt = new Rect(0, 0, Screen.width, Screen.height - bottom_space);

        // The style and rect are still built when is_shenhe is not 0; only the label is skipped.
        if (BuilderConfig.is_shenhe == 0)
        {
            GUI.Label(rt, str, _ver_style);
        }
    }

    // ------------------------------------------------------------------------
    #region back_shound
    public static void StartPlayBackSound()
    {
        // Does nothing while music is disabled.
        if (!config.music_enable) return;

        // One Task object is created once and reused for every later start.
        if (_task_play_back_shound == null) _task_play_back_shound = new Task(true);
        _task_play_back_shound.Start(_PlayBackShound());
    }

    public static void CancelLoadBackShound()
    {
        if (_task_play_back_shound != null) _task_play_back_shound.Stop();
    }

    private static IEnumerator _PlayBackShound()
    {
        const int bg_id = 90008;

        var rn = resource.AudioBundle.GetResName(bg_id);
        // Polls the download each frame and calls PlayBackground only after IsDone.
        var rt = DownloadManager.GetDownload(rn, false);
        while (!rt.IsDone) yield return null;

        SoundManager.PlayBackground(bg_id, true);
    }

    private static Task _task_play_back_shound;
    #endregion
    // ------------------------------------------------------------------------
    #region 公共函数
    public static string GetLocalSavePath(string sub_dir_name)
    {
        var dir1 = App.GetLocalSavePath(null);
        var dir2 = Path.Combine(dir1, sub_dir_name);
        // Creates the subfolder when it is missing, so callers always get a folder that exists.
        if (!Directory.Exists(dir2)) Directory.CreateDirectory(dir2);
        return dir2;
    }

    public static string GetPlatform_CharacterInfoUrl()
    {
        try
        {
            var list_url = MM.game_loader.model.platform.servlist_url;
            // Swaps the last path segment up to ".php" for the tool path; "a/b/list.php?x=1"
            // becomes "a/b/tools/getCharacterInfo.php?x=1". With no '/' or no ".php" after it,
            // Substring or IndexOf throws and the result is null.
            var pos1 = list_url.LastIndexOf('/');
            var pos2 = list_url.IndexOf(".php", pos1);

            var tool_path = "tools/getCharacterInfo";
            var result = list_url.Substring(0, pos1 + 1) + tool_path + list_url.Substring(pos2);
            return result;
        }
        catch (Exception ex)
        {
            MyExpception.HandleException(ex);
            return null;
        }
    }

    public static string GetPlatform_ServerListIp()
    {
        // Read by reflection and cast with as, so a missing or non-string field gives null.
        return ReflectionUtils2.GetFieldValue(MM.game_loader.model.platform, "servlist_ip") as string;
    }
    public static string GetPlatform_ResIp()
    {
        return ReflectionUtils2.GetFieldValue(MM.game_loader.model.platform, "res_ip") as string;
    }

    /// <summary>依据 id 解析线服配置</summary>
    public static bool ParseConfig(Dictionary<string, string> dict, int id, out string out_path, out string out_code_ver, out string out_res_ver)
    {
        // Keys are "default", a single id like "7", or a range like "3-10" with both ends
        // included. The first matching key in enumeration order wins; otherwise the default is
        // used. Values are "path,code_ver[,res_ver]". With {"1-10":"p,12,7","default":"d,3"}, id 4
        // gives p/12/7 and id 20 gives d/3/"0".
        out_path = out_code_ver = out_res_ver = null;

        string dft = null;
        string fit = null;
        foreach (var kv in dict)
        {
            var key = kv.Key;
            var value = kv.Value;
            if (key == "default")
            {
                dft = value;
                continue;
            }

            string key1;
            string key2;
            // Splits at the first '-'. A key that does not parse as numbers on both sides is
            // skipped without error.
            var pos = key.IndexOf('-');
            if (pos >= 0)
            {
                key1 = key.Substring(0, pos);
                key2 = key.Substring(pos + 1);
            }
            else
            {
                key1 = key2 = key;
            }

            int k1;
            int k2;
            if (int.TryParse(key1, out k1) &&
                int.TryParse(key2, out k2))
            {
                if (k1 <= id && id <= k2)
                {
                    fit = value;
                    break;
                }
            }
        }

        var str = fit != null ? fit : dft;
        if (str == null) return false;

        var parts = str.Split(',');
        if (parts.Length < 2) return false;

        out_path = parts[0];
        out_code_ver = parts[1];
        if (parts.Length > 2)
            out_res_ver = parts[2];
        else
            out_res_ver = "0";
        return true;
    }

    public static void ShowLoadError(string title, Action next, WWWLoaderEx loader = null, GamePhase phase = GamePhase.None)
    {
        Log.LogError("ShowLoadError, title:{0}", title);

        // A 620-character message shows its first 500 characters plus "(...)"; Copy still puts the
        // full text on the clipboard.
        const int max_len = 500;

        var full_msg = title;
        if (loader != null) full_msg += "\n" + loader.GetWWWDumpInfo();
        var msg = full_msg;

        // 限制一下显示的文本长度
        if (msg.Length > max_len)
        {
            msg = msg.Substring(0, max_len) + "(...)";
        }

        var p = new BaseMessagePanel();
        p.auto_close = false;
        // auto_close is false, so the panel stays until Retry hides it and calls next.
        p.depth = 8000;
        p.btn1 = GetLang("btn_retry", "Retry");
        p.func1 = () =>
        {
            p.PlayHide();
            if (next != null) next();
        };
        p.btn2 = GetLang("btn_copy", "Copy");
        p.func2 = () =>
        {
            AppUtils.SetClipboard(full_msg);
        };
        p.title = GetLang("network_error", "Network Error");
        p.content = msg;
        p.content_align = TextAnchor.MiddleLeft;
        p.Show();

        // The full, untruncated message is reported, prefixed with "err:".
        if (phase != GamePhase.None)
        {
            BaseMM.report.ReportPhase(phase, "err:" + full_msg);
        }
    }

    private static string GetLang(string key, string dft)
    {
        var v = LocalLang.GetLang(key);
        // Falls back to dft when the lookup is null, empty or starts with '{'.
        if (v == null || v.Length == 0 || v[0] == '{') v = dft;
        return v;
    }

    /// <summary>
    /// 是否中文
    /// </summary>
    public static bool IsLangCnOrTw()
    {
        return BuilderConfig.lang_id == "cn" || BuilderConfig.lang_id == "tw";
    }

    public static void SetErrorDump(Func<string> dump_err)
    {
        // OnUpdate resets this to null at the start of every frame, so a dump function set during
        // a frame holds only until the next one.
        _dump_err_fn = dump_err;
    }

    public static string GetErrorDump()
    {
        var ret = "";
        try
        {
            // Returns "" when no function is set, and the exception message when the function
            // throws.
            if (_dump_err_fn != null) ret = _dump_err_fn();
        }
        catch (Exception ex)
        {
            ret = ex.Message;
        }
        return ret;
    }

    private static Func<string> _dump_err_fn;
    #endregion
    // ------------------------------------------------------------------------
    #region 与服务器通讯

    /// <summary>是否是台湾服</summary>
    public static bool IsLyTw
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            // Exact matches on ly_name; IsLyTwgg and IsLyTw3th each test a subset of these four
            // names.
            return ly == "tw_kl" || ly == "tw_kimi" || ly == "tw2_kl" || ly == "tw2_kimi";
        }
    }

    public static bool IsLyTwgg
    {
        get
        {
            // On iOS builds this is always false, whatever ly_name is.
            if (BuilderConfig.os_name == "ios") return false;

            var ly = BuilderConfig.ly_name;
            return ly == "tw_kl" || ly == "tw2_kl";
        }
    }

    public static bool IsLyTw3th
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "tw_kimi" || ly == "tw2_kimi";
        }
    }

    /// <summary>是否是欧洲服</summary>
    public static bool IsEurope
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "world" || ly == "na" || ly == "sgp" || ly == "ru" || ly == "ar_ios" || ly == "ar" || ly == "eu_gg" 
               || ly == "na_ios" || ly == "sgp_ios" || ly == "sgp" || ly == "ru_ios" || ly == "br_gg" || ly == "br_ios" || ly == "eu_ios" || ly == "amazon" || ly == "world_huawei" || ly == "world_uc";
        }
    }

    /// <summary>是否法国服</summary>
    public static bool IsEu
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "eu_gg" || ly == "eu_ios";
        }
    }

    /// <summary>是否韩服</summary>
    public static bool IsKorea
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "kr_gg" || ly == "kr_os" || ly == "kr" || ly == "kr_ios";
        }
    }
    public static bool IsKoreaOneStore
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "kr_os";
        }
    }
    public static bool IsKoreaGoogle
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "kr_gg";
        }
    }

    /// <summary>是否泰服</summary>
    public static bool Isth
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "th_gg" || ly == "th" || ly == "th_ios";
        }
    }

    /// <summary>是否越南服</summary>
    public static bool isvn
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "vn_gg" || ly == "vn" || ly == "vn_ios";
        }
    }

    public static bool istvcn
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "tvcn_gg" || ly == "tvcn_ios";
        }
    }

    /// <summary>是否麻枷服</summary>
    public static bool IsMajia
    {
        get
        {
            var appid = BuilderConfig.GetAppId();
            // Always false off iOS; on iOS it is true only for app ids in the fixed list.
            if (BuilderConfig.os_name != "ios") return false;
            return appid == "com.galroza.hoccn"
                || appid == "com.pellemex.ssmy"
                || appid == "com.galtevio.szsycn"
                || appid == "com.prileto.hoccn"
                || appid == "com.quicksdk.mycs.wsw"
                || appid == "com.quicksdk.smzh.zendato"
                || appid == "com.quicksdk.nssy.telnevo"
                || appid == "com.brivero.tqz"
                || appid == "com.tellarix.tyzj"
                || appid == "com.selvivia.syz"
                || appid == "com.drasatro.nsfzcn"
                ;
        }
    }

    public static bool isyinhu
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "yinghu_ios" || ly == "tqz_ios" || ly == "tyzj_ios" || ly == "yinghu" || ly == "syz_ios";

        }
    }

    public static bool isru
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "ru" || ly == "ru_ios";
        }
    }

    public static bool IsRuGoogle
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "ru";
        }
    }

    public static bool IsJP
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "jp" || ly == "jp_ios";
        }
    }

    public static bool isyushi
    {
        get
        {
            var ly = BuilderConfig.ly_name;
            return ly == "sywj_ios" || ly == "ys" || ly == "ys_zsjl" || ly == "ys_syjh" || ly == "zsjl_ios" || ly == "syjh_ios" || ly == "yxm" || ly == "yxm_syjh" || ly == "yxm_ios";
        }
    }

    /// <summary>外网测试版</summary>
    public static int PreviewVersion
    {
        // Reads App.config's "preview_version" field by reflection, with 0 as the default; the
        // setter saves the config at once.
        get { return ReflectionUtils2.GetFieldValue<int>(App.config, "preview_version", 0); }
        set { ReflectionUtils2.SetFieldValue(App.config, "preview_version", value); App.config.SaveConfig(); }
    }
    public static bool IsPreview
    {
        get
        {
            return PreviewVersion > 0;
        }
    }
    /// <summary>
    /// A current value of 0 never counts as out of preview, and a file value of 0 always does;
    /// otherwise the result is file &gt; current, so (3, 5) gives true and (3, 3) gives false.
    /// </summary>
    public static bool IsOutOfPreview(int cur_pv, int file_pv)
    {
        if (cur_pv == 0) return false;
        if (file_pv == 0) return true;
        return file_pv > cur_pv;
    }

    #endregion
}
