namespace ClientTests;

using UnityEngine;
using Xunit;

public class GeometryTest
{
    [Fact]
    public void LinePointsAndDistance()
    {
        Assert.Equal(new[] { 0, 0, 1, 1, 2, 1, 3, 2, 4, 2 }, LineUtils.GetPoints(0, 0, 4, 2).ToArray());
        Assert.Equal(2f, LineUtils.PointToLineDistance(0, 0, 4, 0, 2, 2), 3);
        Assert.Equal(2f, FastSqrt.Sqrt(4), 2);
    }

    [Fact]
    public void FloatPositionPicksFirstSpotInsideBounds()
    {
        var bounds = new Rect(0, 0, 300, 200);
        // MENU tries spot 7 first: right of the anchor, top aligned.
        Assert.Equal(new Vector2(140, 50), StageTool.showFloatPosition(bounds, 100, 50, 40, 20, 60, 30, StageTool.MENU));
        // Anchor at the right edge: spot 6 (left of it) is the first that fits.
        Assert.Equal(new Vector2(180, 50), StageTool.showFloatPosition(bounds, 240, 50, 60, 20, 60, 30, StageTool.MENU));
        // Too tall for every spot: spot 7 fits across, so it is pinned to the bottom of bounds.
        Assert.Equal(new Vector2(140, 10), StageTool.showFloatPosition(bounds, 100, 50, 40, 20, 60, 190, StageTool.MENU));
    }
}
