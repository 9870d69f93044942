/*
 * Exercises the drawing and device helpers one after another in a single test: code-drawn
 * textures, render-texture sizing, the shared screenshot, mesh clean-up, a dynamic texture loaded
 * from shared content, and the clipboard through the SDK. The screenshot checks need both handles
 * released before a new capture is taken.
 */
namespace ClientTests;

using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Graphics and device helpers: textures drawn in code, render targets, the shared screenshot,
/// meshes, dynamic textures and the clipboard.
/// </summary>
[Collection("PlayerLoop")]
public class GraphicsTest
{
    [Fact]
    public void TexturesCapturesAndDeviceHelpers()
    {
        var data = new TextureData(8, 8);
        data.FillColor(Color.white);
        data.ClearCircle(4, 4, 2, 1);
        data.Apply();
        // Buff is row-major, so the centre pixel (4, 4) sits at index 4 × 8 + 4 = 36; the circle
        // clears it, while the corner at index 0 keeps full alpha.
        Assert.Equal(0, data.Buff[4 * 8 + 4].a);
        Assert.Equal(1, data.Buff[0].a);

        var packed = TextureTools.PackTexturesOneLine(new List<Texture2D> { new Texture2D(2, 3), new Texture2D(4, 1) });
        // Packing in one row adds the widths, 2 + 4 = 6, and takes the tallest height, 3.
        Assert.Equal(new[] { 6, 3 }, new[] { packed.width, packed.height });

        var rt = RenderTextureUtils.Create("rt", 100, 40, false, 1, true);
        // With the last flag true, each side becomes a power of two below it: 100 becomes 64 and
        // 40 becomes 32.
        Assert.Equal(new[] { 64, 32 }, new[] { rt.width, rt.height });
        rt = RenderTextureUtils.Create("rs", 100, 60, false, 0.5f, false);
        // A scale of 0.5 halves each side: 100×60 becomes 50×30.
        Assert.Equal(new[] { 50, 30 }, new[] { rt.width, rt.height });

        var shot1 = new Screenshot(ScreenshotType.Scene);
        var shot2 = new Screenshot(ScreenshotType.Scene);
        Assert.NotNull(shot1.Texture);
        // Both handles share one capture.
        Assert.Same(shot1.Texture, shot2.Texture);
        var first = shot1.Texture;
        shot1.Release();
        shot2.Release();
        // The last release lets the capture go; the next handle takes a new one.
        Assert.NotSame(first, new Screenshot(ScreenshotType.Scene).Texture);

        var mesh = new Mesh { colors = new Color[3] };
        MeshUtils.ClearUnusedDatasForAnimat(mesh);
        // Clearing for animation drops the vertex colours.
        Assert.Null(mesh.colors);

        SharedContent.Open();
        var dyn = new DynTexture("share_texs");
        Assert.True(SharedContent.Until(() => dyn.IsDone));
        Assert.Equal("reflect_1", dyn.Texture.name);

        // SetClipboard goes through App.sdk, so an SDK is set first.
        App.sdk = new GameSdk();
        AppUtils.SetClipboard("copied");
        Assert.Equal("copied", GUIUtility.systemCopyBuffer);
    }
}
