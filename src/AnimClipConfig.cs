/*
 * Turns a flat table of animation timings into per-file AnimTimeInfo records, which are built
 * lazily on first request and then kept for the rest of the run. Keys are a short clip name
 * followed by ".Length", ".EventFire" or ".EventEnd". A missing entry falls back to length 1, a
 * hit at half the length and an end at 90%.
 */
using System.IO;
using System.Collections.Generic;
using BuildDefine;

public class AnimTimeInfo
{
    public float hit;
    public float end;
    public float length;

    static public AnimTimeInfo Default;
    static AnimTimeInfo()
    {
        // With length 1 the default hit is 0.5 and the default end is 0.9.
        AnimTimeInfo dft = Default = new AnimTimeInfo();
        dft.length = 1;
        dft.hit = dft.length * 0.5f;
        dft.end = dft.length * 0.9f;
    }
}
static public class AnimClipConfig
{
    static private Dictionary<string, float> _config = new Dictionary<string, float>();

    static public void ParseAnimTimeInfo(Dictionary<string, string> dict)
    {
        foreach (KeyValuePair<string, string> kv in dict)
        {
            // A value that is not a number makes float.Parse throw. A later call overwrites the
            // same keys, but records already built in _time_info keep their old values.
            _config[kv.Key] = float.Parse(kv.Value);
        }
    }

    // 以文件为单位
    static private Dictionary<string, AnimTimeInfo> _time_info = new Dictionary<string, AnimTimeInfo>();

    static public float GetAnimLength(string fname)
    {
        AnimTimeInfo ati = GetAnimTimeInfo(fname);
        return ati != null ? ati.length : 0;
    }
    static public AnimTimeInfo GetAnimTimeInfo(string fname)
    {
        // fname：动作文件名
        AnimTimeInfo info;
        // The cache uses the full fname as its key, while the config lookup uses the bare name, so
        // "a/b/run.anim" looks up "run.Length".
        if (!_time_info.TryGetValue(fname, out info))
        {
            info = new AnimTimeInfo();
            _time_info.Add(fname, info);

            // short name, 去掉路径
            string name = Path.GetFileNameWithoutExtension(fname);
            if (!_config.TryGetValue(name + ".Length", out info.length))
            {
                info.length = AnimTimeInfo.Default.length;
                Log.LogInfo("GetAnimTimeInfo, cand find name:{0}, use default!", name);
            }
            if (!_config.TryGetValue(name + ".EventFire", out info.hit))
            {
                // These fallbacks use the length just resolved: a length of 2 gives a hit at 1.0
                // and an end at 1.8.
                info.hit = info.length * 0.5f;
            }
            if (!_config.TryGetValue(name + ".EventEnd", out info.end))
            {
                info.end = info.length * 0.9f;
            }
        }
        return info;
    }
}
