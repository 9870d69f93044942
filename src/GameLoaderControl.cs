/*
 * The host's game loader module: fetches the platform configuration from the address in the
 * settings and reads from it the version of the shared resources. Each step leaves its error text
 * in a field for the caller, or null on success.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameLoaderControl : Control
{
    public GameLoaderModel model;

    public string UpdatePlatformError;
    public string CheckVersion1Error;

    /// <summary>
    /// Fetches the platform configuration; on failure model.platform is null and
    /// UpdatePlatformError says why.
    /// </summary>
    public IEnumerator UpdatePlatform()
    {
        UpdatePlatformError = null;
        model.platform = null;
        var url = Config.platform_url;
        Log.LogInfo("UpdatePlatform, url:{0}", url);
        var loader = new WWWLoaderEx(url);
        while (!loader.IsDone)
            yield return null;
        if (loader.HasError)
        {
            UpdatePlatformError = "get platform info failed! " + loader.DetailError;
            yield break;
        }
        try
        {
            var ht = MiniJSON.JsonDecode(loader.Text) as Hashtable;
            var pi = ConvertUtils.ChangeType4Hashtable<PlatformInfo>(ht);
            pi.config_time = Time.realtimeSinceStartup;
            var langs = ht["supported_langs"] as ArrayList;
            model.supported_langs = langs != null ? (string[])langs.ToArray(typeof(string)) : null;
            model.platform = model.last_platform = pi;
            Log.LogInfo("UpdatePlatform, ok, name:{0}", pi.name);
        }
        catch (Exception e)
        {
            UpdatePlatformError = string.Format("parse platform info failed! err:{0}, text:{1}", e.Message, loader.Text);
        }
    }

    /// <summary>
    /// Reads the filelist version of the shared directory from the platform configuration.
    /// </summary>
    public IEnumerator CheckVersion1()
    {
        CheckVersion1Error = null;
        var info = new RemoteIniFile();
        info.Load(Config.ShareAssetPath, model.platform.config);
        if (string.IsNullOrEmpty(info.GetFlistVer()))
        {
            CheckVersion1Error = "no filelist version for " + Config.ShareAssetPath;
            yield break;
        }
        AppLoader.remote_version_info1 = info;
    }
}
