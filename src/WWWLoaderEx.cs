/*
 * Wraps a Unity WWW request with retries, a backup IP address and stall timeouts. A constructor
 * starts the first request at once; the caller then polls IsDone, which runs CheckIsDone to watch
 * the current WWW and, on error or stall, calls StartLoad to retry the same address or switch
 * between the URL and the IP form. Retry count, tried addresses and timing live in fields shared
 * by these methods. Once IsDone is true, Text, Bytes or Error give the result, and GetLoaded and
 * GetTotal report progress against the given total size.
 */
using System;
using UnityEngine;

public class WWWLoaderEx : IProgress
{
    /// <summary>
    /// These static defaults are copied into the instance fields below when a loader is created, so
    /// changing them later affects only new loaders.
    /// </summary>
    public static bool EnableInfo = false;

    public static bool EnableError = true;

    /// <summary>
    /// Seconds without any progress increase before a request counts as stalled.
    /// </summary>
    public static float TimeOut = 10;

    /// <summary>
    /// Attempts per address before StartLoad moves on to the next address.
    /// </summary>
    public static int MaxRetry = 5;

    /// <summary>
    /// Unscaled time, so stall timing ignores Time.timeScale.
    /// </summary>
    public static float TimeNow
    {
        get
        {
            return Time.unscaledTime;
        }
    }

    string _param_url;
    string _param_ip;
    WWWForm _param_form;
    int _param_total_size;

    /// <summary>
    /// Each address is used at most once per loader; once both flags are set and retries run out,
    /// StartLoad has nothing left and returns false.
    /// </summary>
    bool _has_use_ip = false;
    bool _has_use_url = false;

    /// <summary>
    /// _used_host is non-null only while the IP form is in use, and is then sent as the host
    /// header.
    /// </summary>
    string _used_url;
    string _used_host;

    /// <summary>
    /// Attempts made on the current address, counting from 1.
    /// </summary>
    int _retry;
    private float _last_time = 0;
    private float _last_prog = 0;

    public bool enable_info = EnableInfo;

    public bool enable_error = EnableError;

    public float time_out = TimeOut;

    public int max_retry = MaxRetry;

    string _cur_url;
    WWW _www;
    private ThreadPriority _priority = ThreadPriority.Normal;


    public string Url
    {
        get
        {
            return _cur_url;
        }
    }

    public WWW www
    {
        get
        {
            return _www;
        }
    }

    public string Text
    {
        get
        {
            // Text and Bytes read the live WWW, so they need a finished request that has not been
            // disposed.
            return _www.text;
        }
    }

    public byte[] Bytes
    {
        get
        {
            return _www.bytes;
        }
    }

    public bool HasError
    {
        get
        {
            // Only SetError sets _error, so this becomes true only on a final failure.
            return _error != null;
        }
    }

    public string Error
    {
        get
        {
            return _error;
        }
    }

