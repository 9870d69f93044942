/*
 * Versions of what is kept on this device (downloaded file lists, the plugin dll), as key=value
 * lines in local_version.txt under Application.persistentDataPath; every change is written at
 * once.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class LocalIniFile
{
    readonly string _path = Path.Combine(Application.persistentDataPath, "local_version.txt");
    readonly Dictionary<string, string> _dict;

    public LocalIniFile()
    {
        _dict = File.Exists(_path) ? TextParser.ParseIni(File.ReadAllText(_path), null, '=', false) : new Dictionary<string, string>();
    }

    /// <summary>
    /// Null when nothing was stored for the key.
    /// </summary>
    public string GetFlistVer(string key)
    {
        string ver;
        return _dict.TryGetValue("flist-" + key, out ver) ? ver : null;
    }

    public void SetFlistVer(string key, string ver)
    {
        Set("flist-" + key, ver);
    }

    public void SetDllVer(string ver)
    {
        Set("dll_ver", ver);
    }

    void Set(string key, string value)
    {
        _dict[key] = value;
        var sb = new StringBuilder();
        foreach (var kv in _dict)
            sb.Append(kv.Key).Append('=').Append(kv.Value).Append('\n');
        File.WriteAllText(_path, sb.ToString());
    }
}
