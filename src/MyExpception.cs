/*
 * Central error sink. HandleException logs an exception and passes it to OnExceptionEvent; Log
 * hands every line to AddLog, which keeps the recent info, warning and error lines for log reports
 * and raises OnErrorEvent for errors, asserts and exceptions. The lists are capped, oldest lines
 * first out, and ClearLogs empties them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MyExpception
{
    const int MAX_LINES = 200;

    public static List<string> InfoList = new List<string>();
    public static List<string> WarningList = new List<string>();
    public static List<string> ErrorList = new List<string>();

    public static event Action<LogType, string> OnErrorEvent;
    public static event Action<Exception> OnExceptionEvent;

    /// <summary>
    /// Logs e and raises OnExceptionEvent. Returns true when the exception counts as handled; in
    /// the editor it returns false, so the caller rethrows and the debugger stops there.
    /// </summary>
    public static bool HandleException(Exception e)
    {
        string msg = "Exception: " + e;
        Debug.LogError(msg);
        Add(ErrorList, msg);
        if (OnExceptionEvent != null)
            OnExceptionEvent(e);
        return !Application.isEditor;
    }

    /// <summary>
    /// Called by Log for each line written; may run on any thread.
    /// </summary>
    public static void AddLog(LogType type, string msg)
    {
        if (type == LogType.Log)
        {
            Add(InfoList, msg);
            return;
        }
        if (type == LogType.Warning)
        {
            Add(WarningList, msg);
            return;
        }
        Add(ErrorList, msg);
        if (OnErrorEvent != null)
            OnErrorEvent(type, msg);
    }

    public static void ClearLogs()
    {
        lock (InfoList) InfoList.Clear();
        lock (WarningList) WarningList.Clear();
        lock (ErrorList) ErrorList.Clear();
    }

    static void Add(List<string> list, string msg)
    {
        lock (list)
        {
            if (list.Count >= MAX_LINES)
                list.RemoveAt(0);
            list.Add(msg);
        }
    }
}
