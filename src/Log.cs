/*
 * Format-string logger over the engine's Debug output. Every line written also goes to
 * MyExpception, which keeps the recent info, warning and error lines for log reports and raises
 * OnErrorEvent for errors. Enable switches info, UI and warning lines (errors always pass), and
 * EnableGameState switches the start-up state trace. AddTempLog keeps a few recent lines apart,
 * without writing them, for exception reports.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Log
{
    /// <summary>
    /// Info, UI and warning lines are written only while this is on.
    /// </summary>
    public static bool Enable = true;
    public static bool EnableGameState = true;

    const int MAX_TEMP_LOG = 20;
    static Queue<string> _temp_logs = new Queue<string>();

    public static void LogInfo(string fmt, params object[] args)
    {
        if (Enable) Write(LogType.Log, Format(fmt, args));
    }

    public static void LogUI(string fmt, params object[] args)
    {
        if (Enable) Write(LogType.Log, "[UI]" + Format(fmt, args));
    }

    public static void LogGameState(string fmt, params object[] args)
    {
        if (EnableGameState) Write(LogType.Log, "[STATE]" + Format(fmt, args));
    }

    public static void LogWarning(string fmt, params object[] args)
    {
        if (Enable) Write(LogType.Warning, Format(fmt, args));
    }

    public static void LogError(string fmt, params object[] args)
    {
        Write(LogType.Error, Format(fmt, args));
    }

    /// <summary>
    /// Keeps the line among the last MAX_TEMP_LOG ones; GetTempLog joins them with " | ".
    /// </summary>
    public static void AddTempLog(string fmt, params object[] args)
    {
        string line = Format(fmt, args);
        lock (_temp_logs)
        {
            _temp_logs.Enqueue(line);
            if (_temp_logs.Count > MAX_TEMP_LOG)
                _temp_logs.Dequeue();
        }
    }

    public static string GetTempLog()
    {
        lock (_temp_logs)
        {
            return string.Join(" | ", _temp_logs.ToArray());
        }
    }

    /// <summary>
    /// A call without arguments keeps fmt as it is, so text holding braces can be logged. A single
    /// null argument arrives as a null array. A format error keeps the text and the arguments.
    /// </summary>
    static string Format(string fmt, object[] args)
    {
        if (args == null)
            args = new object[] { null };
        if (args.Length == 0 || fmt == null)
            return fmt;
        try
        {
            return string.Format(fmt, args);
        }
        catch (FormatException)
        {
            return fmt + " " + string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a.ToString()));
        }
    }

    static void Write(LogType type, string msg)
    {
        if (type == LogType.Error)
            Debug.LogError(msg);
        else if (type == LogType.Warning)
            Debug.LogWarning(msg);
        else
            Debug.Log(msg);
        MyExpception.AddLog(type, msg);
    }
}
