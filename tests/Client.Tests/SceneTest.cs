namespace ClientTests;

using System.IO;
using resource;
using UnityEngine;
using Xunit;

/// <summary>
/// The starter scene: preloaded without objects, then built under the hidden root and shown with
/// its light map; a scene whose XML is missing fails without breaking the start; a cached XML gone
/// from disk is fetched from the server again, also after this session downloaded it.
/// </summary>
[Collection("PlayerLoop")]
public class SceneTest
{
    [Fact]
    public void StarterSceneLoadsAndShowsWithItsLightMap()
    {
        SharedContent.Open();
        var preload = BundleManager.GetSceneBundle_Empty("101_xinshoucun");
        Assert.True(SharedContent.Until(() => preload.IsDone));
        Assert.False(preload.HasError);
        Assert.Null(preload.GetRoot());
        Assert.Equal(16, preload.GetMapMask().Length);

        var scene = BundleManager.GetSceneBundle("101_xinshoucun", false);
        Assert.True(SharedContent.Until(() => scene.IsDone));
        var house = scene.Find("house01", true);
        Assert.Equal(new Vector3(2, 0, 3), house.transform.localPosition);
        Assert.NotEqual(Vector3.zero, scene.GetRoot().transform.position);
        scene.Visible = true;
        Assert.Equal(Vector3.zero, scene.GetRoot().transform.position);
        var slot = house.GetComponent<MeshRenderer>().lightmapIndex;
        Assert.Equal("near0", LightmapSettings.lightmaps[slot].lightmapNear.name);
        scene.Destroy();
    }

    [Fact]
    public void SceneWithoutItsXmlFailsCleanly()
    {
        using (var run = new PlayerRun(assets => File.Delete(Path.Combine(assets, "Cdn", "share_res", "scenes", "101_xinshoucun.xml"))))
        {
            Assert.True(run.WaitFor("Bundle load failed, config:101_xinshoucun"), run.Log);
            Assert.DoesNotContain("Exception", run.Log);
            run.Quit();
        }
    }

    [Fact]
    public void CachedXmlGoneFromDiskIsFetchedAgainEachTime()
    {
        SharedContent.Open();
        using var run = new PlayerRun();
        // The entry as the server's list gives it: the published file at the run's CDN address.
        var cached = FileManager.FindFileInfo("scenes/101_xinshoucun.xml");
        var line = FileListUtils.FormatLine(cached.rel_pathname, cached.version_str, cached.size);
        var info = FileListUtils.ParseFilelist("http://127.0.0.1:" + run.Port + "/cdn/share_res/", line)[cached.rel_pathname];
        var path = Path.Combine(CacheManager.GetAssetPath(), info.rel_pathname);
        for (int i = 0; i < 2; i++)
        {
            File.Delete(path);
            var item = new DownloadItem(info, false);
            Assert.True(SharedContent.Until(() => { item.UpdateLoading(); return item.IsDone; }));
            Assert.Null(item.Error);
            Assert.True(File.Exists(path));
        }
    }

    [Fact]
    public void LightMapEntriesTakeFreeSlotRuns()
    {
        var a = new LightmapEntry("a", 2);
        var b = new LightmapEntry("b", 3);
        Assert.True(a.Create(false) && b.Create(false));
        Assert.Equal(a.DataStart + 2, b.DataStart);
        a.Destroy();
        var c = new LightmapEntry("c", 1);
        Assert.True(c.Create(false));
        Assert.Equal(a.DataStart, c.DataStart);
        Assert.False(new LightmapEntry("big", 300).Create(false));
        b.SetVisible(true);
        Assert.Equal(b.DataStart + 3, LightmapSettings.lightmaps.Length);
        // Renderers without a light map keep their index; the others move into b's range.
        var go = new GameObject("lm");
        go.AddComponent<MeshRenderer>().lightmapIndex = 1;
        var unlit = new GameObject("unlit");
        unlit.transform.parent = go.transform;
        unlit.AddComponent<MeshRenderer>().lightmapIndex = -1;
        b.SetLightmapProps(go);
        Assert.Equal(b.DataStart + 1, go.GetComponent<MeshRenderer>().lightmapIndex);
        Assert.Equal(-1, unlit.GetComponent<MeshRenderer>().lightmapIndex);
        b.SetVisible(false);
        b.Destroy();
        c.Destroy();
    }
}
