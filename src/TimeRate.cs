/*
 * Turns the time elapsed since the last Reset into an eased rate from 0 to 1 over a fixed
 * duration, using either real time or scaled game time. Run is a coroutine that sends the rate to
 * UpdateEvent each frame, or its inverse when running backward. It also gives Task.SetLeave a
 * callback that sends the end value 1 or 0 once and then detaches every subscriber.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeRate
{
    public delegate void SetRateFunc( float rate );
    public event SetRateFunc UpdateEvent;

    private bool    _use_real_time;
    private float   _duration;
    private easing.EaseFunc _ease_fn;
    
    private float _time_start;

    public TimeRate( bool use_real_time, float duration )
    {
        Init( use_real_time, duration, null );
    }

    public TimeRate( bool use_real_time, float duration, easing.EaseFunc ease_fn)
    {
        Init( use_real_time, duration, ease_fn );
    }

    void Init( bool use_real_time,float duration, easing.EaseFunc ease_fn )
    {
        _use_real_time = use_real_time;
        _duration = duration;
        _ease_fn = ease_fn != null ? ease_fn : easing.Linear.easeNone;
        Reset();
    }

    public void Reset()
    {
        _time_start = _use_real_time ? Time.realtimeSinceStartup : Time.time;
    }

    public float GetRate()
    {
        float t = _use_real_time ? Time.realtimeSinceStartup : Time.time;
        float delta = t - _time_start;

        if( delta > _duration )
            delta = _duration;

        // The ease arguments are elapsed time, start 0, change 1 and duration. With duration 2 and
        // 1 second elapsed, a linear ease gives 0.5. A NaN result, as a duration of 0 gives, becomes
        // 1 once the duration has passed and 0 before.
        float res = _ease_fn( delta, 0, 1, _duration );
        res = float.IsNaN( res ) ? ( delta >= _duration ? 1.0f : 0.0f ) : Mathf.Clamp01( res );

        return res;
    }

    void Leave1()
    {
        Leave( 1.0f );
    }

    void Leave0()
    {
        Leave( 0.0f );
    }

    void Leave( float rate )
    {
        SetRateFunc f = UpdateEvent;
        UpdateEvent= null;
        f( rate );
    }

    public IEnumerator Run( bool forward )
    {
        if( forward )
        {
            Task.SetLeave( Leave1 );
        }
        else
        {
            Task.SetLeave( Leave0 );
        }

        Reset();

        for( ; ; )
        {
            float rate = GetRate();
            // A rate of 0 sends nothing, and reaching 1 ends the loop without sending, so
            // UpdateEvent needs a subscriber once the rate rises above 0.
            if( rate > 0.0f )
            {
                if( rate >= 1.0f )
                    yield break;

                UpdateEvent( forward ? rate : 1.0f - rate );
            }

            yield return null;
        }
    }
}
