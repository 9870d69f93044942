/*
 * Runs a callback once a bundle, a resource pack or a download item reports IsDone. If it already
 * has, the callback runs immediately and synchronously; otherwise Task.Run drives a private
 * coroutine that polls IsDone until it turns true. DelayAddGameObject uses this to build a prefab
 * bundle and attach the result under a parent once it has loaded. The remaining helpers scan lists
 * of download items for completion, progress, errors or a name, and read every TextAsset out of an
 * AssetBundle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using resource;

public static class DownloadHelper
{
	public delegate void LoadAssetBundleCallback(DownloadItem item,object param);
	public delegate void AddHeadPicCallback(Texture2D tex,object param);
    public delegate void AddPicListCallback(List<Texture2D> picList, object param);

    public delegate void AddAnimationCallback( AnimationClip clip, object param);

    public delegate void AsyncSetTextureCallback(Texture2D tex);

    public delegate void WaitBundleCallback(resource.BaseBundle bundle, object param);

    /// <summary>
    /// The callback may run before WaitBundle returns, so callers must set up any state it reads
    /// before calling.
    /// </summary>
    public static void WaitBundle(resource.BaseBundle b, WaitBundleCallback callback, object param)
    {
        if (b.IsDone) callback(b, param);
        else Task.Run(WaitBundleLoop(b, callback, param));
    }

    public static void DelayAddGameObject(GameObject parent_go, resource.BaseBundle child_bundle)
    {
        WaitBundle(child_bundle, DelayAddGameObjectCallback, parent_go);
    }

    /// <summary>
    /// Resolves res_id to a bundle name through PrefabBundle.GetResName and fetches that bundle,
    /// passing false as the second argument, before waiting.
    /// </summary>
    public static void DelayAddGameObject(GameObject parent_go, string res_id)
    {
        string child_res = resource.PrefabBundle.GetResName(res_id);
        resource.PrefabBundle child_bundle = resource.BundleManager.GetBundle<resource.PrefabBundle>(child_res, false);
        DelayAddGameObject(parent_go, child_bundle);
    }

    static void DelayAddGameObjectCallback(resource.BaseBundle child_bundle, object param)
    {
        GameObject parent_go = param as GameObject;
        // Unity's overloaded bool test is false when the parent was destroyed while the bundle
        // loaded; in that case the child is never built.
        if (parent_go)
        {
            GameObject child_go = child_bundle.Build() as GameObject;
            if (child_go)
            {
                // worldPositionStays false keeps the child's local position, rotation and scale as
                // authored in the prefab.
                child_go.transform.SetParent(parent_go.transform, false);
                child_go.SetActive(true);
            }
            else Log.LogError("DelayAddGameObjectCallback, failed:" + child_bundle.Config);
        }
    }

    public static void WaitPack(ResPack pack, Action callback)
    {
        if (pack.IsDone) callback();
        else Task.Run(WaitPackLoop(pack, callback));
    }

    public delegate void AddSingleWWWCallback(DownloadItem item, object context);

    public static void AddSingleWWW(string name, AddSingleWWWCallback callback, object context)
    {
        // Fetches the item, passing false as the second argument, then waits for it the same way
        // WaitBundle does.
        DownloadItem item = DownloadManager.GetDownload(name, false);
        if (item.IsDone) callback(item, context);
        else Task.Run(AddSingleWWWLoop(item, callback, context));
    }

    /// <summary>
    /// An empty list counts as all done.
    /// </summary>
    public static bool IsAllDone(List<DownloadItem> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            DownloadItem item = list[i];
            if (!item.IsDone)
            {
                return false;
            }
        }
        return true;
    }

    public static bool IsAllDone(List<PrefabBundle> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            PrefabBundle pb = list[i];
            if (!pb.IsDone)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Sums item.GetLoaded over the list. Divided by GetTotal it gives progress, e.g. 30 of 120 is
    /// 0.25. An empty list gives 0 for both.
    /// </summary>
    public static float GetLoaded(List<DownloadItem> list)
    {
        float loaded = 0;
        for (int i = 0; i < list.Count; i++)
        {
            DownloadItem item = list[i];
            loaded += item.GetLoaded();
        }
        return loaded;
    }

    public static float GetTotal(List<DownloadItem> list)
    {
        float total = 0;
        for (int i = 0; i < list.Count; i++)
        {
            DownloadItem item = list[i];
            total += item.GetTotal();
        }
        return total;
    }

    /// <summary>
    /// Returns the first item, in list order, whose HasError is set, or null when none has one.
    /// </summary>
    public static DownloadItem GetErrorItem(List<DownloadItem> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            DownloadItem item = list[i];
            if (item.HasError)
            {
                return item;
            }
        }
        return null;
    }

    public static bool HasError(List<DownloadItem> list)
    {
        return GetErrorItem(list) != null;
    }

    /// <summary>
    /// Exact, case-sensitive match on BaseName; the first match wins.
    /// </summary>
    public static DownloadItem FindItem(List<DownloadItem> list, string name)
    {
        for (int i = 0; i < list.Count; i++)
        {
            DownloadItem item = list[i];
            if (item.BaseName == name)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Loads every object in the bundle and keeps only the TextAssets, keyed by object name. Two
    /// text assets with the same name make Dictionary.Add throw ArgumentException.
    /// </summary>
    public static Dictionary<string, string> LoadAllTextAssets(AssetBundle ab)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        UnityEngine.Object[] objs = ab.LoadAll();
        foreach (UnityEngine.Object obj in objs)
        {
            if (obj is TextAsset)
            {
                dict.Add(obj.name, (obj as TextAsset).text);
            }
        }
        return dict;
    }

    //私有接口
    static IEnumerator WaitBundleLoop(resource.BaseBundle b, WaitBundleCallback callback, object param)
    {
        while (!b.IsDone) yield return 100;
        // IsDone is re-tested each time Task.Run resumes the loop. The callback runs once, on the
        // first resume that sees it true, and never runs if the bundle stays unfinished.
        callback(b, param);
    }

    static IEnumerator WaitPackLoop(ResPack pack, Action callback)
    {
        while (!pack.IsDone) yield return 100;
        callback();
    }

    static IEnumerator AddSingleWWWLoop(DownloadItem item, AddSingleWWWCallback callback, object context)
    {
        while (!item.IsDone) yield return 100;
        // Same polling as the two loops above, for a single download item.
        callback(item, context);
    }
}
