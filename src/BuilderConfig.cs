/*
 * Build values of this app package (name, channel, language, version, platform), read once from
 * the ini file builder_config.txt under the streaming assets. Each `key=value` line sets the
 * static field of that name; a missing file or key keeps the default below.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class BuilderConfig
{
    public static string app_name = "";
    /// <summary>
    /// The package id, sent as pack_name; GetAppId appends app_ext to it.
    /// </summary>
    public static string app_id_prefix = "";
    public static string app_ext = "";
    public static string area_id = "";
    public static string lang_id = "cn";
    public static string local_version = "1.0.0";
    /// <summary>
    /// Channel (lian yun) name and id.
    /// </summary>
    public static string ly_name = "";
    public static string ly_id = "";
    public static string os_name = "";
    public static string script_define = "";
    /// <summary>
    /// 1 while the build is under store review.
    /// </summary>
    public static int is_shenhe = 0;
    public static bool is_app_store = false;

    static BuilderConfig()
    {
        string path = Path.Combine(Application.streamingAssetsPath, "builder_config.txt");
        if (!File.Exists(path))
        {
            Log.LogWarning("BuilderConfig, no file:{0}", path);
            return;
        }
        var dict = TextParser.ParseIni(File.ReadAllText(path), null, '=', false);
        foreach (var kv in dict)
        {
            FieldInfo fi = typeof(BuilderConfig).GetField(kv.Key, BindingFlags.Public | BindingFlags.Static);
            if (fi == null)
                continue;
            try
            {
                // A bool accepts 1/0 as well as true/false.
                object value = fi.FieldType == typeof(bool) && (kv.Value == "1" || kv.Value == "0")
                    ? kv.Value == "1" : Convert.ChangeType(kv.Value, fi.FieldType, CultureInfo.InvariantCulture);
                fi.SetValue(null, value);
            }
            catch (Exception e)
            {
                Log.LogError("BuilderConfig, bad value! key:{0}, value:{1}, err:{2}", kv.Key, kv.Value, e.Message);
            }
        }
    }

    /// <summary>
    /// E.g. app_id_prefix "com.demo.game" and app_ext ".tw" give "com.demo.game.tw".
    /// </summary>
    public static string GetAppId()
    {
        return app_id_prefix + app_ext;
    }

    /// <summary>
    /// Version and channel for reports, e.g. "1.0.3_kl".
    /// </summary>
    public static string GetVersionAndLianYun()
    {
        return local_version + "_" + ly_name;
    }
}
