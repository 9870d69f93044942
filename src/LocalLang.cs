/*
 * The language table the game has before anything is downloaded: start-up, download and quit
 * texts, read once from local_lang--l<lang_id>.txt under the streaming assets, "key=value" lines.
 * A missing key gives "{key}".
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class LocalLang
{
    private static Dictionary<string, string> _dict;

    private static Dictionary<string, string> Dict
    {
        get
        {
            if (_dict == null)
            {
                var path = Path.Combine(Application.streamingAssetsPath, "local_lang--l" + BuilderConfig.lang_id + ".txt");
                var text = File.Exists(path) ? File.ReadAllText(path) : "";
                _dict = TextParser.ParseIni(text, null, '=', false);
            }
            return _dict;
        }
    }

    public static string GetLang(string key)
    {
        string value;
        return Dict.TryGetValue(key, out value) ? value : "{" + key + "}";
    }

    public static string GetLang(string key, params object[] args)
    {
        return string.Format(GetLang(key), args);
    }
}
