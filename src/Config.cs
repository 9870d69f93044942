/*
 * App-level settings behind App.config: texture quality, the preview version and debug switches,
 * stored under the key "config" through MyPlayerPrefs as BaseConfig is. The static part gives the
 * server addresses from builder_config.txt under Application.streamingAssetsPath: the platform
 * configuration, the resource base URL, below which every resource directory sits, and the game
 * plugin.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Config
{
    /// <summary>
    /// Directory of the resources shared by all servers.
    /// </summary>
    public static string ShareAssetPath = "share_res";

    /// <summary>
    /// 1 for the full-size textures, any other value for the q2 set.
    /// </summary>
    public int tex_quality = 1;
    public int preview_version;
    public bool trace_www;
    public bool _use_local_dll_plugin;
    public bool _use_last_loc_lang;
    public bool _is_low_mem;

    private static Dictionary<string, string> _settings;

    /// <summary>
    /// A value of builder_config.txt under Application.streamingAssetsPath, read once; null when
    /// the file or the key is missing or the value empty.
    /// </summary>
    private static string Setting(string key)
    {
        if (_settings == null)
        {
            string path = Path.Combine(Application.streamingAssetsPath, "builder_config.txt");
            _settings = TextParser.ParseIni(File.Exists(path) ? File.ReadAllText(path) : "", null, '=', false);
        }
        string value;
        return _settings.TryGetValue(key, out value) && value.Length > 0 ? value : null;
    }

    /// <summary>
    /// Base URL of the resource server, ending with '/'; null when the setting is missing.
    /// </summary>
    public static string res_url
    {
        get
        {
            string url = Setting("res_url");
            return url == null || url.EndsWith("/") ? url : url + "/";
        }
    }

    /// <summary>
    /// Address of the platform configuration the game loader fetches at start.
    /// </summary>
    public static string platform_url
    {
        get { return Setting("platform_url"); }
    }

    /// <summary>
    /// Address of the game plugin, GamePlugins.dll, that the base loader downloads.
    /// </summary>
    public static string plugin_url
    {
        get { return Setting("plugin_url"); }
    }

    /// <summary>
    /// URL of a resource directory, ending with '/': res_url + dir_name + "/".
    /// </summary>
    public static string PrivateAssetbundlesUrl(string dir_name)
    {
        return res_url + dir_name + "/";
    }

    public void LoadConfig()
    {
        MyPlayerPrefs.LoadObject("config", this);
    }

    public void SaveConfig()
    {
        MyPlayerPrefs.SaveObject("config", this, null);
    }

    public void SetAllTraceOff()
    {
        trace_www = false;
    }
}
