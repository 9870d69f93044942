/*
 * The start behaviour that the engine runs on the start scene. It makes itself App.main, relays
 * the engine messages to App's events and steps the tasks each frame; on Start it boots the base
 * managers, starts the modules (OnAppInit, and OnRestart on each restart), gets the platform
 * configuration and starts the base loader.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

public class AppMain : MonoBehaviour
{
    void Awake()
    {
        App.main = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        App.config = new Config();
        App.config.LoadConfig();
        App.sdk = new GameSdk();
        App.skin = new GUISkin();
        App.skin.font = new Font();
        BaseApp.Init();
        InitModules();
        Task.Run(StartBase());
    }

    /// <summary>
    /// Makes the modules of BaseMM and MM, calls their OnAppInit, and has every restart call the
    /// OnRestart of each module.
    /// </summary>
    static void InitModules()
    {
        RuntimeHelpers.RunClassConstructor(typeof(BaseMM).TypeHandle);
        RuntimeHelpers.RunClassConstructor(typeof(MM).TypeHandle);
        foreach (var m in ModuleBase.ModuleList) m.OnAppInit();
        BaseApp.RestartEvent += () => { foreach (var m in ModuleBase.ModuleList) m.OnRestart(); };
    }

    static IEnumerator StartBase()
    {
        yield return Task.Call(MM.game_loader.UpdatePlatform());
        if (MM.game_loader.model.platform == null)
        {
            ShowLoadError(MM.game_loader.UpdatePlatformError);
            yield break;
        }
        yield return Task.Call(MM.game_loader.CheckVersion1());
        if (MM.game_loader.CheckVersion1Error != null)
        {
            ShowLoadError(MM.game_loader.CheckVersion1Error);
            yield break;
        }
        BaseMM.base_loader.StartBase();
    }

    /// <summary>
    /// Nothing is downloaded yet, so the error goes on the built-in loading screen and the
    /// built-in alert asks to retry.
    /// </summary>
    static void ShowLoadError(string error)
    {
        BaseMM.big_loading.ShowBigLoading(LocalLang.GetLang("stat_get_platform_info"));
        BaseMM.big_loading.SetErrorTitle(error);
        AppLoader.ShowLoadError(() =>
        {
            Task.Run(StartBase());
        });
    }

    void Update()
    {
        App.UpdateCount++;
        if (App.PrepUpdateEvent != null) App.PrepUpdateEvent();
        if (App.UpdateEvent != null) App.UpdateEvent();
        Task.UpdateAll();
    }

    void LateUpdate()
    {
        if (App.LateUpdateEvent != null) App.LateUpdateEvent();
    }

    void OnGUI()
    {
        if (App.OnGUIEvent != null) App.OnGUIEvent();
    }

    void OnApplicationFocus(bool focus)
    {
        if (App.OnApplicationFocusEvent != null) App.OnApplicationFocusEvent(focus);
    }

    void OnApplicationPause(bool pause)
    {
        if (App.OnApplicationPauseEvent != null) App.OnApplicationPauseEvent(pause);
    }

    void OnApplicationQuit()
    {
        if (App.OnApplicationQuitEvent != null) App.OnApplicationQuitEvent();
    }
}
