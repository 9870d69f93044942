namespace ClientTests;

/*
 * The shared resources as a first start leaves them on the device, opened in-process: one start of
 * the program fills a data folder, then the shared file list it kept, the cache and the bundled
 * local assets give the resource layer what it loads from, so bundles are built from the published
 * content.
 */
using System;
using System.Diagnostics;
using System.IO;
using resource;
using UnityEngine;

public static class SharedContent
{
    static string s_Data;

    /// <summary>Opens the cached resources (starting the program once per test run).</summary>
    public static void Open()
    {
        if (s_Data == null)
        {
            using (var run = new PlayerRun())
            {
                run.WaitFor("[STATE]LoginControl.Start");
                run.Quit();
                s_Data = run.DataDir;
            }
            // The cached files only: the device's settings stay out of the tests in this process.
            File.Delete(Path.Combine(s_Data, "PlayerPrefs.txt"));
            Application.Configure(Path.Combine(PlayerRun.Root, "Assets"), Path.Combine(PlayerRun.Root, "Assets", "StreamingAssets"), s_Data, Path.Combine(s_Data, "cache"));
            CacheManager.InitCache();
            var local = "file:///" + Path.Combine(Application.streamingAssetsPath, "local_assets") + "/";
            var local_list = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "local_assets", FileList.GetFilename(1)));
            CacheManager.SetExtraFilelist(FileListUtils.ParseFilelist(local, local_list));
            var list = new FileList();
            var text = File.ReadAllText(Path.Combine(CacheManager.GetAssetPath(), Config.ShareAssetPath + "-" + FileList.GetFilename(1)));
            var parse = list.Parse(CacheManager.GetAssetPath(), text, "data/");
            while (parse.MoveNext()) { }
            CacheManager.BuildCacheList(list.rel_pathname_map);
            FileManager.SetFilelist(list, false);
            DownloadManager.Init();
        }
        BundleManager.Init();
    }

    /// <summary>Runs frames of 1/30 s until done is true; false after about five seconds.</summary>
    public static bool Until(Func<bool> done)
    {
        var watch = Stopwatch.StartNew();
        while (!done())
        {
            if (watch.Elapsed.TotalSeconds > 5) return false;
            Frame(1f / 30);
        }
        return true;
    }

    public static void Frame(float dt)
    {
        PlayerLoop.Step(dt);
        Task.UpdateAll();
        System.Threading.Thread.Sleep(1);
    }
}
