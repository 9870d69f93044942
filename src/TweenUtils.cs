/*
 * Provides coroutine tweens and per-frame helpers that animate Unity transforms, UI renderers,
 * canvas groups, a slider and the global time scale. Most coroutines record a start time with
 * GetTimeNow, then each frame ask GetRate for an eased progress from 0 to 1, lerp between two
 * endpoints, apply the result, and yield until progress reaches 1. Callers choose between game
 * time, which pauses and stretches with Time.timeScale, and real time. A few coroutines register a
 * reset action with Task.SetLeave. PlayPress and Pingpong hand a PlayScale coroutine to
 * UTween.Tween under a fixed key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using mygui2;
using easing;

public static class TweenUtils
{
    public static void PlayPress( this Component comp ) {
        // Forwards to the GameObject overload, so any component can trigger the press effect on
        // its own object.
        PlayPress( comp.gameObject );
    }

    public static void PlayPress( this GameObject go ) {
        // Pops the object from 75% scale back to 100% over 0.2 seconds of game time, under the key
        // PlayPress on this object.
        UTween.Tween( go, "PlayPress", PlayScale( go.transform, 0.75f, 0.2f ) );
    }

    //呼吸效果
    public static void Pingpong( this GameObject go, float scale, float time ) {
        // Plays one PlayScale pass from scale back to 1 over time seconds. For example, scale 1.1
        // and time 0.5 shrink the object from 110% to 100% in half a second.
        UTween.Tween( go, "Pingpong", PlayScale( go.transform, scale, time ) );
    }

    /// <summary>
    /// 速度为1，需要1秒才能进度走完
    /// </summary>
    public static bool AddRate( ref float rate, bool bAdd, float speed ) {
        bool isDone = false;
        // Moves rate toward 1 when bAdd is true and toward 0 otherwise, so speed 2 covers the
        // whole range in half a second, about 0.033 per frame at 60 fps. The value is clamped at
        // the bound, and the method returns true on every call that reaches or stays at it.
        float add = Time.deltaTime * speed;
        if ( bAdd ) {
            rate += add;
            if ( rate >= 1.0f ) {
                rate = 1.0f;
                isDone = true;
            }
        } else {
            rate -= add;
            if ( rate <= 0 ) {
                rate = 0;
                isDone = true;
            }
        }
        return isDone;
    }

    /// <summary>
    /// 带符号的
    /// </summary>
    public static bool AddRate( ref float rate, float speed ) {
        bool isDone = false;
        // The sign of speed picks the direction: rate 0.5 with speed -1 reaches 0 after half a
        // second. Speed 0 counts as decreasing, so it reports done only when rate is already at or
        // below 0.
        rate += speed * Time.deltaTime;
        if ( speed > 0 ) {
            if ( rate >= 1.0f ) {
                rate = 1.0f;
                isDone = true;
            }
        } else {
            if ( rate <= 0 ) {
                rate = 0;
                isDone = true;
            }
        }
        return isDone;
    }

    public static bool NearValue( ref float value, float dst_value, float delta_time, float speed ) {
        bool result = false;
        // speed acts as a magnitude, and the comparison with dst_value picks the direction. An
        // overshoot snaps exactly onto the target, so 0.9 toward 1 with delta 0.1 and speed 2
        // becomes 1 and returns true. An already equal value also returns true.
        if ( value < dst_value ) {
            value += delta_time * speed;
            if ( value >= dst_value ) {
                value = dst_value;
                result = true;
            }
        } else if ( value > dst_value ) {
            value -= delta_time * speed;
            if ( value <= dst_value ) {
                value = dst_value;
                result = true;
            }
        } else {
            result = true;
        }
        return result;
    }

    public static float GetTimeNow( bool useRealTime ) {
        // realtimeSinceStartup keeps running while Time.timeScale is 0, whereas Time.time pauses
        // and scales with it.
        return useRealTime ? Time.realtimeSinceStartup : Time.time;
    }

    public static float GetRate( float time_start, bool useRealTime, float duration, easing.EaseFunc func = null ) {
        // Progress is elapsed time over duration, clamped to 0..1; duration 2 with 0.5 s elapsed
        // gives 0.25. The easing function is called with start 0, change 1 and total 1, which maps
        // linear progress to eased progress; a null func keeps it linear. Callers stop when the
        // result reaches 1, so an easing function must end at 1 for them to finish.
        float time_past = GetTimeNow( useRealTime ) - time_start;
        float rate = Mathf.Clamp01(time_past / duration);        
        if (func != null) rate = func(rate, 0f, 1f, 1f);
        return rate;
    }
   

    

    //基础特效, 用于特效参数的传递
    public class SameEffectClass {
        /// <summary>
        /// EffectInSameTime reads each start/dest pair. When the two values of a pair are equal,
        /// that property keeps the target's current value, and for alpha no CanvasGroup is touched.
        /// Alpha and scale default to 1 and positions default to zero.
        /// </summary>
        public Vector2 start_pos;
        public Vector2 dest_pos;

        public float start_alpha = 1f;
        public float dest_alpha = 1f;

        public Vector2 start_scale = new Vector2( 1.0f, 1.0f );
        public Vector2 dest_scale = new Vector2( 1.0f, 1.0f );
    }

    /// <summary>
    /// Shake polls this delegate each frame, and a false result ends the shake.
    /// </summary>
    public delegate bool CheckHandler();

    public static IEnumerator FlashCanvasRender( CanvasRenderer cr, float duration ) {
        float start = Time.time;
        // Repeats every duration seconds of game time and only ends when the renderer is
        // destroyed.
        while ( true ) {
            if ( !cr ) break;

            float rate = ( Time.time - start ) % duration / duration;

            // Forms a triangle wave: alpha climbs from 0 to 1 at mid-cycle and falls back to 0.
            // Both rate 0.25 and rate 0.75 give 0.5.
            float a = rate < 0.5f ? Mathf.Lerp( 0, 2f, rate ) : Mathf.Lerp( 2f, 0, rate );
            cr.SetAlpha( a );
            yield return null;
        }
    }

    // 渐变函数
    public static IEnumerator ChangeAlpha( CanvasRenderer cr, float alpha1, float alpha2, float duration, bool use_real_time, easing.EaseFunc func = null ) {

        // Fades the renderer's own alpha from alpha1 to alpha2 and stops early if the renderer is
        // destroyed. On the last frame it writes alpha2 exactly before ending.
        float time_start = GetTimeNow( use_real_time );

        while ( true ) {
            if ( !cr ) {
                break;
            }

            float rate = GetRate( time_start, use_real_time, duration, func );
            float a = Mathf.Lerp( alpha1, alpha2, rate );
            cr.SetAlpha( a );


            if ( rate >= 1.0f ) {
                break;
            }

            yield return null;
        }
    }

    //移动函数
    //目标位置
    public static IEnumerator MovePos( RectTransform rt, Vector2 dst_pos, float duration, bool useRealTime = false, easing.EaseFunc func = null ) {

        float time_start = TweenUtils.GetTimeNow( useRealTime );
        // The start is read when the coroutine first runs, so a move started during another tween
        // of the same RectTransform begins from wherever that tween left it.
        Vector2 start_pos = rt.anchoredPosition;

        while ( true ) {
            float rate = TweenUtils.GetRate( time_start, useRealTime, duration, func );
            Vector2 pos = Vector2.Lerp( start_pos, dst_pos, rate );
            // Unity's bool check also treats a destroyed RectTransform as false, so the coroutine
            // ends without writing to it.
            if ( !rt ) break;
            rt.anchoredPosition = pos;
            if ( rate >= 1.0f ) break;

            yield return null;
        }
        
    }

    /// <summary>
    /// Moves in world space from the given start_pos rather than from the transform's current
    /// position. Only x and y are lerped, because the Vector2 conversion drops z, and z stays at
    /// dst_pos.z for the whole move.
    /// </summary>
    public static IEnumerator EffectMovePos( Transform transform, Vector3 start_pos, Vector3 dst_pos, float duration, bool use_real_time = false, easing.EaseFunc func = null ) {
        float time_start = TweenUtils.GetTimeNow( use_real_time );

        while ( true ) {
            float rate = TweenUtils.GetRate( time_start, use_real_time, duration, func );
            Vector2 pos = Vector2.Lerp( start_pos, dst_pos, rate );

            Vector3 v = ( Vector3 )pos;
            v.z = dst_pos.z;

            if ( transform == null ) break;
            transform.position = v;
            if ( rate >= 1.0f ) break;

            yield return null;
        }
    }

    /// <summary>
    /// Swings the z angle from -angle to +angle and back, with each half taking duration, and
    /// repeats while check passes. With a null check the outer loop has no exit, so the swing lasts
    /// until the coroutine itself is removed. A check that fails during the first half also ends
    /// the second half at once, because that loop checks first.
    /// </summary>
    public static IEnumerator Shake( Transform transform, float angle, float duration, CheckHandler check = null, bool use_real_time = false, easing.EaseFunc func = null ) {

        Task.SetLeave( new Action( () => transform.localEulerAngles = Vector3.zero ) );//在此协程删除的时候，无条件设定还原

        float time_start;
        float rate;
        Vector3 pos;

        while ( true ) {
            Vector3 dst1 = new Vector3( 0.0f, 0.0f, -angle );
            Vector3 dst2 = new Vector3( 0.0f, 0.0f, angle );

            time_start = TweenUtils.GetTimeNow( use_real_time );

            while ( true ) {
                if ( check != null ) {
                    if ( check() == false ) {
                        break;
                    }
                }

                rate = TweenUtils.GetRate( time_start, use_real_time, duration, func );
                pos = Vector3.Lerp( dst1, dst2, rate );
                // Assigning the whole Euler vector also sets the x and y rotation to 0 every
                // frame.
                transform.localEulerAngles = pos;
                if ( rate >= 1.0f ) break;

                yield return null;
            }

            time_start = TweenUtils.GetTimeNow( use_real_time );

            while ( true ) {
                if ( check != null ) {
                    if ( check() == false ) {
                        break;
                    }
                }

                rate = TweenUtils.GetRate( time_start, use_real_time, duration, func );
                pos = Vector3.Lerp( dst2, dst1, rate );
                transform.localEulerAngles = pos;
                if ( rate >= 1.0f ) break;

                yield return null;
            }

            //若check一直通过, 就执行循环 
            if ( check != null ) {
                if ( check() == false ) {
                    break;
                }
            }
        }


    }

    public static IEnumerator PlayScale( Transform t, float from, float duration, easing.EaseFunc func = null ) {
        Task.SetLeave( new Action( () => { if ( t ) t.localScale = Vector3.one; } ) );

        // Always runs on game time. Uniform scale goes from from to 1, so a start of 0.75 is about
        // 0.875 halfway through with linear easing.
        float time_start = Time.time;

        while ( true ) {
            if ( t == null ) break;
            float rate = GetRate( time_start, false, duration, func );
            float value = Mathf.Lerp( from, 1f, rate );
            t.localScale = value * Vector3.one;

            if ( rate >= 1.0f ) break;

            yield return null;
        }
    }

    public static IEnumerator PlaySin( Transform t, float value, float duration ) {
        Task.SetLeave( new Action( () => { if ( t ) t.localScale = Vector3.one; } ) );

        float time_start = Time.time;

        while ( true ) {
            if ( t == null ) break;
            float rate = GetRate( time_start, false, duration, null );
            // sin(rate·π) rises from 0 to 1 and back to 0, so the scale goes from 1 to value and
            // back to 1. With value 1.2 the midpoint gives 1.2, and a quarter of the way gives
            // about 1.14.
            float sin = Mathf.Sin( rate * Mathf.PI );
            float scale = Mathf.Lerp( 1, value, sin );
            t.localScale = scale * Vector3.one;

            if ( rate >= 1.0f ) break;

            yield return null;
        }
    }

    public static IEnumerator RotateY( Transform t, float to, float duration, bool useRealTime = false, easing.EaseFunc func = null ) {
        float time_start = TweenUtils.GetTimeNow( useRealTime );

        // Unity reports this start angle in the 0..360 range, and the lerp is purely numeric. So
        // going from 350 to 10 turns through 340 degrees, not 20.
        float start = t.localEulerAngles.y;
        while ( true ) {
            if ( t == null ) break;
            float rate = TweenUtils.GetRate( time_start, useRealTime, duration, func );

            // Only y is replaced; x and z are re-read each frame, so they keep whatever values
            // they have.
            Vector3 v = t.localEulerAngles;
            v.y = Mathf.Lerp( start, to, rate );
            t.localEulerAngles = v;

            if ( rate >= 1.0f ) break;

            yield return null;
        }
    }

    public static IEnumerator RotateX( Transform t, float start, float to, float duration, bool useRealTime = false, easing.EaseFunc func = null ) {
        float time_start = TweenUtils.GetTimeNow( useRealTime );

        while ( true ) {
            if ( t == null ) break;
            float rate = TweenUtils.GetRate( time_start, useRealTime, duration, func );

            //绕X轴旋转
            float v = Mathf.Lerp( start, to, rate );
            // Replaces the whole local rotation, so any y or z rotation is cleared. The angles are
            // not wrapped, so -30 to 390 spins more than a full turn.
            Quaternion q = Quaternion.Euler( v, 0.0f, 0.0f );
            t.localRotation = q;

            if ( rate >= 1.0f ) break;

            yield return null;
        }
    }

    public static IEnumerator RotateZ( Transform t, float start, float to, float duration, bool useRealTime = false, easing.EaseFunc func = null ) {
        float time_start = TweenUtils.GetTimeNow( useRealTime );

        while ( true ) {
            if ( t == null ) break;
            float rate = TweenUtils.GetRate( time_start, useRealTime, duration, func );

            //绕Z轴旋转
            float v = Mathf.Lerp( start, to, rate );
            // Like RotateX, this writes the whole local rotation, so the x and y angles are reset
            // to 0.
            Quaternion q = Quaternion.Euler( 0.0f, 0.0f, v );
            t.localRotation = q;

            if ( rate >= 1.0f ) break;

            yield return null;
        }
    }

    public static IEnumerator ScaleAndMoveby( RectTransform target, Vector2 moveoffset, Vector2 scalefrom, float duration, bool useRealTime = false, easing.EaseFunc func = null ) {
        float start = TweenUtils.GetTimeNow( useRealTime );
        // The position lerp runs from endposition back to startposition. The target therefore
        // jumps by moveoffset and slides back to where it was, while its scale goes from scalefrom
        // to 1.
        Vector2 startposition = target.anchoredPosition;
        Vector2 endposition = target.anchoredPosition + moveoffset;

        Vector2 startscale = scalefrom;
        Vector2 endscale = Vector2.one;

        while ( true ) {
            float rate = TweenUtils.GetRate( start, useRealTime, duration, func );

            //move
            if ( moveoffset != Vector2.zero ) {
                // A zero offset skips this step, leaving anchoredPosition untouched.
                Vector2 resultposition = Vector2.Lerp( endposition, startposition, rate );
                target.anchoredPosition = resultposition;
            }

            //scale
            Vector2 resultscale = Vector2.Lerp( startscale, endscale, rate );
            // Assigning a Vector2 sets localScale.z to 0.
            target.localScale = resultscale;

            if ( rate >= 1.0f ) break;

            yield return null;
        }
    }

    public static IEnumerator Scale( Transform target, Vector2 scalefrom, Vector2 scaleto, float duration, bool useRealTime = false, easing.EaseFunc func = null ) {
        float start = TweenUtils.GetTimeNow( useRealTime );

        while ( true ) {
            float rate = TweenUtils.GetRate( start, useRealTime, duration, func );
            
            Vector2 resultscale = Vector2.Lerp( scalefrom, scaleto, rate );
            // As in ScaleAndMoveby, the Vector2 assignment sets z to 0; the Vector3 overload below
            // keeps all three axes.
            target.localScale = resultscale;

            if ( rate >= 1.0f ) break;

            yield return null;
        }
    }

    public static IEnumerator EffectInSameTime( Transform transform, SameEffectClass parma, float duration, bool use_real_time = false, easing.EaseFunc func = null ) {

        RectTransform r = transform as RectTransform;

        float start_alpha = parma.start_alpha;
        float dest_alpha = parma.dest_alpha;

        CanvasGroup cg = null;
        if ( start_alpha != dest_alpha ) {
            // A CanvasGroup is fetched or added only when alpha actually changes, so the fade
            // covers the object and all of its children.
            cg = GameObjectUtils.GetOrCreateComponent<CanvasGroup>( transform.gameObject );
        }

        Vector2 from_scale_vec = new Vector2( transform.localScale.x, transform.localScale.y );
        Vector2 from_pos_vec = new Vector2( r.anchoredPosition.x, r.anchoredPosition.y );

        // Each property starts as a zero-length lerp at its current value. A pair in parma
        // replaces it only when its start and dest differ, so the default equal scales of 1 keep
        // the existing scale instead of forcing it to 1.
        Vector2 start_scale_vec = from_scale_vec;
        Vector2 end_scale_vec = from_scale_vec;
        Vector2 start_pos_vec = from_pos_vec;
        Vector2 end_pos_vec = from_pos_vec;

        if ( parma.start_scale != parma.dest_scale ) {
            start_scale_vec = parma.start_scale;
            end_scale_vec = parma.dest_scale;
        }

        if ( parma.start_pos != parma.dest_pos ) {
            start_pos_vec = parma.start_pos;
            end_pos_vec = parma.dest_pos;
        }

        Vector2 pos_vec2;
        float alpha_temp;
        Vector2 scale_vec2;

        float time_start = TweenUtils.GetTimeNow( use_real_time );
        while ( true ) {
            float rate = TweenUtils.GetRate( time_start, use_real_time, duration, func );

            pos_vec2 = Vector2.Lerp( start_pos_vec, end_pos_vec, rate );
            r.anchoredPosition = pos_vec2;

            scale_vec2 = Vector2.Lerp( start_scale_vec, end_scale_vec, rate );
            transform.localScale = scale_vec2;

            if ( cg != null ) {
                alpha_temp = Mathf.Lerp( start_alpha, dest_alpha, rate );
                cg.alpha = alpha_temp;
            }

            if ( rate >= 1.0f ) break;

            yield return null;
        }
    }

    //特殊的, 指数增长类型的动画表现 （导致显示的值无法出现经验整数）
    public static IEnumerator ExpGrowEffect( float begin, float stop, ClipSlider slider, float duration, bool use_real_time = false ) {
        // Lerps linearly with no easing and writes the slider each frame; the final frame writes
        // stop exactly.
        float time_start = TweenUtils.GetTimeNow( use_real_time );
        while ( true ) {
            float rate = TweenUtils.GetRate( time_start, use_real_time, duration, null );

            float value = Mathf.Lerp( begin, stop, rate );
            slider.Value = value;

            if ( rate >= 1.0f ) break;

            yield return null;
        }
    }

    //缩放函数(y)
    public static IEnumerator ScaleY( Transform t, float dst, float speed ) {
        // Steps y by speed per second and snaps to dst once it passes it. If speed points away
        // from dst, the first step already passes the check and y snaps straight to dst. x and z
        // keep the values read here.
        Vector3 curScale = t.localScale;
        bool isDone = false;
        while ( true ) {
            float add = Time.deltaTime * speed;
            curScale.y += add;
            if ( speed > 0 ) {
                if ( curScale.y >= dst ) {
                    curScale.y = dst;
                    isDone = true;
                }
            } else {
                if ( curScale.y <= dst ) {
                    curScale.y = dst;
                    isDone = true;
                }
            }
            t.localScale = curScale;

            if ( isDone ) {
                break;
            }
            yield return null;
        }
    }

    public static IEnumerator Scale( Transform t, Vector3 dst, float duration, easing.EaseFunc func, bool use_real_time ) {
        // Lerps all three axes from the current scale. In this overload func comes before
        // use_real_time.
        Vector3 start_scale = t.localScale;//起始值
            
        float time_start = TweenUtils.GetTimeNow( use_real_time );
        while ( true ) {
            float rate = TweenUtils.GetRate( time_start, use_real_time, duration, func );

            t.localScale = Vector3.Lerp( start_scale, dst, rate );
            
            if ( rate >= 1.0f ) break;
            
            yield return null;
        }
    }

    public static IEnumerator MoveOffset( Transform t, Vector3 offset, float duration, easing.EaseFunc func, bool use_real_time ) {
        // Works in local space, and the endpoint is fixed on the first frame: start (0,1,0) with
        // offset (2,0,0) ends at (2,1,0).
        Vector3 start_pos = t.localPosition;//起始值
        Vector3 stop_post = start_pos + offset;

        float time_start = TweenUtils.GetTimeNow( use_real_time );
        while ( true ) {
            float rate = TweenUtils.GetRate( time_start, use_real_time, duration, func );

            t.localPosition = Vector3.Lerp( start_pos, stop_post, rate );

            if ( rate >= 1.0f ) break;
            
            yield return null;
        }
    }

    public static IEnumerator ChangeTimeScale( float value2, float duration, easing.EaseFunc func ) {
        // Has to use real time, because Time.timeScale scales Time.time. On game time, easing
        // toward 0 would slow the tween's own clock, and it would never finish. The start value is
        // whatever timeScale is current.
        float time_start = TweenUtils.GetTimeNow( true );
        float value1 = Time.timeScale;
        while ( true ) {
            float rate = TweenUtils.GetRate( time_start, true, duration, func );

            Time.timeScale = Mathf.Lerp( value1, value2, rate );
            if ( rate >= 1.0f ) {
                break;
            }
            yield return null;
        }
    }

    public static IEnumerator MoveAlongPath( Transform target, Transform path, float duration ) {
        // Plays the Animation of path with PlayAnim over duration. The callback copies the world
        // position and rotation of path onto target, and the coroutine yields what Task.Call
        // returns for that playback.
        Animation path_animation = path.animation;

        yield return Task.Call( path_animation.PlayAnim(duration, () => {
            target.position = path.position;
            target.rotation = path.rotation;
        }));
    }

    //对齐到运行中的(特效)对象
    public static IEnumerator AlighToEffect( Transform target, SimpleEffect eft, string eft_child_id ) {
        // Looks up the named child again every frame, so the child may appear or vanish
        // mid-effect. While the child is missing, the target is parked at UIManager.HidePos and
        // keeps its last rotation. The loop ends once the effect reports IsStopped.
        while ( true ) {
            if ( eft.IsStopped ) {
                break;
            }

            Transform tr = eft.FindEffectChild( eft_child_id );
            if ( tr != null ) {
                target.position = tr.position;
                target.rotation = tr.rotation;
            }else {
                target.position = UIManager.HidePos;
            }

            yield return null;
        }
    }
}
