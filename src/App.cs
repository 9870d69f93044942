/*
 * The host's static facade: the start behaviour it runs on, the settings, skin and SDK bridge the
 * start-up creates, the engine messages relayed as events, the draw switches, and the device
 * folders and locale the rest of the game asks for.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class App
{
    // ---- engine messages, relayed by the start behaviour ----
    public static Action PrepUpdateEvent;
    public static Action UpdateEvent;
    public static Action LateUpdateEvent;
    public static Action OnGUIEvent;
    public static Action<bool> OnApplicationFocusEvent;
    public static Action<bool> OnApplicationPauseEvent;
    public static Action OnApplicationQuitEvent;

    /// <summary>
    /// The start behaviour on the scene's root object.
    /// </summary>
    public static MonoBehaviour main;
    public static GUISkin skin;
    public static Config config;
    public static GameSdk sdk;

    /// <summary>
    /// Frames run since start; UISoundHelper tells clicks of the same frame apart with it.
    /// </summary>
    public static int UpdateCount;

    public static bool DrawVersionEnabled = true;
    public static bool DrawBigLoadingEnabled = true;
    public static bool is_test_169 = false;

    /// <summary>
    /// Review builds hide the account transfer; read by reflection on the entry screen.
    /// </summary>
    public static bool is_shenhe = BuilderConfig.is_shenhe == 1;

    /// <summary>
    /// The folder for files the game keeps, or a sub-folder of it.
    /// </summary>
    public static string GetLocalSavePath(string sub_dir_name = null)
    {
        var path = Application.persistentDataPath;
        return sub_dir_name == null ? path : Path.Combine(path, sub_dir_name);
    }

    /// <summary>
    /// The download cache root; it ends with a separator so names can be appended.
    /// </summary>
    public static string GetAssetPath()
    {
        var path = Path.Combine(Application.persistentDataPath, "assets") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// The device language, two letters, such as "en".
    /// </summary>
    public static string GetDeviceLangId()
    {
        return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
    }

    /// <summary>
    /// The device region, two letters, such as "US".
    /// </summary>
    public static string GetDeviceLocationId()
    {
        try
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
        catch (ArgumentException)
        {
            return "";
        }
    }

    /// <summary>
    /// The healthy-gaming notice shown on loading screens of the Chinese builds.
    /// </summary>
    public static string GetHealthGameTip()
    {
        return LocalLang.GetLang("health_game_tip");
    }
}
