/*
 * A list of items made from a template: the list object's first child is the template (kept
 * inactive) and the items are the children after it. Items come from the item pool (item_cache)
 * when there is one, else are copies of the template; each is named after the template with its
 * index and sends its UI events like any other child.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class List : UIBehaviour
    {
        /// <summary>
        /// Pool the lists take their items from and give them back to.
        /// </summary>
        public static IItemCache item_cache;
        /// <summary>
        /// Whether new items fly in (nothing is animated in this build).
        /// </summary>
        public static bool enable_fly_anim;
        static int s_count;

        /// <summary>
        /// This list node is a copy made for an item, so freeing the item destroys it.
        /// </summary>
        public bool is_clone;
        /// <summary>
        /// Prototype the item pool builds this list's items from, if any ("" for none, as the engine
        /// loads an unset string).
        /// </summary>
        public string item_proto_id = "";
        /// <summary>
        /// Unique id of the list; the pool gives the items this list made back only to it.
        /// </summary>
        public string list_uni_id;

        GameObject Template()
        {
            if (transform.childCount == 0) return null;
            var t = transform.GetChild(0).gameObject;
            if (t.activeSelf) t.SetActive(false);
            if (t.GetComponent<UIState>() == null) t.AddComponent<UIState>();
            return t;
        }

        public int ItemCount
        {
            get { return Mathf.Max(0, transform.childCount - 1); }
        }

        public GameObject GetItem(int index)
        {
            return index >= 0 && index < ItemCount ? transform.GetChild(index + 1).gameObject : null;
        }

        public GameObject AddItem()
        {
            var item0 = Template();
            if (item0 == null)
            {
                Debug.LogError("List.AddItem, no template, list:" + name);
                return null;
            }
            if (list_uni_id == null) list_uni_id = "list_" + (++s_count);
            GameObject go = item_cache != null ? item_cache.Alloc(this, item0).gameObject : (GameObject)Object.Instantiate(item0);
            go.name = item0.name + ItemCount;
            go.transform.SetParent(transform, false);
            go.transform.SetAsLastSibling();
            go.SetActive(true);
            return go;
        }

        public void RemoveItem(GameObject go)
        {
            if (go == null || go.transform.parent != transform || go == Template()) return;
            go.SetActive(false);
            if (item_cache != null) item_cache.Free(this, go);
            else
            {
                go.transform.SetParent(null, false);
                Object.Destroy(go);
            }
        }

        /// <summary>
        /// Removes every item (destroy: destroyed rather than given back to the pool).
        /// </summary>
        public void RemoveAllItems(bool destroy)
        {
            for (int i = ItemCount - 1; i >= 0; i--)
            {
                var go = GetItem(i);
                if (destroy)
                {
                    go.transform.SetParent(null, false);
                    Object.Destroy(go);
                }
                else RemoveItem(go);
            }
        }

        /// <summary>
        /// Makes one item per entry of data (adding or removing items) and fills each with fn.
        /// </summary>
        public void UpdateItems<T>(List<T> data, Action<GameObject, T> fn)
        {
            while (ItemCount > data.Count) RemoveItem(GetItem(ItemCount - 1));
            while (ItemCount < data.Count) AddItem();
            for (int i = 0; i < data.Count; i++) fn(GetItem(i), data[i]);
        }

        /// <summary>
        /// Selects the item whose data is data: switches its toggle on if select, and scrolls it
        /// into view if move_to.
        /// </summary>
        public void SelectItemByData(object data, bool select, bool move_to)
        {
            for (int i = 0; i < ItemCount; i++)
            {
                var go = GetItem(i);
                var s = go.GetComponent<UIState>();
                if (s == null || !Equals(s.data, data)) continue;
                var t = go.GetComponent<Toggle>();
                if (select && t != null) t.isOn = true;
                var sr = GetComponentInParent<ScrollRect>();
                if (move_to && sr != null) sr.MoveToTarget(go);
                return;
            }
        }
    }
}
