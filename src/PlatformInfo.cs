/*
 * The platform configuration: the addresses of the server list, resources, reports and
 * activation, and the config map of server data paths and filelist versions. Some fields are read
 * by name through reflection, so they stay plain fields.
 */
using System.Collections.Generic;

public class PlatformInfo
{
    public string name;
    public string servlist_url;
    public string servlist_ip;
    public string res_ip;
    public string report_url;
    public string active_url;
    public string get_actcode_url;
    public Dictionary<string, string> config = new Dictionary<string, string>();

    /// <summary>
    /// Time.realtimeSinceStartup when the configuration was fetched.
    /// </summary>
    public float config_time;
}
