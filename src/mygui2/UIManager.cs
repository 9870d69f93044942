/*
 * Static front for the panel system: most members forward to UIChain, and Init connects UIResPool
 * to rich text, art text, list item caching and raw images before installing a raycast filter. It
 * also keeps a short-lived input lock: LockInput arms a frame countdown, LateUpdate must be called
 * once per frame to run it, and FilterRaycast drops hits outside the locked object while the lock
 * is on. The rest converts rects to screen space and writes panel and layout dumps for diagnosis.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace mygui2
{
    public static class UIManager
    {
        public static void Init()
        {
            RichTextRender.manager = UIResPool.instance;
            ArtText.manager = UIResPool.instance;
            ItemCache.instance.Init(UIResPool.instance);
            List.item_cache = ItemCache.instance;
            RawImage.load_by_render_handler = mygui_ext.SetRawImage;
            EventSystem.filterRaycastHandler += FilterRaycast;
        }

        public static void LateUpdate()
        {
            UpdateLockInput();
        }

        public static Vector3 HidePos { get { return UIChain.HidePos; } }

        public static List<PanelInfo> PanelList { get { return UIChain.PanelList; } }

        public static Camera RootCamera { get { return UIChain.RootCamera; } }

        public static GameObject RootGo { get { return UIChain.PanelRoot.gameObject; } }

        public static UnityEngine.EventSystems.EventSystem EventSystem { get { return UIChain.EventSystem; } }

        public static bool HideUI { get { return UIChain.HideUI; } set { UIChain.HideUI = value; } }

        public static bool HideScene { get { return UIChain.HideScene; } }

        public static void UpdateOrder(PanelInfo info) { UIChain.UpdateOrder(info); }

        public static void UpdateAlpha(PanelInfo info) { UIChain.UpdateAlpha(info); }

        public static bool OnPressBack() { return UIChain.OnPressBack(); }

        public static bool IsTopActive(IPanel p) { return UIChain.IsTopActive(p); }

        public static int IsTopActive_ret { get { return UIChain.IsTopActive_ret; } }

        public static IPanel FindTopOnlyActive() { return UIChain.FindTopOnlyActive(); }

        public static PanelInfo CreatePanelInfo(string name, IPanel panel)
        {
            var ret = UIChain.CreatePanelInfo(name, panel);
            return ret;
        }

        public static GameObject CreateEmptyGo(string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.layer = UIChain.Layer;
            return go;
        }

        /// <summary>
        /// Matches on the short type name only and returns the first panel in PanelList order; a
        /// match that is not an IPanelEx gives null.
        /// </summary>
        public static IPanelEx FindPanel(string class_name)
        {
            var list = PanelList;
            foreach(var info in list)
            {
                if(info.panel.GetType().Name == class_name)
                {
                    return info.panel as IPanelEx;
                }
            }
            return null;
        }

        public static T FindPanel<T>() where T : IPanel
        {
            var class_name = typeof(T).Name;
            return (T)FindPanel(class_name);
        }

        /// <summary>
        /// Uses the first enabled panel canvas's rect size, and falls back to Screen pixels when no
        /// panel canvas is enabled.
        /// </summary>
        public static Vector2 GetUnScaledScreenSize()
        {
            var rt = GetFirstRT();
            if (rt != null)
                return rt.rect.size;
            else
                return new Vector2(Screen.width, Screen.height);
        }

        public static RectTransform GetFirstRT()
        {
            var list = PanelList;
            foreach (var info in list)
            {
                if(info.canvas.enabled)
                {
                    return info.rt;
                }
            }
            return null;
        }

        public static void SetLayerVisible(ObjLayer layer, bool bShow)
        {
            Camera cam = RootCamera;
            uint currentMask = (uint)cam.cullingMask;
            uint flags = 1U << (int)layer;
            // One bit per layer, e.g. layer 5 is 0x20; the mask is written back only when it
            // actually changes.
            int newMask = (int)(bShow ? (currentMask | flags) : (currentMask & ~flags));
            if(newMask != currentMask)
                cam.cullingMask = newMask;
        }

        public static void SetDebugReplacementShader(Shader sdr)
        {
            var cam = RootCamera;
            if (sdr)
                cam.SetReplacementShader(sdr, null);
            else
                cam.ResetReplacementShader();
        }
        
        /// <summary>
        /// The result is measured from the bottom-left of screen_rt by default; is_y_down flips it
        /// to top-left, e.g. height 1080, y 100 and size 50 give 1080 - 50 - 100 = 930.
        /// </summary>
        public static Rect GetPosInScreen(RectTransform rt, RectTransform screen_rt = null, bool is_y_down = false)
        {
            if (screen_rt == null) screen_rt = GetFirstRT();
            var rc = screen_rt.rect;
            
            var b = ugui_ext.CalculateRelativeRectTransformBounds(screen_rt, rt);
            var size = b.size;
            var pos = b.min - (Vector3)rc.min;
            if (is_y_down)
            {
                pos.y = rc.height - size.y - pos.y;
            }
            return new Rect(pos.x, pos.y, size.x, size.y);
        }
        
        static GameObject _lock_go;
        static int _lock_count;
        static bool _lock_enable;
        /// <summary>
        /// LockInput sets the count to 5, and each call lowers it first, so the lock stays on for
        /// at most four frames and only in frames where the locked object can be hit at its centre.
        /// </summary>
        static void UpdateLockInput()
        {
            _lock_enable = false;
            if(_lock_count > 0) _lock_count--;
            
            if( _lock_count > 0 && _lock_go!=null && IsCanInput(_lock_go))
            {
                _lock_enable = true;
            }
        }
        
        /// <summary>
        /// Turns off the whole EventSystem, unlike LockInput, which still lets hits inside one
        /// object through; the screen stays locked until UnlockScreen runs.
        /// </summary>
        public static void LockScreen()
        {
            EventSystem.enabled = false;
        }
        
        public static void UnlockScreen()
        {
            EventSystem.enabled = true;
        }
        
        public static void LockInput(GameObject go)
        {
            _lock_go = go;
            _lock_count = 5;
        }
        
        public static GameObject HitTest(Vector2 pos)
        {
            return EventSystem.HitTest(pos);
        }
        
        static void FilterRaycast(List<UnityEngine.EventSystems.RaycastResult> list)
        {
            if (!_lock_enable) return;
            if (_lock_go == null) return;

            // After a removal the later items shift down one place, and the i-- keeps the loop on
            // the item that moved into slot i.
            for(int i = 0; i < list.Count;++i)
            {
                var item = list[i];
                if (!item.gameObject.IsChildOf(_lock_go))
                {
                    i--;
                    list.Remove(item);
                }
            }
            
        }

        /// <summary>
        /// Checks that the topmost hit at the screen point of go's rect centre belongs to go or its
        /// children, i.e. that go is not covered there; inactive objects and objects without a
        /// RectTransform fail.
        /// </summary>
        public static bool IsCanInput(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            var rt = go.transform as RectTransform;
            if (rt == null) return false;
            
            var center = rt.rect.center;
            var pos = rt.localToWorldMatrix.MultiplyPoint3x4(center);
            var pos2 = RectTransformUtility.WorldToScreenPoint(RootCamera, pos);
            var go2 = HitTest(pos2);
            if (go2.IsChildOf(go)) return true;
            return false;
        }

        public static void ShowPanel(PanelInfo info)
        {
            UIChain.ShowPanel(info);
        }

        public static void HidePanel(PanelInfo info, bool destroy)
        {
            UIChain.HidePanel(info, destroy);
        }

        /// <summary>
        /// Looks the panel up by type name and asks it to hide itself; nothing happens when no
        /// panel matches.
        /// </summary>
        public static void HidePanel(string class_name)
        {
            var panel = FindPanel(class_name);
            if (panel != null) panel.Hide();
        }

        public static string Dump()
        {         
            var list = UIChain.PanelList;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("UIManager, dump, count:{0}\n", list.Count);
            foreach (var item in list)
            {
                var p = item.panel;
                sb.AppendFormat("  name:{0}, hide_flag:{1}, hide_alpha:{2}\n",
                    p.GetType().Name, p.hideFlag, p.hideAlpha);
            }
            return sb.ToString();
        }

        public static string DumpTree()
        {
            var list = UIChain.PanelList;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("UIManager.Dump, count:{0}, screen-size:{1}x{2}, hide_scene:{3}\n",
                list.Count, Screen.width, Screen.height, HideScene);

            foreach (var item in list)
            {
                sb.AppendFormat("  go:{0}, panel:{1}, hideFlags:{2}, hideAlpha:{3}, selfAlpha:{4}",
                    item.go, item.panel, item.panel.hideFlag, item.panel.hideAlpha, item.panel.selfAlpha);
                
                // Disabled canvases are only flagged, and their children are not walked.
                if (!item.canvas.enabled)
                {
                    sb.AppendFormat(", disabled!\n");
                }
                else
                {
                    sb.Append("\n");
                    var root = item.canvas.transform as RectTransform;
                    DumpTree(sb, "    ", item.rt, root);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Recurses depth-first, adding two spaces of indent per level and skipping children that
        /// are inactive themselves; the in-screen rect is measured against the panel's canvas root.
        /// </summary>
        static void DumpTree(System.Text.StringBuilder sb, string prefix, RectTransform t, RectTransform root)
        {
            sb.AppendFormat("{0}{1}", prefix, t.name);
            sb.AppendFormat(", pos:{0}", t.anchoredPosition3D);
            sb.AppendFormat(", anchor:{0} {1}", t.anchorMin, t.anchorMax);
            sb.AppendFormat(", offset:{0} {1}", t.offsetMin, t.offsetMax);
            sb.AppendFormat(", pivot:{0}", t.pivot);
            sb.AppendFormat(", rect:{0}", t.rect);
            sb.AppendFormat(", size:{0}", t.sizeDelta);
            var v = GetPosInScreen(t, root);
            sb.AppendFormat(", in-screen:{0}", v);

            var txt = t.GetComponent<Text>();
            if(txt != null)
            {
                sb.AppendFormat(", text:{0}", txt.text);
            }
            var canv = t.GetComponent<Canvas>();
            if(canv != null)
            {
                sb.AppendFormat(", canvas(enabled:{0})", canv.enabled);
            }
            var cg = t.GetComponent<CanvasGroup>();
            if(cg!=null)
            {
                sb.AppendFormat(", cg(alpha:{0})", cg.alpha);
            }
            sb.Append("\n");
            prefix += "  ";
            for (int i = 0; i < t.childCount; ++i)
            {
                var c = t.GetChild(i) as RectTransform;
                if (c == null || !c.gameObject.activeSelf) continue;
                DumpTree(sb, prefix, c, root);
            }
        }
    }
}
