/*
 * Each test opens the shared content and advances frames by polling SharedContent.Until until an
 * effect's state changes. The manager's limits are set between AddEffect calls, so the order of
 * calls decides which effects get evicted.
 */
namespace ClientTests;

using mygui2;
using UnityEngine;
using Xunit;

/// <summary>
/// Effects: played once at a place and cleaned up, played on list items, and evicted by the
/// manager's limits.
/// </summary>
[Collection("PlayerLoop")]
public class EffectTest
{
    [Fact]
    public void EffectPlaysForItsDurationThenGoesBackToTheCache()
    {
        SharedContent.Open();
        var mgr = SimpleEffectManager.CreateInstance("effects");
        // The fourth argument is the play time in seconds, so this effect stops on its own after
        // half a second.
        var eft = mgr.AddEffect("34071480", new Vector3(1, 2, 3), 0, 0.5f);
        Assert.True(SharedContent.Until(() => eft.IsVisible));
        Assert.Equal(new Vector3(1, 2, 3), eft.transform.position);
        Assert.Same(eft.transform, eft.GO.transform.parent);
        Assert.True(eft.GO.activeSelf);
        Assert.True(SharedContent.Until(() => eft.IsStopped));
        // A stopped effect has no transform left, and its prefab waits in the cache under
        // "prefab_" followed by the effect id.
        Assert.Null(eft.transform);
        Assert.NotNull(SimpleEffect.GetFromCache("prefab_34071480"));
    }

    [Fact]
    public void ItemEffectIsHiddenOutsideAPanelAndFreed()
    {
        SharedContent.Open();
        var item = new GameObject("item");
        item.SetItemEffect("eft", "34071480", true);
        var holder = item.transform.Find("eft");
        Assert.True(SharedContent.Until(() => holder.childCount == 1));
        SharedContent.Frame(0.1f);
        var go = holder.GetChild(0);
        // The item is in no panel, so its effect is parked at UIManager.HidePos.
        Assert.Equal(UIManager.HidePos, go.position);
        item.SetItemEffect("eft", "34071480", false);
        // Turning the effect off removes the holder child named after it.
        Assert.Null(item.transform.Find("eft"));
    }

    [Fact]
    public void ManagerEvictsTheOldestSameAndTheSoonestEnding()
    {
        SharedContent.Open();
        var mgr = SimpleEffectManager.CreateInstance("effects");
        // With MaxSame at 2, the third effect with the same id evicts the oldest one, e1.
        mgr.MaxSame = 2;
        var e1 = mgr.AddEffect("34071480", Vector3.zero, 0, 10);
        var e2 = mgr.AddEffect("34071480", Vector3.zero, 0, 10);
        var e3 = mgr.AddEffect("34071480", Vector3.zero, 0, 10);
        mgr.MaxSame = 10;
        // With MaxCount at 3 and e2, e3 and e4 alive, adding e5 makes four. The effect that would
        // end soonest goes: e4, with 5 s against 10 and 20.
        mgr.MaxCount = 3;
        var e4 = mgr.AddEffect("34071480", Vector3.zero, 0, 5);
        var e5 = mgr.AddEffect("34071480", Vector3.zero, 0, 20);
        Assert.True(SharedContent.Until(() => e1.IsStopped && e4.IsStopped));
        Assert.False(e2.IsStopped || e3.IsStopped || e5.IsStopped);
        // LeaveScene stops every effect that is still playing.
        mgr.LeaveScene();
        Assert.True(e2.IsStopped && e3.IsStopped && e5.IsStopped);
    }
}
