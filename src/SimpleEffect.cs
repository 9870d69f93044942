/*
 * One effect instance that plays once and then cleans up after itself. PlayOnce runs a coroutine
 * on the instance's own Task. The coroutine registers with the manager and builds a holder object
 * at the requested position. It then takes the effect object from a shared static cache, or waits
 * for its prefab bundle and builds it. It waits until time_start, attaches and shows the object,
 * and waits while its SimpleEffectConfig reports visible. _ClearAll, registered through
 * Task.SetLeave, returns the object to the cache, unbinds any UI binding, unregisters from the
 * manager and destroys the holder. The public settings must be filled in before PlayOnce, because
 * the coroutine reads them while it runs.
 */
using UnityEngine;
using System.Collections;
using resource;
using System;

// 一个特效实例
public class SimpleEffect
{
    // Cache
    private static GameObjectCache _cache = null;

    /// <summary>
    /// The owning manager: it is used for registration, as the default parent and as the target of
    /// StopFollow.
    /// </summary>
    private SimpleEffectManager _mgr;
    private Task _task;

    /// <summary>
    /// A new holder is created for each play and destroyed in _ClearAll, while _eft_go goes back to
    /// the cache for reuse.
    /// </summary>
    private GameObject _pos_go;     // 挂载的位置
    private GameObject _eft_go;     // 特效本体
    private UIEffectBehaviour _ui_e;

    /// <summary>
    /// Resolved from res_id; this same key is used to take the object from the cache and to return
    /// it.
    /// </summary>
    private string _res_name;       // 特效资源真名

    // Setting
    public string name;         // 检索名字
    public string res_id;       // 特效资源ID

    /// <summary>
    /// Both times are absolute Time.time values. time_end is recomputed from the config's
    /// TotalDuration once playback starts.
    /// </summary>
    public float time_start;    // 开始时间
    public float time_end;      // 结束时间

    public Vector3? local_scale;
    public bool is_ui_effect;   // 是否是UI特效
    /// <summary>
    /// This only takes effect when a new object is built; an object taken from the cache keeps
    /// whatever components it already has.
    /// </summary>
    public bool ignore_timescale; // 忽略 unityengine.time.scale 的影响
    /// <summary>
    /// Called once with the effect object before it is shown; any exception goes to
    /// MyExpception.HandleException, and the callback is then cleared.
    /// </summary>
    public Action<GameObject> OnInitEffect;
    public bool hide_when_leave_scene;

    // 某些情况下，可能需要得到 effect
    public GameObject GO { get { return _eft_go; } }

    public SimpleEffect(SimpleEffectManager mgr)
    {
        // The shared cache is created on first use, whether by an instance or by a static call.
        CheckInitCache();

        _mgr = mgr;
        _task = new Task(true);
    }
    static public void AddToCache(string res_name, GameObject go)
    {
        CheckInitCache();
        _cache.Add(res_name, go);
    }
    static public GameObject GetFromCache(string res_name)
    {
        CheckInitCache();
        return _cache.Get(res_name);
    }
    static private void CheckInitCache()
    {
        if (_cache == null)
            _cache = new GameObjectCache("SimpleEffect", 10, 3, 30, 5, false, false);
    }

    public Transform transform
    {
        get
        {
            // Null before the coroutine creates the holder and after _ClearAll destroys it.
            return _pos_go != null ? _pos_go.transform : null;
        }
    }

    public Transform FindEffectChild(string id)
    {
        if (_eft_go != null)
            return _eft_go.transform.Find(id);
        return null;
    }

    // --------------------------------
    // *** 停止/消除
    // --------------------------------
    public void StopPlay()
    {
        // Only sets a flag; the final loop of _PlayOnce then asks the config to hide each frame,
        // so the effect fades out instead of vanishing.
        _has_stop_play = true;
    }
    public void StopFollow()
    {
        if (_pos_go)
        {
            // Passing true keeps the world position, so the effect stays where it is instead of
            // moving with its old parent.
            _pos_go.transform.SetParent(_mgr.transform, true);
        }
    }
    public bool IsStopped { get { return _task.IsDone; } }
    /// <summary>
    /// Stops the task outright, unlike StopPlay, which lets the effect hide on its own.
    /// </summary>
    public void StopNow() { _task.Stop(); }

    internal void _ClearEffect()
    {
        // Both the manager's overflow eviction and _ClearAll call this method, and the flag makes
        // the second call do nothing. The coroutine also checks the flag so it can exit early.
        if (_has_clear_effect)
            return;
        _has_clear_effect = true;

        // 回收到缓存中
        if (_eft_go != null)
        {
            // The object is deactivated before it is pooled, so a cached object is never visible.
            _eft_go.SetActive(false);
            _cache.Add(_res_name, _eft_go);
            _eft_go = null;
        }
        // 卸载 UI 特效的绑定
        if (_ui_e != null)
        {
            _ui_e.Unbind();
            _ui_e = null;
        }

        _is_visible = false;
        _mgr._UnregisterEffect(this);
    }
    private void _ClearAll()
    {
        _ClearEffect();

        // 删除 _pos_go
        if (_pos_go)
        {
            MonoBehaviour.Destroy(_pos_go);
            _pos_go = null;
        }
    }

