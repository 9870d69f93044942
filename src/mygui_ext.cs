/*
 * Extension methods for Unity UI objects. They find children by name or slash path with a
 * breadth-first search, locate the component that owns an element's text, and route text, colour,
 * sprite, image and visibility changes through those lookups. Data and tooltips are stored on a
 * UIState component; lookups walk from the object up through its parents. Layout helpers set
 * anchors, and scroll helpers pick the active child nearest a ScrollRect's pivot. Most lookups log
 * an error and return null on a miss instead of throwing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using mygui2;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static class mygui_ext
{
	////////////////////////////////////
	public static void SetActive(this GameObject go, string id, bool active, bool raise_error=true)
	{
		// When raise_error is false, a missing child is skipped without logging.
		GameObject child = go.FindChild(id, raise_error:raise_error);
		if (child != null)
			child.SetActiveIfNeed(active);
	}

    public static void SetActive(this Component comp, bool active)
    {
        comp.gameObject.SetActive(active);
    }

    public static void SetChildsActive(this GameObject go, bool active)
	{
		SetChildsActive(go.transform, active);
	}
	
	public static void SetChildsActive(this Transform t, bool active)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			t.GetChild(i).gameObject.SetActive(active);
		}
	}
	
	public static void SetChildsActiveIfNeed(this GameObject go, bool active)
	{
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			t.GetChild(i).gameObject.SetActiveIfNeed(active);
		}
	}
	
	public static void SetActiveIfNeed(this GameObject go, bool active)
	{
		// Skips the SetActive call when the object is already in the requested state.
		if (go.activeSelf == active)
			return;
		go.SetActive(active);
	}

    public static void SetInteractable(this GameObject go, string id, bool interactable)
    {
        // Like SetActiveAndInteractable, a missing child or Selectable is skipped.
        var obj = go.FindChild<Selectable>(id);
        if (obj)
            obj.interactable = interactable;
    }

	public static void SetActiveAndInteractable(this GameObject go, string id, bool active, bool interactable)
	{
		Selectable obj = go.FindChild<Selectable>(id);
		if (obj)
		{
			obj.gameObject.SetActive(active);
            obj.interactable = interactable;
		}
    }

    public static void SetAlpha(this GameObject go, float alpha, bool include_children)
    {
        // A CanvasGroup scales the alpha of the whole subtree and is added if absent. The other
        // branch changes only this object's CanvasRenderer and does nothing when there is none.
        if (include_children)
        {
            var group = go.GetOrCreateComponent<CanvasGroup>();
            group.alpha = alpha;
        }
        else
        {
            var r = go.GetComponent<CanvasRenderer>();
            if (r)
                r.SetAlpha(alpha);
        }
    }

    public static Dictionary<string, string> GetStrDataDict(this DataBehaviour bhv)
    {
        // Always returns a new dictionary, left empty when str_data is null; entries are parsed
        // with '=' as the key/value separator.
        var dict = new Dictionary<string, string>();
        if (bhv.str_data != null)
        {
            TextParser.ParseIni(bhv.str_data, dict, '=', false);
        }
        return dict;
    }

    //仅做存储 code由外部做表达
    static public void SetData(this GameObject go, object data)
    {
        // Adds a UIState on first use, so setting data also marks the object for the FindData and
        // FindTips walks.
        var state = go.GetOrCreateComponent<UIState>();
        state.data = data;
    }

    static public void SetData(this UIBehaviour bhv, object data)
    {
        bhv.state.data = data;
    }

    static public object GetData(this GameObject go)
    {
        // Returns null when the object has no UIState, rather than adding one as SetData does.
        var state = go.GetComponent<UIState>();
        return state != null ? state.data : null;
    }
    static public object GetData(this UIBehaviour bhv)
    {
        return bhv.state.data;
    }

    static public T FindData<T>(this GameObject go)
    {
        //从自身开始查找 
        Transform t = go.transform;
        // Walks from this object up to the root and returns the first data that is a T. Null data
        // never matches, because `is` fails on null. Example: a child holds a string and its
        // parent holds an int, so FindData<int> from the child skips the string and returns the
        // parent's int.
        while (t)
        {
            UIState state = t.GetComponent<UIState>();
            if (state != null && state.data is T) return (T)(state.data);

            t = t.parent;
        }
        // Reached when no ancestor has matching data: null for reference types, zero or empty for
        // value types.
        return default(T);
    }

    static public T FindData<T>(this UIBehaviour bhv)
    {
        return bhv.gameObject.FindData<T>();
    }

    //仅做存储 offset由外部做表达
    static public void SetTips(this GameObject go, object tips)
    {
        var state = go.GetOrCreateComponent<UIState>();
        state.tips = tips;
    }

    static public void SetTips(this UIBehaviour bhv, object tips)
    {
        bhv.state.tips = tips;
    }

    static public object GetTips(this GameObject go)
    {
        var state = go.GetComponent<UIState>();
        return state != null ? state.tips : null;
    }

    static public object GetTips(this UIBehaviour bhv)
    {
        return bhv.state.tips;
    }

    static public object FindTips(this GameObject go)
    {
        //从自身开始查找 
        Transform t = go.transform;
        // Same upward walk as FindData, but any non-null tips matches, whatever its type.
        while (t)
        {
            UIState state = t.GetComponent<UIState>();
            if (state != null && state.tips != null) return state.tips;

            t = t.parent;
        }
        return null;
    }

    static public object FindTips(this UIBehaviour bhv)
    {
        return bhv.gameObject.FindTips();
    }

    ////////////////////////////////////
    /* 动态文本处理函数回调，动态处理文本，用于比较耗时的文本生成
     */
    public static void SetDynText(this Text text, mygui2.GetDynTextHandler handler, object data = null, float time_wait=0.5f)
    {
        // Reuses an existing DynTextBehaviour or adds one, so repeat calls re-initialise one
        // behaviour rather than stacking several.
        var bhv = text.gameObject.GetOrCreateComponent<mygui2.DynTextBehaviour>();
        bhv.Init(handler, data, time_wait);
    }


    ////////////////////////////////////
    public static string GetText(this GameObject go)
	{
		// Returns null when no text owner exists; FindTextOwner has already logged that case.
		var owner = go.FindTextOwner();
		return owner != null ? owner.text : null;
	}

    public static string GetText(this UIBehaviour bhv)
    {
        return bhv.gameObject.GetText();
    }

    public static void SetText(this GameObject go, string value)
	{
        if (go == null)
        {
            Log.LogError("SetText, go is null!");
            return;
        }

		// A missing owner is logged by FindTextOwner and the value is dropped.
		var owner = go.FindTextOwner();
		if (owner != null)
			owner.text = value;
	}

    public static void SetText(this UIBehaviour bhv, string value)
    {
        if (bhv == null)
        {
            Log.LogError("SetText, bhv is null!");
            return;
        }

        bhv.gameObject.SetText(value);
    }

	public static void SetText(this GameObject go, string id, string value)
	{
        if (go == null)
        {
            Log.LogError("SetText, go is null!");
            return;
        }

        // If the child is missing, FindChild logs and returns null, and this SetText overload then
        // logs the null object too.
        go.FindChild(id).SetText( value);
	}

    public static void SetText(this UIBehaviour bhv, string id, string value)
    {
        if (bhv == null)
        {
            Log.LogError("SetText, bhv is null!");
            return;
        }

        bhv.FindChild(id).SetText(value);
    }

    public static void SetTextByArgs(this GameObject go, params object[] args)
    {
        // Only acts when the owner is a Text component; other ITextOwner types are left unchanged.
        var tbhv = go.FindTextOwner() as Text;
        if (tbhv)
            tbhv.SetTextByArgs(args);
    }

    public static void SetTextByArgs(this UIBehaviour bhv, params object[] args)
    {
        bhv.gameObject.SetTextByArgs(args);
    }

    public static void SetChildTextByArgs(this GameObject go, string id, params object[] args)
    {
        go.FindChild(id).SetTextByArgs(args);
    }


    public static void SetTextAndActive(this GameObject go, string value)
	{
		go.SetText(value);
		// The text is assigned before hiding, so an object hidden by an empty value keeps that
		// empty text.
		go.SetActive( !string.IsNullOrEmpty(value));
	}
	
	public static void SetTextAndActive(this GameObject go, string id, string value)
	{	
		GameObject child = go.FindChild(id);
		if (child != null)
		{
			child.SetTextAndActive(value);
		}
	}

    public static void SetTextAndActive(this UIBehaviour bhv, string value)
    {
        bhv.gameObject.SetTextAndActive(value);
    }

    public static void SetTextAndActiveParent(this GameObject go, string value)
	{
		go.SetText(value);
        // Shows or hides the parent instead of this object, leaving this object's own active flag
        // as it was.
        go.transform.parent.gameObject.SetActive( !string.IsNullOrEmpty(value));
    }
	
	//大小在Text内置属性
	public static void SetTextAndColor(this GameObject go, string value, Color color)
	{
        var owner = go.FindTextOwner();
        if (owner != null)
        {
			owner.text = value;
            // The colour below is applied only after a text owner has been found, and only to an
            // owner that is a Graphic (a Text or an ArtText).
            go.SetActive( !string.IsNullOrEmpty(value));
            Graphic graphic = owner as Graphic;
            if (graphic)
                graphic.color = color;
        }
    }

	public static void SetTextAndStyle(this GameObject go, string value, TextStyleId style_id)
	{
		var owner = go.FindTextOwner();
		if (owner != null)
		{
			owner.text = value;
            go.SetActive( !string.IsNullOrEmpty(value));
			// TextStyleId.None keeps the current colour, and so does an owner that is no Graphic.
			Graphic graphic = owner as Graphic;
			if (style_id != TextStyleId.None && graphic)
				graphic.color = TextStyleUtils.GetColor(style_id);
		}
	}

	/// <summary>
	/// Unlike the overload above, this one never toggles activity and always applies the style
	/// colour, even for TextStyleId.None.
	/// </summary>
	public static void SetTextAndStyle(this GameObject go, string id, string text, TextStyleId style_id)
	{
		Text tbhv = go.FindChild<Text>(id);
		if (tbhv)
		{
			tbhv.text = text;
			tbhv.color = TextStyleUtils.GetColor(style_id);
		}
	}

    //调试用
	public static void AddText(this GameObject go, string text, int fontSize=22,
                              TextStyleId color_id=TextStyleId.Title,TextAnchor alignment=TextAnchor.MiddleCenter)
	{
		// Adds a new Text component on every call. The font is resolved through UIResPool with a
		// null id.
		var tbhv = go.AddComponent<Text>();
        tbhv.font = UIResPool.instance.FontFromId(tbhv, null);
		tbhv.fontSize = fontSize;
		tbhv.color = TextStyleUtils.GetColor(color_id);
		tbhv.alignment = alignment;
		tbhv.text = text;
	}

	//////////////////////////////////////
	/* TextOwner 用于接管文本的修改
	 * 为了防止各个组件互相依赖 TextOwner在有关联的逻辑代码中扩展
	 */
    public static ITextOwner FindTextOwner(this GameObject go)
    {
        // Search order: a component on the object itself, then a component on a direct child named
        // "Text". Anything deeper is not searched.
        if (go != null)
        {
            //优先从底层开始找 找不到跟结点再往回找
            ITextOwner contr = go.GetComponent(typeof(ITextOwner)) as ITextOwner;
            if (contr != null) return contr;

            //遵循惯例 Button组件的文本相关组件 应该在child为Text的对象身上
            var trans = go.transform.Find("Text");
            if (trans)
            {
                contr = trans.GetComponent(typeof(ITextOwner)) as ITextOwner;
                if (contr != null) return contr;
            }
        }

        // Also reached when go is null, so callers get a log line instead of an exception.
        Log.LogError("FindTextOwner, cant fint ITextOwner at go:{0}", go);
        return null;
    }

    //////////////////////////////////////
    public static string GetSpriteId(this Button btn)
    {
        // Returns null when the button's target graphic is not an Image.
        Image img = btn.targetGraphic as Image;
        if (img != null)
        {
            // Reads the non-public field "m_Sprite_id" of the Image by reflection.
            return (string)ReflectionUtils2.GetFieldValue(img,"m_Sprite_id");
        }
        return null;
    }

    public static string GetSpriteId(this Image img)
    {
        return (string)ReflectionUtils2.GetFieldValue(img,"m_Sprite_id");
    }

    //////////////////////////////////////
    public static void SwitchRawImage<T>(this RawImage img, string res_id) where T:RawImage
    {
        // Each call builds and loads a new DynTexture (non-fastest load) and hands it to the
        // SwitchRawImage component, which is added on first use.
        var sri = img.gameObject.GetOrCreateComponent<SwitchRawImage>();
        DynTexture tex = new DynTexture();
        tex.Load(res_id,false);
        sri.SwitchTexture<T>(tex);
    }

    public static void SetRawImage(this RawImage img, string res_id, bool is_fastest)
    {
        // Reuses the DynTexture already on the image and creates one only on the first call, so
        // later loads go through the same texture object.
        DynTexture tex = img.DynTexture as DynTexture;
        if (tex==null)
            img.DynTexture = tex = new DynTexture();
        tex.Load(res_id, is_fastest);
    }
    public static void SetRawImage(this RawImage img, string res_id)
    {
        img.SetRawImage(res_id, false);
    }

    public static void SetRawImage(this GameObject go, string res_id)
    {
        var img = go.GetComponent<RawImage>();
        if (img)
            img.SetRawImage( res_id);
        else
            Log.LogError("SetRawImage, cant find RawImage");
    }
    public static void SetRawImage(this GameObject go, string id, string res_id)
    {
        var img = go.FindChild<RawImage>(id);
        if (img)
            img.SetRawImage( res_id);
        else
            Log.LogError("SetRawImage, cant find RawImage");
    }

    /// <summary>
    /// The image is passed along with the id so that UIResPool can resolve the sprite in the
    /// image's context.
    /// </summary>
    public static void SetSprite(this Image img, string sprite_id)
	{
		//图片资源加载 现根据当前GlyphTable找资源 找不到则从表格中取 
        img.sprite = mygui2.UIResPool.instance.SpriteFromId(img, sprite_id);
	}

	public static void SetSprite(this GameObject go, string sprite_id)
	{
		Image v = go.GetComponent<Image>();
		if (v)
			v.SetSprite( sprite_id);
        else
            Log.LogError("SetSprite, cant find Image");
    }

	public static void SetSprite(this GameObject go, string img_id, string sprite_id)
	{
		Image v = go.FindChild<Image>(img_id);
		if (v)
			v.SetSprite( sprite_id);
        else
            Log.LogError("SetSprite, cant find Image");
	}

    public static void SetSprite(this UIBehaviour bhv, string img_id, string sprite_id)
    {
        Image v = bhv.FindChild<Image>(img_id);
        if (v)
            v.SetSprite(sprite_id);
        else
            Log.LogError("SetSprite, cant find Image");
    }

    public static void SetSpriteAndActive(this GameObject go, string sprite_id)
	{
		Image uiimg = go.GetComponent<Image>();
		if (uiimg)
			uiimg.SetSprite( sprite_id);
		// Visibility follows sprite_id even when there is no Image on the object.
		go.SetActive( !string.IsNullOrEmpty(sprite_id));
	}

	public static void SetSpriteAndActive(this GameObject go, string img_id, string sprite_id)
	{
		Image uiimg = go.FindChild<Image>(img_id);
		if (uiimg)
		{
			uiimg.SetSprite( sprite_id);
			// Visibility is toggled only when the child Image exists.
			uiimg.SetActive( !string.IsNullOrEmpty(sprite_id));
		}
	}

	////////////////////////////////////Find Child
	public static GameObject FindChild(this GameObject go, string id, bool check_visible=false, bool raise_error=true)
	{
        if (go == null)
        {
            if(raise_error)
                Log.LogError("FindChild, go is null");
            return null;
        }

		// Returns the GameObject of the matching transform, or null on a miss.
		Transform t = FindChild(go.transform, id, check_visible, raise_error);
		return t != null ? t.gameObject : null;
    }

    public static GameObject FindChild(this UIBehaviour bhv, string id, bool check_visible = false, bool raise_error = true)
    {
        return bhv.gameObject.FindChild(id, check_visible, raise_error);
    }

    public static T FindChild<T>(this GameObject go, string id, bool check_visible=false, bool raise_error=true) where T:Component
    {
		Transform t = FindChild(go.transform, id, check_visible,raise_error);
		// A found child without a T component yields null, which is not logged.
		return t != null ? t.GetComponent<T>() : default(T);
    }

    public static T FindChild<T>(this UIBehaviour bhv, string id, bool check_visible = false, bool raise_error = true) where T : Component
    {
        return bhv.gameObject.FindChild<T>(id, check_visible, raise_error);
    }

    public static bool HaveChild(this GameObject go, string id)
    {
        // Checks direct children only, unlike FindChild, which searches the whole subtree.
        for (int i = 0; i < go.transform.childCount; ++i)
        {
            if (go.transform.GetChild(i).name == id)
            {
                return true;
            }
        }
        return false;
    }

    public static void DelChild(this GameObject go, string id)
    {
        Transform t = go.transform;
        // Destroys every direct child with that name, not just the first one.
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform ct = t.GetChild(i);
            if (ct.name == id)
            {
                GameObjectUtils.Destroy(ct.gameObject);
            }
        }
    }

    /// <summary>
    /// One queue shared by all FindChild calls. Every path through FindChildDirect leaves it empty,
    /// either cleared on a hit or drained on a miss.
    /// </summary>
    static Queue<Transform> s_findchild_queue = new Queue<Transform>();
    static Transform FindChild(Transform t, string id, bool check_visible, bool raise_error)
    {
        // An empty or null id returns null without logging.
        if (string.IsNullOrEmpty(id)) return null;

        // With check_visible set, a start object rejected by IsActive makes every lookup fail.
        if (check_visible && !t.IsActive()) return null;

        // "." stands for the start transform itself.
        if (id == ".") return t;

        if (id.IndexOf('/') >= 0)
        {
            string[] path = id.Split('/');
            foreach (string segment in path)
            {
                // Each path segment is searched breadth-first under the previous match, so
                // segments need not be direct children. Example: "a/b" finds b anywhere below the
                // first a that is found.
                t = FindChildDirect(t, segment, check_visible);
                if (t == null)
                {
                    if (raise_error) Log.LogError("FindChild failed, id:{0}", id);
                    break;
                }
            }
            // Null when any segment fails; the error names the full path.
            return t;
        }
        else
        {
            t = FindChildDirect(t, id, check_visible);
            if (t == null && raise_error)
            {
                Log.LogError("FindChild failed, id:{0}", id);
            }
            return t;
        }
    }
    static Transform FindChildDirect(Transform t, string id, bool check_visible)
    {
        var que = s_findchild_queue;
        que.Enqueue(t);

        while (que.Count > 0)
        {
            t = que.Dequeue();
            // Asks for a direct child of t named id before queueing t's children. The search
            // therefore goes level by level, and the shallowest match wins.
            Transform trans = t.FindChild(id);
            if (trans != null)
            {
                // A match that is rejected by IsActive does not end the search. A visible node
                // with the same name found later can still be returned.
                if (!check_visible || trans.IsActive())
                {
                    que.Clear();
                    return trans;
                }
            }

            for (int i=0, imax=t.childCount; i < imax; i++)
            {
                trans = t.GetChild(i);
                // With check_visible set, hidden subtrees are never entered, so nothing inside
                // them can match.
                if (!check_visible || trans.IsActive())
                {
                    que.Enqueue(trans);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// 选中ToggleGroup中的一个子项 并将之滚动至视图中心
    /// </summary>
    public static void SelectAndMoveTo(this ToggleGroup obj, string child_id)
    {
        // Resolves the child with the UIBehaviour overload of FindChild, which searches the
        // group's whole subtree.
        var trans = obj.FindChild(child_id);
        if (!trans)
        {
            Log.LogError("{0} is not found in  ToggleGroup {1}", child_id, obj.name);
            return;
        }

        // The item is selected before scrolling, so the selection stays in place even when no
        // ScrollRect is found.
        obj.SelectItemById(child_id);

        // The ScrollRect can be on any ancestor of the group or on the group itself.
        var sr = obj.GetComponentInParent<ScrollRect>();
        if (!sr)
        {
            Log.LogError(" ToggleGroup {0} has not ScrollRect parent", obj.name);
            return;
        }

        sr.MoveToTarget(trans);
    }

    /// <summary>
    /// 设置Child的颜色
    /// </summary>
    public static void SetChildsColor(this GameObject g, Color color)
    {
        // Direct children only; grandchildren keep their colours.
        for (int i = 0; i < g.transform.childCount; i++)
        {
            Graphic graph = g.transform.GetChild(i).GetComponent<Graphic>();
            if (graph != null) graph.color = color;
        }
    }

    public static void SetChildsTextColor(this GameObject g, Color color)
    {
        for (int i = 0; i < g.transform.childCount; i++)
        {
            Text text = g.transform.GetChild(i).GetComponent<Text>();
            if (text != null)
                text.color = color;
        }
    }

    public static void SetChildsStyle(this GameObject g, TextStyleId id)
    {
        for (int i = 0; i < g.transform.childCount; i++)
        {
            Text text = g.transform.GetChild(i).GetComponent<Text>();
            if (text != null)
                text.color = TextStyleUtils.GetColor(id);
        }
    }

    /////////////////////////////////////////
    public static void AlignTopRight(this GameObject go, Vector2 offset)
    {
        RectTransform rt = go.transform as RectTransform;
        // Both anchors at (1,1) measure offset from the parent's top-right corner. Example:
        // (-10,-10) puts the pivot 10 units left of and 10 units below that corner.
        rt.anchorMin = rt.anchorMax = Vector2.one;
        rt.anchoredPosition = offset;
    }

    /////////////////////////////////////////
    public static void AlignCenter(this GameObject go)
    {
        RectTransform rt = go.transform as RectTransform;
        // Anchors at the parent's centre; a zero position puts the pivot exactly there.
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = Vector2.zero;
    }

    /////////////////////////////////////////
    public static void AlignFullSize(this GameObject go)
    {
        RectTransform rt = go.transform as RectTransform;
        rt.AlignFullSize();
    }

    public static void AlignFullSize(this RectTransform rt)
    {
        // Anchors stretched over the whole parent, with all offsets zero, make the rect match the
        // parent's rect exactly.
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;

        rt.sizeDelta = Vector2.zero;
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector3.zero;
    }

    private static Vector2 CalculateOffset(RectTransform t1, RectTransform t2,Camera camera)
    {
        Vector2 point1 = new Vector2();
        // Maps the screen origin into each rect's local space. The difference is how far apart the
        // two local frames are at that point.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(t1, Vector2.zero, camera, out point1);
        Vector2 point2 = new Vector2();
        RectTransformUtility.ScreenPointToLocalPointInRectangle(t2, Vector2.zero, camera, out point2);
        return point2 - point1;
    }

    public static RectTransform[] GetChildArr(this Transform t)
    {
        RectTransform[] arr = new RectTransform[t.childCount];
        for(int i = 0;i < arr.Length;i++)
        {
            // The cast throws InvalidCastException if a child has a plain Transform instead of a
            // RectTransform.
            arr[i] = (RectTransform)t.GetChild(i);
        }

        return arr;
    }

    public static void SetAnchoredX(this RectTransform rt, float x, bool round_to_int = false)
    {
        // Example: 12.6 becomes 13. Only x changes, and y keeps its current anchored value.
        if(round_to_int)
            x = Mathf.RoundToInt(x);
        var pos = rt.anchoredPosition;
        pos.x = x;
        rt.anchoredPosition = pos;
    }

    public static void ClearToggleGroupSelection()
    {
        System.Type type = typeof(ToggleGroup);
        // Reads the static field "s_sel_map" of ToggleGroup by reflection. Because it is static,
        // clearing it affects every group at once.
        FieldInfo info = type.GetField("s_sel_map", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        IDictionary dict = info.GetValue(null) as IDictionary;
        dict.Clear();
    }

	public static Vector3 GetScreenPos(Transform t)
	{
		Camera cam = UIManager.RootCamera;
		Vector3 pos = Vector3.zero;

		// Maps the transform's local origin to world space, then to screen pixels with the root UI
		// camera; z holds the depth from that camera.
		pos = t.localToWorldMatrix.MultiplyPoint3x4(pos);
		pos = cam.WorldToScreenPoint(pos);

		return pos;
	}

    public static void SetGray(this GameObject go, string id, bool value)
    {
        // A missing child is logged by FindChild and greying is skipped.
        Graphic graphic = go.FindChild<Graphic>(id);
        if (graphic)
        {
            ugui_ext.SetGray(graphic, value);
        }
    }
    /// <summary>
    /// 找到ContentSizeFitter list里面最靠近中心的元素 list必须是ContentSizeFitter
    /// </summary>
    public static Transform FindCenterItem(Transform root, Transform list)
    {
        // distance is only read once center has been set, so its initial zero never wins a
        // comparison.
        float distance = 0;
        Transform center = null;
        for (int i = 0;i < list.childCount; i++)
        {
            Transform child = list.GetChild(i);
            // Checks activeSelf only, so a child whose own flag is on is still measured.
            if(!child.gameObject.activeSelf) continue;
            Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(root, child);
            // Distance is measured from root's local origin (its pivot). Example: children centred
            // at (0,120) and (0,-30) give 120 and 30, so the second is chosen.
            float center_distance = bounds.center.magnitude;
            // The strict < keeps the earlier child on a tie.
            if (center == null || center_distance < distance)
            {
                center = child;
                distance = center_distance;
            }
        }

        // Null when the list has no active children.
        return center;
    }

    public static Transform FindCenterItem(this ScrollRect sr)
    {
        Transform root = sr.transform;
        // Distance is measured from the ScrollRect's own pivot, with the content's children as
        // candidates.
        return FindCenterItem(root, sr.content);
    }
}
