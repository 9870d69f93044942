/*
 * Pools detached GameObjects by name so they can be reused instead of rebuilt. Add parks an object
 * under this cache's root at the front of a list. It destroys the new object at once if its name
 * already holds max_same entries, and destroys the oldest entry at the back when the list grows
 * past max_item. Get takes the newest entry of a name out of the list and hands ownership to the
 * caller. Every cache registers itself in a static list used for global counters and clearing, and
 * its root hangs under one shared root kept across scene loads; Destroy must be called to
 * unregister a cache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class GameObjectCache
{
    //item
    class Item
    {
        public string name;
        public GameObject go;
    };

    string _name;                        //!< 缓存名字 
    GameObject _root;
    List<Item> _list;                    //!< 队列
    int _max_item;                       //!< 队列最大数量
    /// <summary>
    /// A value of zero or less turns off the per-name limit in Add.
    /// </summary>
    int _max_same;                       //!< 队列里similarName相同的最好数量
    bool _inactive;
    bool _has_rt;
    /// <summary>
    /// Counters since the last ResetCounter: lookups that found nothing, Get calls, and Add calls
    /// made with a valid object.
    /// </summary>
    int _miss_count;
    int _get_count;
    int _add_count;

    /// <summary>
    /// Raised with each object just before this cache destroys it, whether the object was rejected,
    /// evicted or cleared.
    /// </summary>
    public event Action<GameObject> OnDestroyEvent;

	public GameObjectCache(string name, int max_item_low, int max_same_low, int max_item_hi, int max_same_hi, bool inactive = false, bool has_rt = false)
	{
        bool is_low_app = QualityUtils.IsLowMem;
        is_low_app = true;
        int max_item = is_low_app ? max_item_low : max_item_hi;
        int max_same = is_low_app ? max_same_low : max_same_hi;

		//保存配置
		_name = name;

		//创建容器
		_root = CreateRoot(name);

		//创建列表
		_list = new List<Item>();

		//保存数量
        _max_item = max_item;
        _max_same = max_same;
		_inactive = inactive;
        _has_rt = has_rt;
		
		// An inactive root makes every cached child inactive in the hierarchy while it is parked,
		// without changing each child's own active flag.
		if( inactive ) _root.SetActive(false);
        // Gives the root a RectTransform, for caches that hold UI objects.
        if (has_rt) _root.AddComponent<RectTransform>();

		s_all_caches.Add(this);
	}

    /// <summary>
    /// Uses the same limits for both the low and the high settings.
    /// </summary>
    public GameObjectCache(string name, int max_item, int max_same = 0, bool inactive = false, bool has_rt = false) 
        : this(name, max_item, max_same, max_item, max_same, inactive, has_rt)
	{

	}

    /// <summary>
    /// Unregisters first so that global clears no longer reach this cache, then destroys every
    /// cached object, then destroys the root at the end of the frame.
    /// </summary>
    public void Destroy()
    {
        s_all_caches.Remove(this);
        ClearCache();
        GameObject.Destroy(_root);
    }

    //---------------------------------
    public int MissCount
    {
        get { return _miss_count; }
    }

    public int AddCount
    {
        get { return _add_count; }
    }

    public int GetCount
    {
        get { return _get_count; }
    }

    public int MaxItem
    {
        get { return _max_item; }
    }

    public int MaxSame
    {
        get { return _max_same; }
    }

    public int CurCount
    {
        get { return _list.Count; }
    }

    public string Name
    {
        get { return _name; }
    }

    public void ResetCounter()
    {
        _miss_count = 0;
        _add_count = 0;
        _get_count = 0;
    }

    public void Add(string name, GameObject go)
    {
        Transform tr = null;
        // Invalid objects are logged and are not counted in AddCount.
        if (go == null || (tr = go.transform) == null)
        {
            Log.LogError("Add, go invalid!, name:{0}", name);
            return;
        }
        _add_count++;

        if (_max_same > 0)
        {
            //同名同型物品不够用
            int curSame = FindSameNum(name);
            // Example: with max_same 2 and two "orc" entries already parked, a third "orc" is
            // destroyed immediately instead of being cached.
            if (curSame >= _max_same)
            {
                this.Trace("Cache inject, cache:{0}, name:{1}, count:{2}", _name, name, _list.Count);
                DestroyGo(go, true);
                return;
            }
        }
		
        //加到列表第一个
        Item item = new Item();
        item.go = go;
        item.name = name;
		_list.Insert(0, item);
		// worldPositionStays false keeps the object's local transform, so it now sits relative to
		// the offset cache root.
		tr.SetParent(_root.transform, false);

		this.Trace("Cache add, cache:{0}, name:{1}, count:{2}", _name, name, _list.Count);
												 // 队列满了
        if (_list.Count > _max_item)
        {
			//添加到最后的删除
			item = _list[_list.Count - 1];
			_list.Remove(item);

			this.Trace("Cache over, cache:{0}, name:{1}, count:{2}", _name, item.name, _list.Count);
			DestroyGo(item.go, false);
		}
	}
    
    public GameObject Get(string name)
    {
        _get_count++;

        //在全部匹配的队列里查找
        int i = 0;
        // Scans from the front, so the most recently added entry of that name is returned.
        for (int count = _list.Count; i < count; i++)
        {
            Item item = _list[i];
            if (item.name == name)
            {
                // The entry leaves the list, but the object stays parented under the cache root;
                // the caller must reparent and activate it.
                _list.Remove(item);
                this.Trace("Cache get, cache:{0}, name:{1}, count:{2}", _name, name, _list.Count);
                return item.go;
            }
        }

        this.Trace("Cache miss, cache:{0}, name:{1}, count:{2}", _name, name, _list.Count);
        // The miss is recorded only in DEBUG builds, while _miss_count is incremented in every
        // build.
        AddCacheMiss(name);
        _miss_count++;
        return null;
    }
    
    public void ClearCache()
    {
        // Uses deferred Destroy, so the objects remain until the end of the frame even though the
        // list is emptied at once.
        for (int i = 0, len = _list.Count; i < len; i++)
        {
            Item item = _list[i];
            DestroyGo(item.go, false);
        }
        _list.Clear();
    }
    
    //other api
    public int FindSameNum(string name)
    {
        int result = 0;
        int i = 0;
        int len = _list.Count;
        for (; i < len; i++)
        {
            if (_list[i].name == name) result++;
        }
        return result;
    }
    
    public bool HasCache(string name)
    {
        bool result = false;
        int i = 0;
        int len = _list.Count;
        for (; i < len; i++)
        {
            if (_list[i].name == name) 
            {
                result = true;
                break;
            }
        }
        return result;
    }
    
	/// <summary>
	/// bNow selects DestroyImmediate, which Add uses for rejected objects, over end-of-frame
	/// Destroy. Objects already destroyed test false and are skipped without raising
	/// OnDestroyEvent.
	/// </summary>
	void DestroyGo(GameObject go, bool bNow)
	{
        if (go)
        {
            if (OnDestroyEvent != null) OnDestroyEvent(go);
            if (bNow)
            {
                GameObject.DestroyImmediate(go);
            }
            else
            {
                GameObject.Destroy(go);
            }
        }
	}

    static GameObject CreateRoot(string name)
    {
        if (s_root == null)
        {
            s_root = new GameObject("Game Object Cache");
            // Offset to (-1000, -1000, -1000); cached objects keep their local transforms relative
            // to it.
            s_root.transform.position = new Vector3(-1000, -1000, -1000);
            // Survives scene loads, so every cache root under it, and the objects cached there,
            // persist across scenes.
            GameObject.DontDestroyOnLoad(s_root);
        }

        GameObject root = new GameObject(name);
        root.transform.SetParent(s_root.transform, false);
        return root;
    }

    public static void ResetAllCounter()
    {
        foreach (GameObjectCache c in s_all_caches)
        {
            c.ResetCounter();
        }
    }

    public static void ClearAllCaches()
    {
        foreach (GameObjectCache c in s_all_caches)
        {
            c.ClearCache();
        }
    }

    /// <summary>
    /// Returns the live registry list itself, so changes made by the caller affect global clears
    /// and counters.
    /// </summary>
    public static List<GameObjectCache> GetAllCaches()
    {
        return s_all_caches;
    }

    private static GameObject s_root;
    private static List<GameObjectCache> s_all_caches = new List<GameObjectCache>();
    public static bool EnableTrace = false;

    /// <summary>
    /// With Conditional("DEBUG"), calls to this method and to Trace, including the evaluation of
    /// their arguments, are removed when DEBUG is not defined.
    /// </summary>
    [Conditional("DEBUG")]
    void AddCacheMiss(string name)
    {
        string str = string.Format("time:{0:f3}, type:{1}, name:{2}", Time.time, _name, name);
        _logs.Add(str);
    }
    /// <summary>
    /// Shared by all caches; capacity 256 is passed to MaxSizeList.
    /// </summary>
    static MaxSizeList<string> _logs = new MaxSizeList<string>(256);

    [Conditional("DEBUG")]
    void Trace(string fmt, params object[] args)
    {
        // Even in DEBUG builds, output needs EnableTrace set to true.
        if (!EnableTrace) return;
        Log.LogInfo(fmt, args);
    }

    public static List<string> Logs { get { return _logs.List; } }
    public static void ClearLogs()
    {
        _logs.Clear();
    }
}
