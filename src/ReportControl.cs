/*
 * Collects client diagnostics and routes them to two endpoints. System info, startup phases,
 * crashes and log dumps go to the platform URL, while errors and game state go to the game URL.
 * Each reporting method returns silently until InitPlatformReport or InitGameReport has stored a
 * non-empty URL for its endpoint. Errors raised through MyExpception are deduplicated by their
 * first 256 characters and queued under a lock, and Update drains that queue every frame through
 * SendErrors. All actual sending is handed to model.SendReport.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ReportControl : Control
{
    /// <summary>
    /// Serves both as the deduplication key length in ReportError and as the per-line truncation
    /// length in ReportLogs.
    /// </summary>
    const int ERROR_KEY_LEN = 256;

    public ReportModel model;
    ReportBar _report_bar;

    /// <summary>
    /// Static, so the "send ok" tip callback is built once and reused by every later ReportLogs
    /// call.
    /// </summary>
    static Action _send_ok_callback;

    /// <summary>
    /// A null value means reporting to that endpoint is off; only the Init methods set these, and
    /// only with a non-empty URL.
    /// </summary>
    string _platform_report_url = null;
    string _game_report_url = null;
    long _gcid = 0;

    /// <summary>
    /// Holds keys of errors already accepted; OnRestart clears it, so the same error can be
    /// reported again after a restart.
    /// </summary>
    HashSet<string> _error_sended_flags = new HashSet<string>();
    /// <summary>
    /// Errors waiting for the next Update; SendErrors swaps it out instead of copying it, so the
    /// lock is taken on _error_sended_flags, which is never replaced.
    /// </summary>
    List<string> _error_sending_list = new List<string>();

    /// <summary>
    /// Subscribes at construction. Errors raised before InitGameReport are dropped by ReportError
    /// without being marked as sent.
    /// </summary>
    public ReportControl()
    {
        MyExpception.OnErrorEvent += OnError;
        MyExpception.OnExceptionEvent += OnException;
    }

    public void Update()
    {
        SendErrors();
    }

    public override void OnRestart()
    {
        _error_sended_flags.Clear();
    }

    public bool IsPlatformReportEnabled { get { return _platform_report_url != null; } }

    public bool IsGameReportEnabled { get { return _game_report_url != null; } }

    /// <summary>
    /// Forwards asserts, exceptions and errors whose text starts with "[REPORT]". Plain errors,
    /// warnings and logs are ignored.
    /// </summary>
    void OnError(LogType type, string content)
    {
        if ((type == LogType.Assert || type == LogType.Exception
            || (type == LogType.Error && content.StartsWith("[REPORT]"))))
        {
            ReportError(content);
        }
    }

    void OnException(Exception e)
    {
		// A MissingMemberException also resets the stored dll version to "0" before the report is
		// queued.
		if(e is MissingMemberException)
		{
			Log.LogError("OnException, clear dll! e:{0}", e.Message);
			AppLoader.local_version_info.SetDllVer("0");
		}
        // The temp log and error dump are appended after the exception text, so they lie mostly
        // past the 256-character dedup key.
        string content = e.ToString() + string.Format(", tmplog:{0}, dump:{1}", Log.GetTempLog(), BaseApp.GetErrorDump());
        ReportError(content);
    }

    public void InitPlatformReport(PlatformInfo pi)
    {
        Log.LogInfo("InitPlatformReport, report_url:{0}", pi.report_url);
        if (string.IsNullOrEmpty(pi.report_url))
            return;
        _platform_report_url = pi.report_url;
    }

    /// <summary>
    /// gcid is stored even when the URL is empty, because ReportPhase sends it to the platform
    /// endpoint.
    /// </summary>
    public void InitGameReport(ServerInfoRegion si, long gcid)
    {
        Log.LogInfo("InitGameReport, title:{0}, gcid:{1}, report_url:{2}", si.title, gcid, si.report_url);
        _gcid = gcid;
        if (string.IsNullOrEmpty(si.report_url))
            return;
        _game_report_url = si.report_url;
    }

    public void ReportSystemInfo()
    {
        if (!IsPlatformReportEnabled)
            return;

        // The persisted flag limits this to one send per MyPlayerPrefs storage. It is set before
        // sending, so a failed send is never retried.
        string key = "send_sys_info";
        int send_flag = MyPlayerPrefs.GetInt(key, 0);
        if (send_flag != 0)
            return;
        MyPlayerPrefs.SetInt(key, 1);

        Hashtable data = new Hashtable();
        data.Add("content", MySystemInfo.GetSystemInfo("|"));
        data.Add("version", BuilderConfig.GetVersionAndLianYun());
        model.SendReport(_platform_report_url, ReportType.SysInfo, data);
    }

    public void ReportPhase(GamePhase phase, string msg = null)
    {
        if (!IsPlatformReportEnabled)
            return;

        // Content is "ct:" plus the local time, followed by two spaces and msg when one is given.
        string content = "ct:" + TimeUtils.ToDateTimeStr(DateTime.Now);
        if (msg != null)
            content += "  " + msg;

        Hashtable data = new Hashtable();
        data.Add("phase", phase.ToString().ToLower());
        // Seconds since startup, truncated to a whole number.
        data.Add("time", (int)Time.time);
        data.Add("gcid", _gcid);
        data.Add("content", content);
        data.Add("version", BuilderConfig.GetVersionAndLianYun());
        model.SendReport(_platform_report_url, ReportType.Phase, data);
    }

    public bool ReportError(string content)
    {
        if (!IsGameReportEnabled)
            return false;

        // For example, two 300-character errors that differ only after character 256 share a key,
        // so the second is dropped. The method returns true only when it queues a new error.
        string key = content.Length >= ERROR_KEY_LEN ? content.Substring(0, ERROR_KEY_LEN) : content;
        lock (_error_sended_flags)
        {
            if (!_error_sended_flags.Add(key))
                return false;

            _error_sending_list.Add(content);
        }
        return true;
    }

    void SendErrors()
    {
        if (!IsGameReportEnabled)
            return;

        List<string> sending_list = null;
        lock (_error_sended_flags)
        {
            if (_error_sending_list.Count > 0)
            {
                // Swapping lists under the lock lets sending run outside it, and errors reported
                // meanwhile go into the fresh list.
                sending_list = _error_sending_list; _error_sending_list = new List<string>();
            }
        }

        if (sending_list != null)
        {
            foreach (var content in sending_list)
            {
                Hashtable data = new Hashtable();
                data.Add("gcid", _gcid);
                data.Add("content", content);
                // The scene ID is read when Update sends the error, not when the error was raised.
                data.Add("scene_id", BaseApp.cur_scene_id);
                data.Add("version", BuilderConfig.GetVersionAndLianYun());
                model.SendReport(_game_report_url, ReportType.Error, data);
            }
        }
    }

    public void ReportCrash(string content, Action callback = null)
    {
        if (!IsPlatformReportEnabled)
            return;
        Hashtable data = new Hashtable();
        data.Add("content", content);
        data.Add("scene_id", BaseApp.cur_scene_id);
        data.Add("version", BuilderConfig.GetVersionAndLianYun());
        model.SendReport(_platform_report_url, ReportType.Crash, data, callback);
    }

    public void ReportGameState(Hashtable ht)
    {
        if (!IsGameReportEnabled)
            return;
        // Writes into the caller's table. SendReport then Adds "type" and "guid", so the table
        // must not already hold those keys.
        ht["gcid"] = _gcid;
        ht["version"] = BuilderConfig.GetVersionAndLianYun();
        model.SendReport(_game_report_url, ReportType.State, ht);
    }

    public void ReportLogs()
    {
        // In the editor this runs even without a platform URL.
        if (!Application.isEditor
            && !IsPlatformReportEnabled)
            return;

        string content = null;

        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("ReportLogs|");

        int total_count = 0;
        // Appends "title=count|", where count is the full list size. It then adds the last
        // max_line entries, skipping any containing "ReportLogs" and cutting those of 256 or more
        // characters to 256 plus "...". For example, with 45 info entries and max_line 30, it
        // starts at index 15.
        Action<string, List<string>, int> form_report = (title, list, max_line) =>
        {
            sb.AppendFormat("{0}={1}|", title, list.Count);
            int start_idx = list.Count - max_line;
            if (start_idx < 0)
                start_idx = 0;

            int len = ERROR_KEY_LEN;
            for (int i = start_idx; i < list.Count; i++)
            {
                string msg = list[i];
                if (msg.Contains("ReportLogs"))
                    continue;

                if (msg.Length >= len)
                    msg = msg.Substring(0, len) + "...";
                sb.AppendFormat("{0}|", msg);
                total_count++;
            }
        };
        form_report("info", MyExpception.InfoList, 30);
        form_report("warn", MyExpception.WarningList, 10);
        form_report("error", MyExpception.ErrorList, 10);

        // When every line is empty or filtered out, nothing is sent and the logs are not cleared.
        if (total_count == 0)
            return;
        content = sb.ToString();

        int MAX_LEN = 32768;
        if (content.Length > MAX_LEN)
            content = content.Substring(0, MAX_LEN);
		if(_send_ok_callback == null)
			_send_ok_callback = ()=>
			{
				BaseMM.notice.ShowTip("send ok", false, false); 
			};
        System.Action send_ok = _send_ok_callback;
        Hashtable data = new Hashtable();
        data.Add("content", content);
        data.Add("scene_id", BaseApp.cur_scene_id);
        data.Add("version", BuilderConfig.GetVersionAndLianYun());
        model.SendReport(_platform_report_url, ReportType.Error, data, send_ok);

        // Logs are cleared as soon as the report is queued, whatever the send outcome.
        MyExpception.ClearLogs();
    }

    public void ShowReportBar(bool bShow)
    {
        if (!Application.isEditor && !IsPlatformReportEnabled)
            return;
        // Showing the bar forces logging on, and hiding it restores the quality default.
        ShowPanel(ref _report_bar, bShow);
        if (bShow)
            Log.Enable = true;
        else
            Log.Enable = BaseMM.quality.GetDefaultLogEnable();
    }

    public bool HasReportBar { get { return _report_bar != null && _report_bar.IsShow; } }
}
