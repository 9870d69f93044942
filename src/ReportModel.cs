/*
 * Queues reports and sends them one at a time from a single coroutine run by a Task. The Task is
 * created and started on the first enqueue and again whenever it is not running. Each entry's
 * Hashtable is posted as WWWForm fields, with null values skipped, and is then written to the info
 * log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ReportModel : Model
{
    public ReportControl control;

    class ReportInfo
    {
        public string url;
        public ReportType type;
        public Hashtable data;
        public Action callback;
    }

    Queue<ReportInfo> _rep_list;
    Task _rep_task;

    /// <summary>
    /// The queue and task are created lazily. "type" and "guid" are added with Hashtable.Add, so a
    /// table that already holds either key throws.
    /// </summary>
    public void SendReport(string url, ReportType type, Hashtable data, Action callback = null)
    {
        if (_rep_list == null)
            _rep_list = new Queue<ReportInfo>();
        if (_rep_task == null)
            _rep_task = new Task(true);
        data.Add("type", type.ToString().ToLower());
        data.Add("guid", SystemInfo.deviceUniqueIdentifier);

        ReportInfo info = new ReportInfo { url = url, type = type, data = data, callback = callback };
        _rep_list.Enqueue(info);

        // Only one loop drains the queue, so later calls while it runs just enqueue.
        if (!_rep_task.IsRunning)
        {
            _rep_task.Start(_SendReports());
        }
        
    }

    IEnumerator _SendReports()
    {
        while (_rep_list.Count > 0)
        {
            ReportInfo info = _rep_list.Dequeue();

            // In the editor, nothing is sent unless config.send_reprot_in_editor is set, but the
            // entry is still dequeued and logged.
            if (!(Application.isEditor && !BaseApp.config.send_reprot_in_editor))
            {
                WWWForm form = new WWWForm();
                foreach (DictionaryEntry entry in info.data)
                {
                    if (entry.Value != null)
                    {
                        form.AddField(entry.Key.ToString(), entry.Value.ToString());
                    }
                }
                var www = new WWWLoaderEx(info.url, null, form);
                while (!www.IsDone) { yield return null; }
                // On failure, the entry is discarded without its callback or info log. Later
                // entries stay queued until the loop is started again.
                if (www.HasError)
                {
                    Log.LogError("send report failed!");
                    break;
                }

                // The callback runs only after a successful send.
                if (info.callback != null)
                {
                    info.callback();
                }
            }

            StringBuilder content = new StringBuilder();
            content.AppendFormat("SendReport:");
            foreach (DictionaryEntry entry in info.data)
            {
                content.AppendFormat("{0}={1}, ", entry.Key, entry.Value);
            }
            Log.LogInfo(content.ToString());
        }
    }
}