    // *** 开始播送，一次性
    public void PlayOnce(Vector3 pos, Vector3? forward, Transform parent)
    {
        _task.Start(_PlayOnce(pos, forward, parent));
    }

    // *** 状态相关
    public bool IsVisible { get { return _is_visible; } }
    private IEnumerator _PlayOnce(Vector3 pos, Vector3? forward, Transform parent)
    {
        // The flags are reset at the start of each play.
        _has_stop_play = false;
        _has_clear_effect = false;

        _mgr._RegisterEffect(this);
        Task.SetLeave(_ClearAll);

        _pos_go = new GameObject("SimpleEffect " + res_id);
        Transform pt = _pos_go.transform;
        // With no parent given, the holder hangs under the manager's own object.
        if (parent == null)
            parent = _mgr.gameObject.transform;
        // Passing false keeps local values, so pos is taken relative to the parent.
        pt.SetParent(parent, false);

        // 设置挂载位置
        pt.localPosition = pos;
        if (local_scale != null)
        {
            pt.localScale = local_scale.Value;
        }
        else
        {
            pt.localScale = Vector3.one;
        }
        // forward sets the facing direction in world space; without it the holder keeps its
        // parent's rotation.
        if (forward != null)
        {
            pt.forward = forward.Value;
        }
        else
        {
            pt.localRotation = Quaternion.identity;
        }

        // 尝试从缓存中去取
        _res_name = PrefabBundle.GetResName(res_id);
        // The cache is tried first; the bundle is loaded and built only when the cache has nothing
        // for this name.
        _eft_go = _cache.Get(_res_name);
        if (_eft_go == null)
        {
            PrefabBundle pb = BundleManager.GetBundle<PrefabBundle>(_res_name, is_ui_effect);
            // 调试模式下，是否应该检查！
            if (FileManager.DumpUnDone && !pb.IsDone)
            {
                Log.LogError("PlayOne, 未完成, res_name:{0}", _res_name);
            }

            // 等待
            while (!pb.IsDone)
            {
                yield return null;
            }

            // 删除已经过时的 SimpleEffect
            if (Time.time > time_end || _has_clear_effect)
                yield break;

            _eft_go = pb.Build() as GameObject;

            // _eft_go 有可能为空！
            if (_eft_go == null)
                yield break;

            if (ignore_timescale)
            {
                _eft_go.AddComponent<UnscaledEffectControl>();
            }
        }

        // The object is kept inactive while the start delay runs.
        _eft_go.SetActive(false);
        _ui_e = _eft_go.GetComponent<UIEffectBehaviour>();

        // 延迟播放
        do
        {
            yield return null;
        }
        while (Time.time < time_start);

        // 删除已经过时的 SimpleEffect
        if (_has_clear_effect)
            yield break;
        if (_eft_go == null)
        {
            Log.LogError("_eft_go 被意外删除了!");
            yield break;
        }

        // 尝试获取 测试设置 信息
        SimpleEffectConfig cfg = _eft_go.GetComponent<SimpleEffectConfig>();
        // A prefab without a config gets one with the requested duration. time_end is then reset
        // from the config's TotalDuration, so a config already on the prefab decides the end time,
        // not the caller.
        if (cfg == null)
        {
            cfg = _eft_go.AddComponent<SimpleEffectConfig>();
            cfg.play_duration = time_end - time_start;
        }
        time_end = time_start + cfg.TotalDuration;

        // 将特效挂接到挂载位置上
        Transform et = _eft_go.transform;
        // Resetting the local transform places the effect at the holder's origin, so the holder's
        // position, rotation and scale fully decide its placement.
        et.SetParent(pt, false);
        et.localPosition = Vector3.zero;
        et.localRotation = Quaternion.identity;
        et.localScale = Vector3.one;

        // UI effects are bound. For other effects, a UIEffectBehaviour left on an object from a
        // previous UI use is unbound.
        if (is_ui_effect)
        {
            if (_ui_e == null)
                _ui_e = _eft_go.AddComponent<UIEffectBehaviour>();
            _ui_e.Bind();
        }
        else
        {
            if (_ui_e != null)
            {
                _ui_e.Unbind();
            }
        }

        // 进行特殊初始化
        if (OnInitEffect != null)
        {
            try
            {
                OnInitEffect(_eft_go);
            }
            catch (Exception e)
            {
                MyExpception.HandleException(e);
            }
            OnInitEffect = null;
        }

        _eft_go.SetActive(true);
        _is_visible = true;

        // 等待播放结束
        while (cfg.IsVisible)
        {
            // 外部删除
            if (_has_stop_play)
            {
                cfg.StartHiding();
            }

            if (_has_clear_effect)
                break;

            yield return null;
        }
    }

    // 标记的变量
    private bool _has_stop_play = false;
    private bool _has_clear_effect = false;
    private bool _is_visible = false;
}
