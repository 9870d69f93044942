/*
 * Builds plain-text diagnostic reports on memory, the device, build settings, paths and loaded
 * resources, and writes them to the game log. Each public entry point creates a StringBuilder and
 * passes it to private helpers. The helpers take a prefix and append one indented line per value,
 * so the same text can be nested inside the larger GetAllInfo report. The Dump methods log their
 * text instead of returning it. UnloadAndGC is a coroutine and does nothing until something steps
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using UnityEngine;
using resource;

public static class MySystemInfo
{
    public static string GetMemoryInfo()
    {
        StringBuilder sb = new StringBuilder();
        GetMemoryInfo(sb, "");
        return sb.ToString();
    }

    /// <summary>
    /// Appends a header and seven byte counts, each indented two spaces past prefix. N0 prints
    /// whole numbers with the current culture's group separators, so 1234567 shows as 1,234,567
    /// where the separator is a comma. GetTotalMemory(false) does not force a collection first, so
    /// the figure can include garbage that has not been collected yet.
    /// </summary>
    static void GetMemoryInfo(StringBuilder sb, string prefix)
    {
        sb.AppendFormat ("{0}MemoryInfo\n", prefix);
        sb.AppendFormat ("{0}  GC.GetTotalMemory:{1:N0}\n", prefix, GC.GetTotalMemory (false));
        sb.AppendFormat ("{0}  Profiler.usedHeapSize:{1:N0}\n", prefix, Profiler.usedHeapSize);
        sb.AppendFormat ("{0}  Profiler.GetMonoHeapSize:{1:N0}\n", prefix, Profiler.GetMonoHeapSize ());
        sb.AppendFormat ("{0}  Profiler.GetMonoUsedSize:{1:N0}\n", prefix, Profiler.GetMonoUsedSize ());
        sb.AppendFormat ("{0}  Profiler.GetTotalAllocatedMemory:{1:N0}\n", prefix, Profiler.GetTotalAllocatedMemory ());
        sb.AppendFormat ("{0}  Profiler.GetTotalReservedMemory:{1:N0}\n", prefix, Profiler.GetTotalReservedMemory ());
        sb.AppendFormat ("{0}  Profiler.GetTotalUnusedReservedMemory:{1:N0}\n", prefix, Profiler.GetTotalUnusedReservedMemory ());
    }

    public static string GetMemoryStr()
    {
        // Bytes per mebibyte. Integer division drops the remainder, so 52,428,800 bytes prints as
        // 50 and 1,572,863 prints as 1.
        int bytes_per_mb = 1024 * 1024;
        // Gives a compact line such as mem:50,120/200, with the managed heap first and then total
        // allocated over total reserved.
        return string.Format("mem:{0},{1}/{2}", System.GC.GetTotalMemory(false)/bytes_per_mb, Profiler.GetTotalAllocatedMemory()/bytes_per_mb, Profiler.GetTotalReservedMemory()/bytes_per_mb);
    }

    public static void DumpLeakMemory()
    {
        Log.LogInfo("---- DumpLeakMemory ----");
        Log.LogInfo(GetMemoryInfo());
        Log.LogInfo(LeakManager.Dump());
    }

    public static void DumpResInfo()
    {
        // Each manager appends its own two-space-indented section to the shared builder, and the
        // whole report is logged once at the end.
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("DumpResInfo:\n");
        global::mygui2.MyPanel2.DumpPanelRes(sb, "  ");
        BundleManager.DumpBundles(sb, "  ");
        DownloadManager.DumpItems(sb, "  ");
        AssetBundleManager.Dump(sb, "  ");
        Log.LogInfo(sb.ToString());
    }

    /// <summary>
    /// line_end sets the separator between entries, so a caller can use something other than a
    /// newline.
    /// </summary>
    public static string GetSystemInfo(string line_end = "\n")
    {
        StringBuilder sb = new StringBuilder();
        GetSystemInfo(sb, "", line_end);
        return sb.ToString();
    }

    static void GetSystemInfo(StringBuilder sb, string prefix, string line_end = "\n")
    {
        sb.AppendFormat("{0}SystemInfo{1}", prefix, line_end);
        Type type = typeof(SystemInfo);
        // Besides building the returned text, the method also logs a fixed set of device fields
        // and every readable property, one log call per value.
        Log.LogInfo("deviceModel:{0} ", SystemInfo.deviceModel);
        Log.LogInfo("deviceName:{0} ", SystemInfo.deviceName);
        Log.LogInfo("deviceType:{0} ", SystemInfo.deviceType);
        Log.LogInfo("deviceUniqueIdentifier:{0} ", SystemInfo.deviceUniqueIdentifier);
        Log.LogInfo("graphicsDeviceID:{0} ", SystemInfo.graphicsDeviceID);
        Log.LogInfo("graphicsDeviceName:{0} ", SystemInfo.graphicsDeviceName);
        Log.LogInfo("graphicsDeviceVendor:{0} ", SystemInfo.graphicsDeviceVendor);
        Log.LogInfo("graphicsDeviceVendorID:{0} ", SystemInfo.graphicsDeviceVendorID);
        Log.LogInfo("graphicsDeviceVersion:{0} ", SystemInfo.graphicsDeviceVersion);
        Log.LogInfo("graphicsMemorySize:{0} ", SystemInfo.graphicsMemorySize);
        Log.LogInfo("processorCount:{0} ", SystemInfo.processorCount);
        Log.LogInfo("processorType:{0} ", SystemInfo.processorType);
        Log.LogInfo("systemMemorySize:{0} ", SystemInfo.systemMemorySize);
        Log.LogInfo("operatingSystem:{0} ", SystemInfo.operatingSystem);
        // Reflection walks every public property of SystemInfo, so properties the engine adds show
        // up without code changes. They are static, so GetValue gets a null target and no index
        // arguments.
        PropertyInfo[] propinfos = type.GetProperties();
        for(int i=0; i < propinfos.Length; i++)
        {
            var pi = propinfos[i];
            Log.LogInfo("info name:{0} canread:{1} ", pi.Name, pi.CanRead);
            // Properties without a getter are logged by name only, because reading their value
            // would throw.
            if(pi.CanRead) {
                Log.LogInfo(" value:{2} ", pi.Name, pi.CanRead, pi.GetValue(null, null));
                sb.AppendFormat("{0}  {1}:{2}{3}", prefix, pi.Name, pi.GetValue(null, null), line_end);
            }
        }
        sb.AppendFormat("{0}  ScreenSize:{1}x{2}{3}", prefix, Screen.width, Screen.height, line_end);
        sb.AppendFormat("{0}  need_load_font:{1}{2}", prefix, BaseApp.need_load_font, line_end);
        sb.AppendFormat("{0}  first_run_time:{1}{2}", prefix, BaseApp.GetFirstRunTime(), line_end);
        sb.AppendFormat("{0}  now_time:{1}{2}", prefix, TimeUtils.ToDateTimeStr(DateTime.Now), line_end);
        sb.AppendFormat("{0}  operatingSystem:{1}{2}", prefix, SystemInfo.operatingSystem, line_end);
        sb.AppendFormat("{0}  deviceModel:{1}{2}", prefix, SystemInfo.deviceModel, line_end);
    }

    public static void DumpAllInfo()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("DumpAllInfo\n");
        GetAllInfo(sb);
        Log.LogInfo(sb.ToString());
    }

    /// <summary>
    /// Appends sections in a fixed order: build settings, app config, report flags and device
    /// location, graphics, application paths, quality and shader details, then the full memory and
    /// system reports. The caller owns the builder and decides where the text goes.
    /// </summary>
    public static void GetAllInfo(StringBuilder sb)
    {
        // -------- BuilderConfig --------
        sb.AppendFormat("BuilderConfig\n");
        sb.AppendFormat("  app_name:{0}\n", BuilderConfig.app_name);
        sb.AppendFormat("  app_id_prefix:{0}\n", BuilderConfig.app_id_prefix);
        sb.AppendFormat("  area_id:{0}\n", BuilderConfig.area_id);
        sb.AppendFormat("  lang_id:{0}\n", BuilderConfig.lang_id);
        sb.AppendFormat("  ly_name:{0}\n", BuilderConfig.ly_name);
        sb.AppendFormat("  local_version:{0}\n", BuilderConfig.local_version);
        sb.AppendFormat("  script_define:{0}\n", BuilderConfig.script_define);
        sb.AppendFormat("  app_ext:{0}\n", BuilderConfig.app_ext);
        sb.AppendFormat("  os_name:{0}\n", BuilderConfig.os_name);
        sb.AppendFormat("  GetAppId:{0}\n", BuilderConfig.GetAppId());
        sb.AppendFormat("  GetVersionAndLianYun:{0}\n", BuilderConfig.GetVersionAndLianYun());
        // -------- App.config --------
        sb.AppendFormat("AppConfig\n");
        sb.AppendFormat("  res_url:{0}\n", Config.res_url);
        sb.AppendFormat("  tex_quality:{0}\n", App.config.tex_quality);

        // -------- App.server_config --------
        sb.AppendFormat("ServerConfig\n");
        sb.AppendFormat("  platform-report:{0}\n", BaseMM.report.IsPlatformReportEnabled);
        sb.AppendFormat("  game_report:{0}\n", BaseMM.report.IsGameReportEnabled);
        sb.AppendFormat("  device_location_id:{0}\n", App.GetDeviceLocationId());
        sb.AppendFormat("  device_lang_id:{0}\n", App.GetDeviceLangId());

        // -------- system graphic --------
        sb.AppendFormat("Graphic\n");
        sb.AppendFormat("  deviceName:{0}\n", SystemInfo.deviceName);
        sb.AppendFormat("  deviceModel:{0}\n", SystemInfo.deviceModel);
        sb.AppendFormat("  graphicsDeviceName:{0}\n", SystemInfo.graphicsDeviceName);
        sb.AppendFormat("  graphicsDeviceVersion:{0}\n", SystemInfo.graphicsDeviceVersion);
        sb.AppendFormat("  graphicsShaderLevel:{0}\n", SystemInfo.graphicsShaderLevel);
        sb.AppendFormat("  graphicsMemorySize:{0}\n", SystemInfo.graphicsMemorySize);

        sb.AppendFormat("Application\n");
        // GetFullPath(".") resolves the process's current working directory, which can differ from
        // dataPath.
        sb.AppendFormat("  cur_path:{0}\n", System.IO.Path.GetFullPath("."));
        sb.AppendFormat("  dataPath:{0}\n", Application.dataPath);
        sb.AppendFormat("  streamingAssetsPath:{0}\n", Application.streamingAssetsPath);
        sb.AppendFormat("  temporaryCachePath:{0}\n", Application.temporaryCachePath);
        sb.AppendFormat("  persistentDataPath:{0}\n", Application.persistentDataPath);
        sb.AppendFormat("  systemLanguage:{0}\n", Application.systemLanguage);


        // ----------Others --------------
        sb.AppendFormat("Others\n");
        sb.AppendFormat("  CanUseCutout:{0}\n", ShaderManager.CanUseCutout);
        sb.AppendFormat("  OpenGL-ver:{0}\n", ShaderManager.GetOpenGLVersion());
        sb.AppendFormat("  IsLowMem:{0}\n", QualityUtils.IsLowMem);
        sb.AppendFormat("  GetQualityLevel:{0}\n", QualitySettings.GetQualityLevel());
        sb.AppendFormat("  flielist-name:{0}\n", FileList.Filename);

        GetMemoryInfo(sb, "");
        GetSystemInfo(sb, "", "\n");
    }

    /// <summary>
    /// Unloading is asynchronous, so this yields once per frame until the operation is done. Only
    /// then does it run a full collection, so memory freed by the unload is reclaimed in the same
    /// pass. Calling it directly only creates the iterator, so a coroutine runner must start it.
    /// </summary>
    public static IEnumerator UnloadAndGC()
    {
        AsyncOperation aop = Resources.UnloadUnusedAssets();
        while(!aop.isDone) {
            yield return null;
        }
        GC.Collect();
    }
}
