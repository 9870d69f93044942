/*
 * Connects to a Java crash-handler class on Android: initialisation passes it the current Unity
 * activity, and AddCustomInfo attaches key-value notes that appear with crash reports.
 * TryReportCrash reads crash.txt from the local save folder, joins its lines with '|' and passes
 * the text to the platform reporter. Both the Java class and the activity are looked up on first
 * use and then cached in static fields.
 */
using UnityEngine;
using System;
using System.IO;

public static class KLCrashReport
{
  static AndroidJavaClass s_java_CrashHandler;
  static private AndroidJavaClass javaCrashHandler
  {
    get
    {
      if (s_java_CrashHandler == null) s_java_CrashHandler = new AndroidJavaClass("com.seltenor.tools.crashhandler.CrashHandler");
      return s_java_CrashHandler;
    }
  }

  static AndroidJavaObject s_java_activity;
  static private AndroidJavaObject javaCurrentActivity
  {
    get
    {
      if (s_java_activity == null)
      {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        s_java_activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
      }
      return s_java_activity;
    }
  }

  /// <summary>
  ///  初始化Android崩溃捕捉库
  /// </summary>
  static public void Init()
  {
    javaCrashHandler.CallStatic("init", javaCurrentActivity);
  }

  /// <summary>
  /// 获取Android崩溃捕捉库的版本
  /// </summary>
  /// <returns></returns>
  static public string GetVersion()
  {
    return javaCrashHandler.CallStatic<string>("getJniVersion");
  }

  /// <summary>
  /// 自定义额外的key,value，便于上报时记录。
  /// 效果： 崩溃报告 -> 自定义 -> #key = #value。
  /// </summary>
  /// <param name="key"></param>
  /// <param name="value"></param>
  public static void AddCustomInfo(string key, string value, bool add_buggly = false)
  {
    if (Application.isEditor) return;
    // The current short time string is appended, so each stored value also records when it was
    // last set.
    value = value + " " + System.DateTime.Now.ToShortTimeString();
    if (add_buggly)
    {
      BaseMM.sdk.addBugglyData(key, value);
    }
    javaCrashHandler.CallStatic("AddCustomInfo", key, value);
  }

  /// <summary>
  /// 自动解析崩溃报告（完成解析并删除crash.txt）
  /// </summary>
  public static void TryReportCrash()
  {
    if (Application.isEditor) return;
    if (!BaseMM.report.IsPlatformReportEnabled) return;
    try
    {
      var fname = Path.Combine(App.GetLocalSavePath(null), "crash.txt");
      if (File.Exists(fname))
      {
        var lines = File.ReadAllLines(fname);
        var content = String.Join("|", lines);
        // The file is deleted only in the completion callback, so if reporting never finishes, the
        // same file is read and sent again on the next call.
        BaseMM.report.ReportCrash(content, ()=>{
          File.Delete(fname);
        });
      }
    }
    catch (System.Exception)
    {
    }
  }
}
