/*
 * Drives legacy Animation components by sampling clips directly onto their GameObject, which poses
 * the object at an exact time instead of relying on normal playback. The reset, stop and replay
 * helpers act once. The PlayAnim overloads are coroutines that resample every frame until the end
 * of the clip is reached, so they must be run through StartCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public static class AnimUtils
{
    /// <summary>
    /// Stopping first keeps playback from overwriting the pose, and sampling at time 0 then shows
    /// the first frame.
    /// </summary>
    public static void ResetAnim(Animation anim)
    {
        if (anim && anim.clip)
        {
            anim.Stop();
            anim.gameObject.SampleAnimation(anim.clip, 0);
        }
    }

    /// <summary>
    /// rate is a fraction of the clip length and is not clamped here: 0.5 on a 2-second clip
    /// samples at 1 second.
    /// </summary>
    public static void StopAnim(Animation anim, float rate)
    {
        var go = anim.gameObject;
        var clip = anim.clip;
        if (go && clip)
        {
            anim.Stop();
            go.SampleAnimation(clip, rate * clip.length);
        }
    }

    /// <summary>
    /// Stop rewinds the default clip, so Play restarts it from the beginning rather than continuing
    /// from where it was.
    /// </summary>
    public static void ReplayAnim(Animation anim)
    {
        if (anim)
        {
            anim.Stop();
            anim.Play();
        }
    }

    /// <summary>
    /// A null filter returns the first Animation in the hierarchy. Otherwise the method returns the
    /// first Animation whose default clip name contains the filter, or null when none matches.
    /// </summary>
    public static Animation FindAnimation(GameObject go, string clip_name_filter)
    {
        if (clip_name_filter == null) return go.GetComponentInChildren<Animation>();
        var list = go.GetComponentsInChildren<Animation>();
        for (int i = 0; i < list.Length; i++)
        {
            var a = list[i];
            if (a.clip != null && a.clip.name.Contains(clip_name_filter))
            {
                return a;
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike the other StopAnim, this one does not stop playback. It clamps rate to the range 0 to
    /// 1 and samples the clip of the named state, falling back to the default clip when clip_name
    /// is null.
    /// </summary>
    public static void StopAnim(Animation anim, string clip_name, float rate)
    {
        if (clip_name == null) clip_name = anim.clip.name;
        var go = anim.gameObject;
        var ast = anim[clip_name];
        rate = Mathf.Clamp01(rate);
        go.SampleAnimation(ast.clip, ast.clip.length * rate);
    }

    /// <summary>
    /// Static buffer reused by GetAnimTime; GetComponentsInChildren clears it and refills it,
    /// including inactive children.
    /// </summary>
    static List<Animation> _anim_list = new List<Animation>();
    /// <summary>
    /// Returns the longest default clip length in the hierarchy, or 0 when no Animation has a clip.
    /// </summary>
    public static float GetAnimTime(GameObject go)
    {
        var anim_list = _anim_list;
        go.GetComponentsInChildren(true, anim_list);
        float res = 0f;
        for (int i = 0; i < anim_list.Count; i++)
        {
            var clip = anim_list[i].clip;
            if (clip != null && clip.length > res)
                res = clip.length;
        }
        return res;
    }
    /// <summary>
    /// Scrubs the named state from its current normalizedTime toward 1 or toward 0. Each frame it
    /// moves by Time.deltaTime divided by the clip length, so a 2-second clip at 60 frames per
    /// second moves about 0.0083 per frame. Writing normalizedTime back lets a later call resume
    /// from where this one stopped.
    /// </summary>
    public static IEnumerator PlayAnim(Animation anim, string clip_name, bool forward)
    {
        if (clip_name == null) clip_name = anim.clip.name;
        var go = anim.gameObject;
        var ast = anim[clip_name];
        var rate = Mathf.Clamp01(ast.normalizedTime);
        while (true)
        {
            var delta_rate = Time.deltaTime / ast.clip.length;
            // When the frame delta is zero, as with a time scale of 0, nothing is sampled and the
            // loop just waits.
            if (delta_rate != 0f)
            {
                rate = Mathf.Clamp01(rate + (forward ? delta_rate : -delta_rate));
                ast.normalizedTime = rate;
                go.SampleAnimation(ast.clip, rate * ast.clip.length);
                if (forward && rate == 1f || !forward && rate == 0f)
                    yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Samples the default clip at the rate TweenUtils.GetRate gives for time_start and the clip
    /// length, and plays it from the end toward the start when rewind is set. The callback runs
    /// after every sample, including the last one, and the loop ends once the rate reaches 1.
    /// </summary>
    public static IEnumerator PlayAnim(Animation anim, float time_start, bool rewind, Action callback)
    {
        var go = anim.gameObject;
        var clip = anim.clip;
        if (clip == null)
        {
            Log.LogError("PlayAnim, no clip, anim:{0}", anim);
            yield break;
        }

        var length = clip.length;
        while (true)
        {
            var rate = TweenUtils.GetRate(time_start, false, length);
            go.SampleAnimation(clip, (rewind ? (1f - rate) : rate) * length);

            if(callback!=null) callback.Invoke();

            if (rate >= 1f) break;
            yield return null;
        }
    }

    /// <summary>
    /// Stretches the default clip over duration seconds, timed from the first frame the coroutine
    /// runs. For example, a 1-second clip with a duration of 2 plays at half speed.
    /// </summary>
    public static IEnumerator PlayAnim(this Animation anim, float duration, Action callback)
    {
        var go = anim.gameObject;
        var clip = anim.clip;
        if (clip == null)
        {
            Log.LogError("PlayAnim, no clip, anim:{0}", anim);
            yield break;
        }

        var time_start = Time.time;
        while (true)
        {
            var rate = TweenUtils.GetRate(time_start, false, duration);
            go.SampleAnimation(clip, rate * clip.length);

            if (callback != null) callback.Invoke();

            if (rate >= 1f) break;
            yield return null;
        }
    }
}
