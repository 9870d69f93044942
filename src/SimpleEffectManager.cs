/*
 * A persistent MonoBehaviour that creates SimpleEffect instances and tracks the ones that are
 * playing. AddEffect first evicts at most one effect for each limit, then builds a new effect with
 * absolute start and end times and starts it; effects register and unregister themselves while
 * they play. StopByName, LeaveScene and ClearEffect choose effects from the registry and stop them
 * either gently or at once. CreateInstance places the manager on a DontDestroyOnLoad object so it
 * survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SimpleEffectManager : UnityEngine.MonoBehaviour
{
    // *** 注册管理
    private ArrayListT<SimpleEffect> _eff_list = new ArrayListT<SimpleEffect>();
    internal void _RegisterEffect(SimpleEffect eft)
    {
        _eff_list.Add(eft);
    }
    internal void _UnregisterEffect(SimpleEffect eft)
    {
        _eff_list.Remove(eft);
    }

    public void StopByName(string name, bool stop_now)
    {
        // Only effects whose name field the caller set can match; AddEffect never fills in name.
        foreach (SimpleEffect eft in _eff_list.Array)
        {
            if (eft.name == name)
            {
                if (stop_now)
                    eft.StopNow();
                else
                    eft.StopPlay();
            }
        }
    }

    public void LeaveScene()
    {
        foreach (SimpleEffect eft in _eff_list.Array)
        {
            if (eft.hide_when_leave_scene)
                eft.StopNow();
        }
    }

    private void StopOverflowEffect(string res_id)
    {
        // With nothing registered there is nothing to evict.
        if (_eff_list.Count == 0)
            return;
        // 找到最新，以及相同的
        int count = 0;
        SimpleEffect same = null;
        // Despite the name, this ends up as the effect that ends soonest: with end times 5, 3 and
        // 8 it picks 3. The "same" effect is the first registered one with this res_id.
        SimpleEffect late = _eff_list.Array[0];
        foreach (SimpleEffect eft in _eff_list.Array)
        {
            if (eft.res_id == res_id)
            {
                if (same == null)
                    same = eft;
                count++;
            }
            if (eft.time_end < late.time_end)
            {
                late = eft;
            }
        }

        // With MaxSame 12, when 12 effects of this res_id already exist, the earliest registered
        // one is cleared to make room. Only one effect is evicted per call for each limit.
        if (count >= MaxSame)
        {
            same._ClearEffect();
        }
        if (_eff_list.Count >= MaxCount)
        {
            late._ClearEffect();
        }
    }

    // Setting
    public int MaxCount = 100;
    public int MaxSame = 12;

    // *** 播放指定 ID 的特效
    public SimpleEffect AddEffect(
        string res_id, Vector3 pos,
        float wait = 0f, float duration = 0f,
        Vector3? forward = null, UnityEngine.Transform parent = null
        , Vector3? local_scale = null, bool is_ui_effect = false
        , bool ignore_timescale=false)
    {
        StopOverflowEffect(res_id);

        // 设置开始、结束时间
        if (duration <= 0)
            duration = 3600 * 24 * 1000f;

        SimpleEffect eft = new SimpleEffect(this);
        eft.res_id = res_id;
        eft.time_start = Time.time + wait;
        eft.time_end = eft.time_start + duration;
        eft.local_scale = local_scale;
        eft.is_ui_effect = is_ui_effect;
        eft.ignore_timescale = ignore_timescale;
        // Always set to true, so LeaveScene stops every effect made here unless the caller clears
        // the field afterwards.
        eft.hide_when_leave_scene = true;
        eft.PlayOnce(pos, forward, parent);

        return eft;
    }

    public void ClearEffect(UnityEngine.Transform parent)
    {
        // Only the holder's direct parent is compared, so effects moved under the manager by
        // StopFollow no longer match their old parent.
        foreach (SimpleEffect eft in _eff_list.Array)
        {
            UnityEngine.Transform t = eft.transform;
            if (t != null && t.parent == parent)
            {
                eft.StopNow();
            }
        }
    }

    // 创建特效管理实例
    static public SimpleEffectManager CreateInstance(string name)
    {
        UnityEngine.GameObject go = new UnityEngine.GameObject(name);
        // The object survives scene loads, so effects that should not outlive a scene rely on
        // LeaveScene being called.
        DontDestroyOnLoad(go);

        SimpleEffectManager eft_mgr = go.AddComponent<SimpleEffectManager>();
        return eft_mgr;
    }
}
