/*
 * Tests the timing helpers in-process with SharedContent frames. TweenUtils coroutines run as
 * Tasks, AnimUtils and AnimClipConfig look up clips and their lengths, and SkillConfigManager
 * reads hit times from a skill's frame list. The second test shows that a new tween under the key
 * PlayPress ends a running press tween and resets the scale.
 */
namespace ClientTests;

using System.Collections.Generic;
using BuildDefine;
using UnityEngine;
using Xunit;

/// <summary>
/// Tweens, animation timing and skill timing, as the game's scripts call them.
/// </summary>
[Collection("PlayerLoop")]
public class TimingTest
{
    [Fact]
    public void TweensAnimationTimesAndSkillTimes()
    {
        var go = new GameObject("tween");
        var task = Task.Run(TweenUtils.RotateY(go.transform, 90, 1));
        for (int i = 0; i < 5; i++) SharedContent.Frame(0.1f);
        // Five 0.1 s frames are half of the 1 s rotation, so the angle is 45 to the nearest
        // degree.
        Assert.Equal(45, go.transform.localEulerAngles.y, 0);
        SharedContent.Frame(0.6f);
        Assert.True(task.IsDone);
        Assert.Equal(90, go.transform.localEulerAngles.y, 2);
        float v = 0;
        // A 0.25 s step stops short of 1, while the following 0.5 s step reaches it and sets v to
        // exactly 1.
        Assert.False(TweenUtils.NearValue(ref v, 1, 0.25f, 2));
        Assert.True(TweenUtils.NearValue(ref v, 1, 0.5f, 2));
        Assert.Equal(1, v);

        var anim = go.AddComponent<Animation>();
        anim.clip = new AnimationClip { name = "jump_01" };
        // The name jump finds the jump_01 clip, and run finds nothing.
        Assert.Same(anim, AnimUtils.FindAnimation(go, "jump"));
        Assert.Null(AnimUtils.FindAnimation(go, "run"));
        AnimUtils.ReplayAnim(anim);
        AnimUtils.ResetAnim(anim);
        Assert.Equal(0f, AnimUtils.GetAnimTime(go));

        AnimClipConfig.ParseAnimTimeInfo(new Dictionary<string, string> { { "run.Length", "2" }, { "run.EventFire", "0.4" } });
        var info = AnimClipConfig.GetAnimTimeInfo("hero/run.anim");
        // The keys take the form name.Length and name.EventFire, and hero/run.anim finds the run
        // entry. walk.anim has no entry and gets a length of 1.
        Assert.Equal(new[] { 2f, 0.4f, 1.8f }, new[] { info.length, info.hit, info.end });
        Assert.Equal(1f, AnimClipConfig.GetAnimLength("walk.anim"));

        var skill = new SkillEffectObject();
        skill.name = "skill_1";
        skill.obj = new SkillConfig { time = 2, skill_phrase = new SkillPhrase { partical_list = new List<SkillFrameInfo> {
            new SkillFrameInfo { time = 0.3f, showHitAnim = true, hitEffect = "e1" },
            new SkillFrameInfo { time = 0.8f, showHitAnim = true, attackerEffect = "e2" } } } };
        SkillConfigManager.Init(new Object[] { skill });
        var cfg = SkillConfigManager.GetSkillConfig("skill_1");
        // The last hit is the later frame, at 0.8; with a null config the last hit time is 0.5.
        Assert.Equal(0.8f, SkillConfigManager.GetLastHitTime(cfg));
        Assert.Equal(new[] { 0.3f, 0.8f }, SkillConfigManager.GetHitTimes(cfg));
        Assert.Equal(WoundType.Body, SkillConfigManager.GetLastHitType(cfg));
        Assert.Equal(new[] { "e1", "e2" }, SkillConfigManager.InitTest());
        Assert.Null(SkillConfigManager.GetSkillConfig("none"));
        Assert.Equal(0.5f, SkillConfigManager.GetLastHitTime(null));
    }

    [Fact]
    public void PressTweenCutOffByANewOneLeavesTheScaleAtOne()
    {
        var go = new GameObject("press");
        go.PlayPress();
        SharedContent.Frame(0.05f);
        Assert.True(go.transform.localScale.x < 1);
        UTween.Tween(go, "PlayPress", TweenUtils.Shake(go.transform, 10, 1));
        // The new tween on the same key cuts off the press and restores a scale of one at once,
        // before any frame runs.
        Assert.Equal(Vector3.one, go.transform.localScale);
    }
}
