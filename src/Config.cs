/*
 * App-level settings behind App.config: texture quality, the preview version and debug switches,
 * stored under the key "config" through MyPlayerPrefs as BaseConfig is. The static part gives the
 * resource server addresses: the base URL is the res_url key of builder_config.txt under
 * Application.streamingAssetsPath, and every resource directory sits below it.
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

    /// <summary>
    /// Base URL of the resource server, ending with '/'; null when the setting is missing.
    /// </summary>
    public static string res_url
    {
        get
        {
            string path = Path.Combine(Application.streamingAssetsPath, "builder_config.txt");
            if (!File.Exists(path))
                return null;
            string url;
            if (!TextParser.ParseIni(File.ReadAllText(path), null, '=', false).TryGetValue("res_url", out url) || url.Length == 0)
                return null;
            return url.EndsWith("/") ? url : url + "/";
        }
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