    public string DetailError
    {
        get
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("url:{0}\n", _param_url);
            sb.AppendFormat("ip:{0}\n", _param_ip);
            sb.AppendFormat("cur:{0}\n", _cur_url);
            sb.AppendFormat("err:{0}\n", _error);
            return sb.ToString();
        }
    }

    public ThreadPriority Priority
    {
        get
        {
            return _priority;
        }
        set
        {
            // StartLoad also applies this to each new WWW, so the setting survives retries.
            if (_priority != value)
            {
                _priority = value;
                if (_www != null)
                    _www.threadPriority = value;
            }
        }
    }


    public override string ToString()
    {
        return string.Format("WWWLoaderEx, url:{0}, www:{1}", _cur_url, _www);
    }


    public WWWLoaderEx(string url, int total_size = 0, string backup_ip = null)
    {
        // Tries the URL first and the backup IP only after the URL's attempts are spent.
        Init(url, backup_ip, total_size, null, true);
    }

    public WWWLoaderEx(string url, string ip, WWWForm form)
    {
        // Tries the IP first when one is given, unless the URL is https.
        Init(url, ip, 0, form, false);
    }

    void Init(string url, string ip, int total_size, WWWForm form, bool prefer_url)
    {
        // https URLs always start with the URL itself.
        if (url.StartsWith("https:"))
            prefer_url = true;

        if (string.IsNullOrEmpty(ip))
        {
            // An empty IP counts as none, so StartLoad never switches to it.
            ip = null;
        }

        _param_url = url;
        _param_ip = ip;
        _param_total_size = total_size;
        _param_form = form;

        _has_use_ip = false;
        _has_use_url = false;
        _used_url = null;

        StartLoad(true, prefer_url);
    }

    bool StartLoad(bool is_first = false, bool prefer_url = false)
    {
        // An address is chosen on the first call or when the current one has used max_retry
        // attempts. With max_retry 5, a URL and an IP, URL first: attempts 1 to 5 use the URL,
        // then the IP gets attempts 1 to 5, then false is returned.
        if (is_first || _retry >= max_retry)
        {
            if (is_first && prefer_url)
            {
                _used_url = _param_url;
                _has_use_url = true;
                if (enable_info)
                    Log.LogInfo("WWWLoaderEx.StartLoad, use url. _param_url:{0}", _param_url);
            }
            else if (!_has_use_ip && _param_ip != null)
            {
                // The IP form of the URL is used, and the host reported through _used_host goes
                // into the host header.
                _used_url = NetworkUtils.ReplaceHost2Ip(_param_url, _param_ip, out _used_host);
                _has_use_ip = true;
                if (enable_info)
                    Log.LogInfo("WWWLoaderEx.StartLoad, use ip. _param_url:{0}, _param_ip:{1}, _used_url:{2}, host:{3}", _param_url, _param_ip, _used_url, _used_host);
            }
            else if (!_has_use_url)
            {
                _used_url = _param_url;
                _used_host = null;
                _has_use_url = true;
                if (enable_info)
                    Log.LogInfo("WWWLoaderEx.StartLoad, use url. _param_url:{0}", _param_url);
            }
            else
            {
                return false;
            }

            // Reset so the increment below makes this attempt 1 on the new address.
            _retry = 0;
        }
        _retry++;
        _last_time = TimeNow;
        _last_prog = 0;
        _time_start = TimeNow;
        _cur_url = _used_url;
        // Drops the previous WWW before a new one replaces it.
        Dispose();

        if (_retry > 1 && _cur_url.StartsWith("http"))
        {
            string sep = _cur_url.Contains("?") ? "&" : "?";
            _cur_url = _cur_url + sep + "_retry=" + _retry;
        }


        // Three request shapes: the IP form with a host header and optional form data, a form post
        // without a header, or a plain GET.
        if (_used_host != null || _param_form != null)
        {
            if (_used_host == null)
            {
                _www = new UnityEngine.WWW(_cur_url, _param_form);
            }
            else
            {
                var headers = new System.Collections.Generic.Dictionary<string, string>();
                headers.Add("host", _used_host);
                _www = new UnityEngine.WWW(_cur_url, _param_form == null ? null : _param_form.data, headers);
            }

        }
        else
        {
            _www = new WWW(_cur_url);
        }
        _www.threadPriority = _priority;

        if (enable_info)
            Log.LogInfo("start WWW, url:{0}", _cur_url);
        return true;
    }

    public void SetError(string err)
    {
        // Marking done stops further checks in IsDone; the WWW is not disposed here.
        _is_done = true;
        _error = err;
        if (enable_error)
            Log.LogError("SetError:" + _error);
    }


    private void CheckIsDone()
    {
        if (_is_done) return;

        if (_www == null)
        {
            SetError("www is null");
        }
        else if (_www.isDone)
        {
            if (!string.IsNullOrEmpty(_www.error))
            {
                string err = _www.error;
                if (enable_error)
                    Log.LogError("Load Error, cur_url:{0}, error:{1}", _cur_url, err);

                // 优化体验找一个 403 是 cdn 没有发布最新版本的情况
                bool is_fatal = err.StartsWith("404") || err.StartsWith("403") || err.StartsWith("Couldn't open file") || (err.Contains("Host not found"));
                // These errors are not retried on the same address: setting _retry to max_retry
                // makes StartLoad move to the next address or return false.
                if (is_fatal)
                    _retry = max_retry;

                // When no address is left, the last WWW error becomes the final error.
                if (!StartLoad())
                    SetError(err);
            }
            else
            {
                _is_done = true;
                _time_end = TimeNow;
                if (enable_info)
                    Log.LogInfo("loaded WWW, time:{0}, cur_url:{1}", _time_end - _time_start, _cur_url);
            }
        }
        else
        {
            // Any progress increase resets the stall timer, so slow but moving downloads never
            // time out.
            if (_www.progress > _last_prog)
            {
                _last_prog = _www.progress;
                _last_time = TimeNow;
            }
            else
            {
                // With time_out 10, a request stuck at the same progress from 3.0s is restarted at
                // 13.0s; if StartLoad returns false, the loader fails with a time out message
                // chosen by BuilderConfig.lang_id.
                var t = TimeNow - _last_time;
                if (t >= time_out)
                {
                    if (StartLoad())
                        return;

                    string to_info = string.Format("time out, start:{0}, last:{1}, now:{2}, pass:{3}", _time_start, _last_time, TimeNow, t);
                    string msg = BuilderConfig.lang_id == "cn1" ? "超时" : "time out ";
                    SetError(msg);
                }
            }
        }
    }

    bool _is_done = false;

    public bool IsDone
    {
        get
        {
            // Checks advance only when IsDone is read, so the caller must keep polling it.
            if (!_is_done)
            {
                CheckIsDone();
            }
            return _is_done;
        }
    }

    string _error;

    float _time_start;
    float _time_end;

    public float GetLoaded()
    {
        // After completion, with or without an error, the full total is reported.
        if (_is_done)
        {
            return _param_total_size;
        }

        if (_www != null)
        {
            // With total_size 2000 and progress 0.25 this gives 500; with total_size 0 it is
            // always 0.
            return Mathf.Clamp01(_www.progress) * _param_total_size;
        }

        return 0.0f;
    }

    public float GetTotal()
    {
        return _param_total_size;
    }


    public void Dispose()
    {
        if (_www != null)
        {
            // If disposing throws, false from MyExpception.HandleException rethrows; either way
            // the finally block clears _www.
            try
            {
                _www.Dispose();
            }
            catch (System.Exception err)
            {
                if (MyExpception.HandleException(err) == false)
                {
                    throw;
                }
            }
            finally
            {
                _www = null;
            }
        }
    }

    public static int GetRandowVersion()
    {
        // Ticks are 100 ns, so dividing by 10000, 1000 and 10 counts 10-second periods; the modulo
        // by 2^31 keeps the value a non-negative int that changes every ten seconds.
        long t = System.DateTime.Now.Ticks / 10000 / 1000 / 10;
        int v = (int)(t % 2147483648);
        return v;
    }

    public static string GetVersionedUrl(string basepath, string rel_pathname, string version)
    {
        if (basepath.StartsWith("http"))
        {
            return basepath + rel_pathname + "." + version + ".VERSION";
        }
        return basepath + rel_pathname;
    }

    public static string GetVersionedUrl(string url)
    {
        if (url.StartsWith("http"))
        {
            // http addresses get the ten-second value as a query string; other paths pass through
            // unchanged.
            url = url + "?" + GetRandowVersion();
        }
        return url;
    }

    /// <summary>
    /// Builds a text report of the parameters and error, plus the final url, progress, size, text
    /// and response headers once the WWW has finished.
    /// </summary>
    public string GetWWWDumpInfo()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.AppendFormat("par_url:{0}\n", _param_url);
        if (!string.IsNullOrEmpty(_param_ip))
        {
            sb.AppendFormat("par_ip:{0}\n", _param_ip);
        }
        if (!string.IsNullOrEmpty(_error))
        {
            sb.AppendFormat("error:{0}\n", _error);
        }
        WWW www = _www;
        if (www != null)
        {
            if (www.isDone)
            {
                sb.AppendFormat("url2:{0}\n", www.url);
                var v_error = www.error;
                if (!string.IsNullOrEmpty(v_error))
                {
                    sb.AppendFormat("error:{0}\n", v_error);
                }
                sb.AppendFormat("prog:{0}, size:{1}, text:{2}\n", www.progress, www.size, www.text);
                var headers = www.responseHeaders;
                if (headers != null)
                {
                    foreach (var k in headers)
                    {
                        sb.AppendFormat("{0}:{1}\n", k.Key, k.Value);
                    }
                }
            }
            else
            {
                sb.AppendFormat("www has not done\n");
            }
        }
        else
        {
            sb.AppendFormat("www is null\n");
        }
        return sb.ToString();
    }
}
