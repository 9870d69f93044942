/*
 * The server-side version of one resource directory's file list, taken from the platform config
 * map: the key "flist_ver-<dir>" holds it (e.g. "flist_ver-share_res=12"). A missing key reads as
 * null.
 */
using System.Collections.Generic;

public class RemoteIniFile
{
    string _flist_ver = "0";

    public void Load(string dir_name, Dictionary<string, string> config)
    {
        string ver;
        _flist_ver = config != null && config.TryGetValue("flist_ver-" + dir_name, out ver) ? ver : null;
    }

    public string GetFlistVer()
    {
        return _flist_ver;
    }
}
