/*
 * Keeps UI list item objects under one inactive root so lists can reuse them instead of rebuilding
 * them. Init must run first, because it creates that persistent root, the pool and the prototype
 * table, all held in static fields. AddProto registers a prototype and prefills a few copies.
 * Alloc takes a matching pooled item, or else builds one from the list's registered prototype, or
 * else clones the list's item0. Free empties nested lists and returns the item to the pool.
 * ClearAll, ClearByMoveScene and ClearByCreator destroy pooled objects, and Dump reports how many
 * remain.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// cache 中的物品都是非激活状态，取出时才设置为激活
public class ItemCache : IItemCache
{
    /// <summary>
    /// When true, Alloc logs every item it has to build instead of taking from the pool.
    /// </summary>
    public bool trace_create = false;
    public static ItemCache instance = new ItemCache();

    const string ITEM_CACHE_NAME = "ItemCache";
    /// <summary>
    /// These four fields are static, so every ItemCache object shares one pool, and they stay null
    /// until Init runs.
    /// </summary>
    private static IResourceLoader _loader;
    private static Transform _root;
    private static List<UIState> _cache_list;
    private static Dictionary<string, ProtoInfo> _proto_list;

    public void Init(IResourceLoader loader)
    {
        _loader = loader;

        // The RectTransform is required, so the cast to RectTransform below is not null.
        GameObject go = new GameObject(ITEM_CACHE_NAME, typeof(RectTransform), typeof(UIState));
        GameObject.DontDestroyOnLoad(go);

        // An inactive root makes every pooled child inactive in the hierarchy without touching the
        // child's own active flag.
        go.SetActive(false);
        _root = go.transform as RectTransform;

        _cache_list = new List<UIState>();
        _proto_list = new Dictionary<string, ProtoInfo>();
    }

    private class ProtoInfo
    {
        public string proto_id;
        public int init_count;
        public GameObject go;
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate proto_id, so each prototype can be registered only once
    /// until ClearAll(true) empties the table.
    /// </summary>
    public void AddProto(string proto_id, GameObject go, int init_count)
    {
        // Caps the prefill, so init_count 25 creates 10 copies, while zero or a negative count
        // creates none.
        if (init_count > 10) init_count = 10;       // 限制一下

        ProtoInfo info = new ProtoInfo()
        {
            proto_id = proto_id,
            init_count = init_count,
            go = go,
        };
        _proto_list.Add(proto_id, info);

        for(int i=0; i<init_count; i++)
        {
            var state = CreateFromProto(info);
            AddToCache(state);
        }
    }

    /// <summary>
    /// Stamps creator with ITEM_CACHE_NAME, which is how Alloc and ClearByCreator tell prototype
    /// copies apart from clones that belong to one list.
    /// </summary>
    UIState CreateFromProto(ProtoInfo info)
    {
        var inst = GameObject.Instantiate(info.go) as GameObject;
        var state = inst.GetComponent<UIState>();
        state.creator = ITEM_CACHE_NAME;
        state.proto_id = info.proto_id;

        // 自动添加 ressize，这样 <<<创建 界面时就生成 ressize，方便错误分析
        state.CheckInit();
        return state;
    }

    void AddToCache(UIState state)
    {
        var tr = state.transform;
        // Passing false keeps the item's local position and scale rather than its world pose.
        tr.SetParent(_root, false);
        tr.SetAsLastSibling();

        // No duplicate check is made, so freeing the same item twice pools it twice.
        _cache_list.Add(state);
    }

    // 以下2种情况直接创建
    // 1) _proto_items 中无 proto_id 的设置
    // 2) cache 中没有空着的对象且 ExtendMode.MaxCount == -1（_has_item_0==false且_item无名为_item0的物品）
    // 最后的结果就是：
    //   1) _has_item_0==true: 无限
    //   2) _has_item_0==false且_item无名为_item0的物品: _proto_items+cache 设置了多少就是多少

    public UIState Alloc(List list, GameObject item0)
    {
        // Alloc tries three sources in order: the pool, then the registered prototype, then a
        // fresh clone of item0.
        UIState state = null;

        string from = null;
        for (int i = 0; i < _cache_list.Count; i++)
        {
            UIState item_state = _cache_list[i];
            // A destroyed Unity object compares equal to null, so such entries are dropped, and
            // i-- keeps the loop on the element that moved into slot i.
            if (item_state == null)
            {
                // 隐患：有了就 remove 不过，都没有发现！！！
                _cache_list.RemoveAt(i);
                i--;
                continue;
            }

            // Accepts an item this list cloned itself, or a prototype copy of the list's
            // prototype. For example, a list with item_proto_id "p1" can reuse any pooled copy
            // whose proto_id is "p1".
            if (item_state.creator == list.list_uni_id
                || (item_state.creator == ITEM_CACHE_NAME && item_state.proto_id == list.item_proto_id))
            {
                state = item_state;

                _cache_list.Remove(item_state);

                // Only reused items are reset to scale one; newly built items keep their
                // prototype's scale.
                state.transform.localScale = Vector3.one;
                break;
            }
        }

        // 从 cache 取出失败时
        if (state == null)
        {
            ProtoInfo info;
            // Dictionary.TryGetValue throws on a null key, so the list needs a non-null
            // item_proto_id here.
            if (_proto_list.TryGetValue(list.item_proto_id, out info))
            {
                state = CreateFromProto(info);
                from = "proto";
            }
        }

        // 资源从 xml 中加载时不需要改变资源（资源生成时已经按当前代码设置好资源）
        if (state != null)
        {
            // Both pooled and prototype-built items pass through ReloadResource; the item0 clone
            // in the else branch does not.
            _loader.ReloadResource(state.gameObject);
        }
        else
        {
            // 从 mold 克隆
            var go = GameObject.Instantiate(item0) as GameObject;
            // The clone gets no proto_id and is owned by this list, so once freed only the same
            // list can take it back.
            state = go.GetComponent<UIState>();
            from = "item0";

            state.proto_id = null;
            state.creator = list.list_uni_id;
            state.CheckInit();
        }

        // from stays null for pooled items, so only new creations are traced.
        if (trace_create && from != null)
        {
            Log.LogInfo("ItemCache.Alloc, create from:{0}, list_id:{1}, proto_id:{2}", from, list.list_uni_id, list.item_proto_id);
        }

        // 如果没有初始化则提出错误到日志中
        if(!state.HasInit)
        {
            // A missing init is only logged; the item is still returned.
            Log.LogInfo("ItemCache.Alloc, not init! create from:{0}, list_id:{1}, proto_id:{2}", from, list.list_uni_id, list.item_proto_id);
        }

        return state;
    }

    /// <summary>
    /// A null go is ignored. Otherwise nested items are freed first, then temporary objects, and
    /// only then is the item pooled.
    /// </summary>
    public void Free(List list, GameObject go)
    {
        if (go == null)
            return;

        FreeNestItems(go);

        UIState.ClearTmpGo(go);

        // go must carry a UIState, because AddToCache reads its transform.
        var state = go.GetComponent<UIState>();

        // 隐患：是否需要加动画？（List 内的接口 DeleteItem/DeleteLast/DeleteItemsAll 语义很模糊）
        // 到底 Free 了什么

        AddToCache(state);
    }

    // 清除 cache 和 proto 中记录
    public void ClearAll(bool clear_proto)
    {
        // 清除原型列表
        if (clear_proto)
        {
            // With clear_proto false, registrations survive and Alloc can still build from them,
            // but every pooled copy is destroyed.
            _proto_list.Clear();
        }

        // 清除对象缓存
        for (int i = 0; i < _cache_list.Count; i++)
        {
            var state = _cache_list[i];
            // DestroyImmediate removes the object at once instead of at the end of the frame,
            // before the list is emptied.
            GameObject.DestroyImmediate(state.gameObject);
        }
        _cache_list.Clear();
    }

    /// <summary>
    /// Keeps the prototypes and drops only the pooled objects.
    /// </summary>
    public void ClearByMoveScene()
    {
        ClearAll(false);
    }

    public void ClearByCreator(string creator_prefix)
    {
        // The match is by prefix, so the prefix "ItemCache" removes every prototype copy. Entries
        // with a null creator are never removed.
        for (int i = 0; i < _cache_list.Count; i++)
        {
            var item_state = _cache_list[i];
            if (item_state.creator != null && item_state.creator.StartsWith(creator_prefix))
            {
                GameObject.DestroyImmediate(item_state.gameObject);
                _cache_list.Remove(item_state);
                // Steps back because Remove shifted the next element into slot i.
                i--;
            }
        }
    }

    #region FreeNestItems

    // 替换 List.GetDepthItems
    // 1) 这个函数可以在 List 被删除后调用！！！（List.GetDepthItems 必须依赖于 List 节点）
    // 2) 性能也比原来好 
    // 3) GetDepthItems 返回一个 GameObject 列表，是非常不好的
    //    返回结果只需要 Transform 即可，GameObject 可以通过 Transform.gameObject 属性访问
    // 备注：仅仅统计 IState 的属性，然后列表化是不够的，应该一起操作
    public void FreeNestItems(GameObject go)
    {
        // Walks go and its descendants breadth first. Each node's listener runs first; a node
        // holding a List ends the descent there, and any other node queues its children.
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(go.transform);

        while (queue.Count > 0)
        {
            var parent = queue.Dequeue();
            if (parent == null)
                continue;

            var item = parent.GetComponent(typeof(IItemCacheListener)) as IItemCacheListener;
            if(item != null)
            {
                item.OnFreeItem();
                // The listener may have destroyed the node, and a destroyed Transform compares
                // equal to null.
                if(parent == null)
                    continue;
            }

            UnityEngine.UI.List subList = parent.GetComponent<UnityEngine.UI.List>();
            if (subList != null)
            {
                // 删除克隆节点
                if (subList.is_clone)
                {
                    // A clone node is destroyed outright; any other list only has its items
                    // removed.
                    GameObject.DestroyImmediate(parent.gameObject);
                }
                else
                {
                    subList.RemoveAllItems(false);
                }

                // Stops the walk here, so nodes below a list are never visited.
                continue;
            }

            // 继续搜索子节点
            for (int i = 0; i < parent.childCount; i++)
            {
                var child = parent.GetChild(i);
                queue.Enqueue(child);
            }
        }
    }

    #endregion

    #region Dump

    public string Dump()
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendFormat("ItemCache.Dump\n");

        sb.AppendFormat("  proto, count:{0}\n", _proto_list.Count);

        foreach (var info in _proto_list.Values)
        {
            // Counts only pooled copies, so items currently in use are not included.
            int cur_count = 0;
            foreach (var elem in _cache_list)
            {
                if (elem.proto_id == info.proto_id)
                    cur_count++;
            }

            // new_count is cur_count minus init_count; for example, init_count 5 with 3 pooled
            // gives -2.
            sb.AppendFormat("    {0}, init_count:{1}, cur_count:{2}, new_count:{3}\n", info.proto_id, info.init_count, cur_count, cur_count - info.init_count);
        }

        sb.AppendFormat("  item, count:{0}\n", _cache_list.Count);

        sb.AppendFormat("  item by creator:\n");
        // Groups pooled items by creator, ordered first so the keys print in sorted order.
        var by_creator = _cache_list.OrderBy(e => e.creator).GroupBy(e => e.creator);
        foreach (var info in by_creator)
        {
            int cnt = info.Count();
            sb.AppendFormat("    {0}, count:{1}\n", info.Key, cnt);
        }

        sb.AppendFormat("  item by proto_id:\n");
        var by_proto_id = _cache_list.OrderBy(e => e.proto_id).GroupBy(e => e.proto_id);
        foreach (var info in by_proto_id)
        {
            int cnt = info.Count();
            sb.AppendFormat("    {0}, count:{1}\n", info.Key, cnt);
        }

        return sb.ToString();
    }

    #endregion
}
