namespace ClientTests;

using resource;
using UnityEngine;
using Xunit;

/// <summary>
/// Objects built from bundles: a sound, a light-map texture, a prefab, a character with its
/// materials, and shaders by name; the use of the preloaded panels' bundles; a bundle entry kept
/// after its bundle was let go, a UI bundle without a main object, and a URL asked for again after
/// its item was cleared.
/// </summary>
[Collection("PlayerLoop")]
public class BundleTest
{
    [Fact]
    public void BundlesGiveSoundsTexturesPrefabsAndCharacters()
    {
        SharedContent.Open();
        ShaderManager.Init();
        var audio = BundleManager.GetBundle<AudioBundle>(AudioBundle.GetResName(90008));
        var tex = BundleManager.GetBundle<SingleBundle>("101_xinshoucun-near0.lm");
        var prefab = BundleManager.GetBundle<PrefabBundle>(PrefabBundle.GetResName("House01"));
        var hero = BundleManager.GetBundle<AnimatBundle>("hero1/sdr/tex1");
        Assert.True(SharedContent.Until(() => audio.IsDone && tex.IsDone && prefab.IsDone && hero.IsDone));
        Assert.Equal(1f, audio.Clip.length, 3);
        Assert.Equal("near0", ((Texture2D)tex.Build()).name);
        Assert.NotSame(prefab.Build(), prefab.Build());

        var go = (GameObject)hero.Build();
        Assert.Same(hero, AnimatBundle.GetBundle(go));
        Assert.Equal("hero1", AnimatBundle.GetSkeletonName(hero.Config));
        Assert.True(AnimatBundle.IsMeshNameExist("hero1/sdr/any"));
        AnimatBundle.SetMaterial(go, MaterialQuality.High);
        var body = go.GetComponentInChildren<SkinnedMeshRenderer>();
        Assert.Equal("tex1", body.sharedMaterial.mainTexture.name);
        Assert.True(AnimatBundle.ChangeToAlpha(body));
        Assert.Equal("Transparent/ZTest (Double Side)", body.sharedMaterial.shader.name);
        Assert.Equal("Mobile/Diffuse", ShaderManager.CreateMaterial("Diffuse").shader.name);
    }

    [Fact]
    public void PreloadedPanelsReportTheirBundlesInUse()
    {
        SharedContent.Open();
        // After a frame the list of logics is read again, with the new panel.
        SharedContent.Frame(0);
        var panel = new LoginRulePanel { need_preload = true };
        mygui2.UILogic.Preload();
        var ui = BundleManager.GetBundle<UIBundle2>("ui_login_rule_panel");
        Assert.True(SharedContent.Until(() => ui.IsDone));
        // Once read, the bundle's objects count as in use.
        Assert.NotNull(DownloadManager.GetDownload("ui_login_rule_panel").AllObjs);
        var map = new ResUseMap();
        mygui2.UILogic.CollectResUse(map);
        mygui2.UILogic.ClearPreload();
        Assert.NotEmpty(map.GetOrCreate("UILogic.Preload").GetObjs());
        System.GC.KeepAlive(panel);
    }

    [Fact]
    public void BundleEntryWithoutItsBundleLoadsNothingMore()
    {
        // As a partial unload leaves the entry: its objects kept, the bundle let go.
        var entry = new AssetBundleInfo("kept", new AssetBundle());
        entry.UnloadAB(false, true);
        Assert.Null(entry.MainObj);
        Assert.Null(entry.LoadObj("tex_0"));
        // An asynchronous load that gave no asset.
        entry.AddObj("info", null);
        Assert.Null(entry.LoadObj("info"));
    }

    [Fact]
    public void UiBundleWithoutMainBuildsNothing()
    {
        SharedContent.Open();
        var ui = BundleManager.GetBundle<UIBundle2>("bg_loading");
        Assert.True(SharedContent.Until(() => ui.IsDone));
        Assert.Null(ui.Build());
        Assert.Null(UIBundle2.CurrentBundleConfig);
    }

    [Fact]
    public void UrlAskedForAgainAfterItsItemWasClearedIsLoadedAnew()
    {
        SharedContent.Open();
        var url = "http://127.0.0.1:1/none.png";
        var first = DownloadManager.GetDownload(url);
        Assert.True(SharedContent.Until(() => first.IsDone));
        // What DownloadManager.CancelAll does to each cached item.
        first.ClearAll();
        var again = DownloadManager.GetDownload(url);
        Assert.NotSame(first, again);
        Assert.False(again.HasDestroy);
    }
}
