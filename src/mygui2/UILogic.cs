/*
 * Drives one screen's logic on top of Unity UI objects. A logic is bound in two stages: first to a
 * placeholder node, then to the content node whose UIEventListener feeds OnHandleEvent, either
 * directly or after a loader fetches its resource. OnHandleEvent keeps the sender and event data
 * in fields for one event. It always dispatches lifecycle events, but passes input events to the
 * virtual hooks that subclasses override only while the logic is visible. Child logics form a tree
 * built through AddChild and are bound and unbound with their parent. Every instance is tracked by
 * weak reference, so static code can find logics by class name; this is how the global badge
 * table, keyed "LogicName/childName", reaches live screens, while per-instance tasks advance in
 * PostUpdate and a static pack preloads assets for logics that opt in.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace mygui2
{
	/// <summary>
	/// UI逻辑，对应一个shop_xxx.xml文件
	/// 
	/// 本类主要处理UIEventParam的转发，不要让无关的逻辑引用本类型的参数
	/// </summary>
	public abstract class UILogic : UIEventHandler
	{
		/// <summary>
		/// Outer node this logic is first bound to. Visibility is toggled on it, and when a
		/// resource id is set the loaded content is parented under it.
		/// </summary>
		private GameObject _go1;
		/// <summary>
		/// Visibility requested before binding. It is applied to _go1 in Bind1 and returned by
		/// LocalVisible while unbound, where null reads as false.
		/// </summary>
		private bool? _init_visible;
		/// <summary>
		/// Content node that receives events and is returned by gameObject. It is the same object
		/// as _go1 unless the content is loaded through _res_id.
		/// </summary>
		private GameObject _go2;
		private UIEventListener _listener;
		private RectTransform _rt;
		private CanvasGroup _cg;
		private Image _back_img;
		/// <summary>
		/// Binding stage: 0 is unbound, 1 holds only _go1, and 2 also holds _go2 and the listener.
		/// Bind1 requires 0 and Bind2 requires 1; unbinding walks back down in the same order.
		/// </summary>
		private int _bind_state;
		private UILogicLoader _loader;
		/// <summary>
		/// Next Time.time at which dead weak references are pruned; shared by all instances.
		/// </summary>
		private static float _time_clear_ref;
		private string _go_id;
		private string _new_go_name;
		private string _res_id;
		private bool _destroy_when_hide;
		private UILogic _parent;
		private List<UILogic> _children;
		/// <summary>
		/// Sender and data of the event being handled. They are set at the start of OnHandleEvent
		/// and nulled at its end, so they only hold values inside event hooks.
		/// </summary>
		protected UIBehaviour _cur_sender;
		protected UIEventData _cur_event_data;
		/// <summary>
		/// Set by any show or hide and consumed by LateUpdate, so several changes between two calls
		/// raise VisibleChangeEvent once.
		/// </summary>
		private static bool _visible_changed;
		/// <summary>
		/// Must be assigned before IsFuncOpen or SetFuncOpen runs, because IsFuncOpen invokes it
		/// without a null check.
		/// </summary>
		public static Func<int, bool> GetFuncOpenHandler;
		/// <summary>
		/// Badge objects currently attached to this logic's children; null when none are shown.
		/// </summary>
		private List<Flag> _added_flags;
		/// <summary>
		/// Generation counter for UpdateFlags. Each pass stamps surviving badges with the new
		/// value, and any badge left with an older value is destroyed.
		/// </summary>
		private int _flag_time;
		/// <summary>
		/// Single pack shared by all logics. Preload does nothing while it is set, and ClearPreload
		/// resets it.
		/// </summary>
		private static PreloadResPack _preload_pack;
		/// <summary>
		/// Created on the first StartTask, stepped by PostUpdate and stopped by PostHide.
		/// </summary>
		private TaskGroup _tasks;

		/// <summary>
		/// 添加画布组件
		/// </summary>
		protected bool _add_canvas = true;

		/// <summary>
		/// 预加载
		/// </summary>
		public bool need_preload = false;

		/// <summary>
		/// 构造
		/// </summary>
		public UILogic() : base()
		{
			// Only a weak reference is stored, so the global list never keeps a logic alive.
			AddLogic(this);

			// UpdateFlags calls the virtual ModifyFlags before any derived constructor body has
			// run, so an override must not depend on fields set there.
			UpdateFlags();
		}

		/// <summary>
		/// FindLogic
		/// </summary>
		public static UILogic FindLogic(GameObject go)
		{
			// Walks from go up through its parents and returns the handler of the nearest
			// UIEventListener whose handler is a UILogic. Listeners with other handler types are
			// skipped, and null is returned past the scene root.
			Transform trans = go.transform;
			while (trans != null)
			{
				UIEventListener listener = trans.GetComponent<UIEventListener>();
				if (listener != null)
				{
					UILogic logic = listener.GetHandler() as UILogic;
					if (logic != null)
					{
						return logic;
					}
				}

				trans = trans.parent;
			}

			return null;
		}

		/// <summary>
		/// go1 是否可见
		/// </summary>
		public bool LocalVisible
		{
			get
			{
				// Reads activeSelf, not activeInHierarchy, so a hidden ancestor does not make this
				// false.
				if (_go1 != null)
					return _go1.activeSelf;

				return _init_visible ?? false;
			}

			set
			{
				// Remembered even while bound, so a later Bind1 restores the same state.
				_init_visible = value;
				if (_go1 != null)
				{
					_go1.SetActive(value);
				}
			}
		}

		/// <summary>
		/// 内容是否可见 Visible == true & Panel.canvas == true
		/// </summary>
		public bool IsTopActive
		{
			get
			{
				if (!Visible)
					return false;

				// The root logic is treated as a panel, and the top-active check is left to
				// UIManager.
				IPanel panel = GetRootLogic() as IPanel;
				return UIManager.IsTopActive(panel);
			}
		}

		/// <summary>
		/// Panel.canvas == true
		/// </summary>
		public bool IsCanvasEnabled
		{
			get
			{
				if (!Visible)
					return false;
				IPanel panel = GetRootLogic() as IPanel;
				return panel.info.canvas.enabled;
			}
		}

		/// <summary>
		/// UILogic加载完成或已加载，等效于go1上的RectTransform
		/// </summary>
		public GameObject gameObject
		{
			get { return _go2; }
		}

		/// <summary>
		/// 访问 UILogic 根节点的 RectTransform
		/// </summary>
		public RectTransform cachedRectTransform
		{
			get
			{
                // The cached components are cleared in Bind2 and UnBind2, so they always belong to
                // the current _go2.
                if (_rt == null)
				    _rt = gameObject.GetComponent<RectTransform>();
				return _rt;
			}
		}

		/// <summary>
		/// 访问 UILogic 根节点的 CanvasGroup
		/// </summary>
		public CanvasGroup cachedCanvasGroup
		{
			get
			{
                // Adds a CanvasGroup on first access if the node has none. SetAlpha relies on
                // this, so it needs a bound logic.
                if (_cg == null)
				    _cg = gameObject.GetOrCreateComponent<CanvasGroup>();
				return _cg;
			}
		}

		/// <summary>
		/// 访问 UILogic 根节点的 Image
		/// </summary>
		public Image cachedBackground
		{
			get
			{
                if (_back_img == null)
				    _back_img = gameObject.GetComponent<Image>();
				return _back_img;
			}
		}

        /// <summary>
        /// 用 Loader 的方式加载的界面，才会调用
        /// </summary>
        internal void OnLoader_Load(GameObject go)
        {
            // Second binding stage for loaded content; it requires Bind1 to have left the stage at
            // 1.
            Bind2(go);
        }

        /// <summary>
        /// 用 Loader 的方式加载的界面，才会调用
        /// </summary>
        internal void OnLoader_Hide()
        {
            // Content is dropped only when _destroy_when_hide is set; otherwise the loaded node
            // stays bound across hides.
            if (_destroy_when_hide)
            {
                UnBind2();
            }
        }

		/// <summary>
		/// 绑定资源，（如果是延迟加载）
		/// </summary>
        protected void Bind1(GameObject go)
		{
			// Throws unless the logic is fully unbound, so it must go through Unbind1 before it
			// can be bound to another node.
			if (_bind_state != 0)
			{
				throw new Exception("already bind! this:" + this);
			}

            Log.LogUI("Bind1, this:{0}, _id:{1}, go:{2}", this, _go_id, go);

			_bind_state = 1;
			_go1 = go;

			// Applies a visibility set through LocalVisible before the node existed.
			if (_init_visible != null)
			{
				_go1.SetActive(_init_visible.Value);
			}

			// With a resource id, the content is not bound now. A UILogicLoader on _go1 is given
			// this logic, the id and _add_canvas, after any earlier loader is unbound so only one
			// refers to this logic. Without a resource id, _go1 itself is the content.
			if (_res_id != null)
			{
				// 需要延迟加载
				if (_loader != null) _loader.Unbind();
				_loader = _go1.GetOrCreateComponent<UILogicLoader>();
				_loader.Bind(this, _res_id, _add_canvas);
			}
			else
			{
                Bind2(go);
			}
		}

        private void Bind2(GameObject go)
        {
            // Requires stage 1, so Bind1 must come first even for nodes that are bound directly.
            if (_bind_state != 1)
            {
                throw new Exception("already bind!, this:" + this);
            }

            Log.LogUI("Bind2, this:{0}, _id:{1}, go:{2}", this, _go_id, go);

            _bind_state = 2;
            _go2 = go;

            // 监听
            _listener = go.GetOrCreateComponent<UIEventListener>();
            // Registers this logic as the listener's handler; FindLogic(GameObject) reads it back
            // from there.
            _listener.SetHandler(this);

            // Drops components cached from any previous content node.
            _rt = null;
            _cg = null;
            _back_img = null;

            // 代码动态创建的，需要把它添加到go1上
            if (_res_id != null)
            {
                // Loaded content is reparented under the placeholder without keeping world
                // position, then activated, so from then on its visibility follows _go1.
                _go2.transform.SetParent(_go1.transform, false);
                _go2.SetActive(true);
            }

            // 绑定子节点
            BindChildren();
        }

		/// <summary>
		/// 解绑界面
		/// </summary>
		protected void Unbind1()
		{
		    // Releases content first (stage 2 to 1), then the placeholder and loader (1 to 0).
		    // Calling it on an unbound logic does nothing.
		    UnBind2();
            if (_bind_state == 1)
            {
                _bind_state = 0;
                _go1 = null;

                if (_loader != null)
                {
                    _loader.Unbind();
                    _loader = null;
                }
            }
		}

        private void UnBind2()
        {
            if (_bind_state == 2)
            {
                // Children are unbound before this node's references are cleared, because they
                // were found under _go2.
                UnbindChildren();

                _bind_state = 1;
                _listener.SetHandler(null);
                _listener = null;
                _go2 = null;
                _rt = null;
                _cg = null;
                _back_img = null;

                if (_loader != null)
                {
                    // At stage 1 the loader stays attached to _go1; only its loaded content is
                    // released here.
                    _loader.Unload();
                }
            }
        }

		/// <summary>
		/// 绑定子逻辑
		/// </summary>
		private void BindChildren()
		{
			if (_children != null)
			{
				for (int i = 0; i < _children.Count; ++i)
				{
					UILogic logic = _children[i];
					BindChild(logic);
				}
			}
		}

		/// <summary>
		/// 绑定子逻辑
		/// </summary>
		private void BindChild(UILogic c)
		{
			// Child nodes are looked up by _go_id under this content node. A missing node leaves
			// the child unbound without error.
			GameObject go = mygui_ext.FindChild(gameObject, c._go_id, false, false);
			if (go == null) return;

			// 需要反射出来，生成多个
			if (c._res_id != null && c._new_go_name != null)
			{
				// 和 模型id同级，并且名字相同的 节点，是否之前已经绑定
				Transform parent = go.transform.parent;
				// A clone of the template node is placed as a sibling named _new_go_name, and an
				// existing sibling with that name is reused, so rebinding makes no duplicates. For
				// example, template "item" with _new_go_name "item_2" yields a sibling named
				// "item_2".
				Transform tr2 = parent.FindChild(c._new_go_name);
				if (tr2 == null)
				{
					// 先创建（跳过其他孩子），因为后面回调是运行完脚本后才知道的

					// 这种有着相同 id 的 layout 可以像下面这样创建 widget：
					GameObject go2 = UnityEngine.Object.Instantiate(go) as GameObject;
					go2.name = c._new_go_name;
					tr2 = go2.transform;
					tr2.SetParent(parent, false);
				}
				go = tr2.gameObject;
			}

			// The found or cloned node becomes the child's placeholder. If the child has a
			// resource id, its content is then loaded into it.
			c.Bind1(go);
		}

		/// <summary>
		/// 解绑子逻辑
		/// </summary>
		private void UnbindChildren()
		{
			if (_children != null)
			{
				foreach (UILogic c in _children)
				{
					c.Unbind1();
				}
			}
		}

		/// <summary>
		/// 添加逻辑
		/// </summary>
		private static void AddLogic(UILogic logic)
		{
			_all_logics_ref.Add(new WeakReference(logic));
		}

		/// <summary>
		/// 更新
		/// </summary>
		private static void UpdateAllLogics()
		{
			// Pruning runs at most once every 100 seconds of game time. The snapshot is cleared on
			// every call, so GetAllLogics rebuilds it after each LateUpdate.
			if (Time.time >= _time_clear_ref)
			{
				_time_clear_ref = Time.time + 100;

				for (int i = 0; i < _all_logics_ref.Count; ++i)
				{
					WeakReference wr = _all_logics_ref[i];
					if (!wr.IsAlive)
					{
						_all_logics_ref.Remove(wr);
						// Steps back because Remove shifted the next element into slot i.
						i -= 1;
					}
				}
			}

			_all_logics_tmp.Clear();
		}

		/// <summary>
		/// 获取所有逻辑
		/// </summary>
		public static List<UILogic> GetAllLogics()
		{
			// The snapshot is reused until LateUpdate clears it, so logics created later in the
			// same frame are missing. Callers get the shared list and must not keep or modify it.
			if (_all_logics_tmp.Count == 0)
			{
				for (int i = 0; i < _all_logics_ref.Count; ++i)
				{
					WeakReference wr = _all_logics_ref[i];
					if (wr.IsAlive)
					{
						_all_logics_tmp.Add(wr.Target as UILogic);
					}
				}
			}

			return _all_logics_tmp;
		}

		/// <summary>
		/// 根据类型查找任意逻辑（慎用）
		/// </summary>
		public static T FindLogic<T>() where T : UILogic
		{
			// Returns the first match in registration order across all screens, including hidden
			// or unbound ones; null when there is none.
			List<UILogic> logics = GetAllLogics();
			foreach (UILogic logic in logics)
			{
				if (logic is T)
					return logic as T;
			}

			return default(T);
		}

		private void ClearUIResources()
		{
			// Nulls every instance field whose type is GameObject or a Component subclass, unless
			// the field carries UIDontClear, so a terminated logic stops referencing scene objects
			// through them. GetFields on the runtime type does not return private fields declared
			// in base classes, so this class's own private component fields are untouched;
			// protected ones such as _cur_sender are included.
			Type t = this. GetType();

			FieldInfo[] fields = t.GetFields(
				BindingFlags.Public |
				BindingFlags.NonPublic |
				BindingFlags.Instance);

			foreach (FieldInfo field in fields)
			{
				if (field.FieldType.IsSubclassOf(typeof(UnityEngine.Component)) ||
					field.FieldType == typeof(GameObject))
				{
					object[] attrs = field.GetCustomAttributes(typeof(UIDontClear), false);
					if (attrs.Length == 0)
					{
						field.SetValue(this, null);
					}
				}
			}
		}

		/// <summary>
		/// 添加/获取孩子逻辑
		/// </summary>
		protected T AddChild<T>(string go_id, string res_id = null, string new_go_name = null) where T : UILogic, new()
		{
			if (_children == null)
			{
				_children = new List<UILogic>();
			}

			// An existing child of the same type with identical go_id, res_id and new_go_name is
			// returned instead, so repeated calls give the same child.
			for (int i = 0; i < _children.Count; ++i)
			{
				T c = _children[i] as T;
				if (c != null && c._go_id == go_id && c._res_id == res_id && c._new_go_name == new_go_name)
				{
					return c;
				}
			}

			// Children never drop content on hide, and they record this logic as parent, which is
			// what GetRootLogic and BuildByName walk up through.
			T logic = new T();
			logic._go_id = go_id;
			logic._new_go_name = new_go_name;
			logic._res_id = res_id;
			logic._destroy_when_hide = false;
			logic._parent = this;

			_children.Add(logic);

			if (logic._res_id != null)
			{
				// 如果是独立的UILogicPanel，默认看不见
				logic._init_visible = false;
			}

			// 已经绑定，所以需要重新绑定
			if (gameObject != null)
			{
				// An already bound logic binds the new child at once; otherwise BindChildren binds
				// it when this logic reaches stage 2.
				BindChild(logic);
			}

			if (logic is MyPanel2)
			{
				throw new Exception("MyPanel 不可以作为孩子, type:" + logic.GetType().Name);
			}

			return logic;
		}

		/// <summary>
		/// 遍历逻辑
		/// </summary>
		protected void ForeachLogic(Action<UILogic> callback)
		{
			// Depth-first, parent before children.
			callback(this);

			if (_children != null)
			{
				foreach (UILogic logic in _children)
				{
					logic.ForeachLogic(callback);
				}
			}
		}

		/// <summary>
		/// 获取根节点的 logic（如果自己就是根，就返回自己）
		/// </summary>
		protected UILogic GetRootLogic()
		{
			UILogic cur = this;
			while (cur._parent != null)
			{
				cur = cur._parent;
			}
			return cur;
		}

		/// <summary>
		/// 获取父logic
		/// </summary>
		protected UILogic GetParentLogic()
		{
			return _parent;
		}

		/// <summary>
		/// 获取panel，如果没有，返回 null
		/// </summary>
		protected MyPanel2 GetPanel()
		{
			UILogic cur = this;
			while (cur._parent != null)
			{
				cur = cur._parent;
			}

			// Null when the root of the tree is not a MyPanel2.
			MyPanel2 panel = cur as MyPanel2;
			return panel;
		}

		/// <summary>
		/// 在panel中，查找类型相同的任意逻辑
		/// </summary>
		protected T FindLogicInPanel<T>() where T : UILogic
		{
			// Breadth-first over the whole tree from the root, so the match nearest the root wins.
			// The static queue is shared by all instances; it is cleared on entry, so entries left
			// by an early return do no harm, but the method must not be re-entered from within
			// itself.
			UILogic root = GetRootLogic();

			// 先储存要遍历的logic，然后进入循环
			s_queue.Clear();
			s_queue.Enqueue(root);
			while (s_queue.Count > 0)
			{
				UILogic l = s_queue.Dequeue();
				if (l is T)
					return (T)l;

				if (l._children == null)
					continue;

				for (int i = 0; i < l._children.Count; ++i)
					s_queue.Enqueue(l._children[i]);
			}

			return default(T);
		}

		/// <summary>
		/// 在子逻辑中，查找某一个
		/// </summary>
		/// <param name="class_name">不带命名空间的名字，如果为null，返回 this</param>
		public UILogic FindLogic(string class_name)
		{
			// Compares the short type name and searches depth-first through this subtree only. A
			// null class_name returns this.
			if (class_name == null)
				return this;

			if (GetType().Name == class_name)
				return this;

			if (_children == null)
				return null;

			foreach (UILogic logic in _children)
			{
				UILogic log = logic.FindLogic(class_name);
				if (log != null) return log;
			}

			return null;
		}

		/// <summary>
		/// 动态创建
		/// </summary>
		private void LoadDynView()
		{
			// Handles a LoadView event: the requested node name arrives in str1, and the created
			// object goes back out through go1 of the same event data.
			string go_name = _cur_event_data.str1;
			UILogic logic = null;

			if (IsInitOrShow)
			{
				Log.LogError("在 OnInit/OnShow 中触发 LoadDynView 会有性能开销! 可放到 OnInitComp 中. UILogic:{0}",
					GetType().Name);
			}

			// 在已有新建列表中，查找同名节点
			string res_name = go_name;
			// A child logic is matched first by its _new_go_name, and then the resource name
			// becomes the file name of its _go_id ("ui/cell.xml" gives "cell"). Failing that, it
			// is matched by a _go_id ending in "/" plus the requested name, and the requested name
			// stays the resource name.
			if (_children != null)
			{
				foreach (UILogic logic1 in _children)
				{
					if (logic1._new_go_name == go_name)
					{
						logic = logic1;
						res_name = Path.GetFileNameWithoutExtension(logic1._go_id);
						break;
					}
				}

				// 完全匹配
				if (logic == null)
				{
					string end_str = "/" + go_name;
					foreach (UILogic logic1 in _children)
					{
						if (logic1._go_id.EndsWith(end_str))
						{
							logic = logic1;
							break;
						}
					}
				}
			}

			// BuildByName climbs the parent chain until a subclass returns an object; reaching the
			// root gives null.
			GameObject go = BuildByName(res_name);
			Log.LogUI("LoadDynView, go_name:{0}, res_name:{1}, go:{2}", go_name, res_name, go);
			if (go == null)
			{
				Log.LogError("LoadDynView failed, go_name:{0}, res_name:{1}", go_name, res_name);
			}
			else
			{
				// The object is named after the requested name even when it was built from a
				// different resource name.
				go.name = go_name; // 方便调模型

				// 直接绑定，不显示（结点在OnShow事件中可见）
				if (logic != null)
				{
					// Only a matched child is bound. An unmatched object is still returned through
					// go1, with no logic attached.
					logic.Bind1(go);
				}
				_cur_event_data.go1 = go;
			}
		}

		/// <summary>
		/// 动态创建（定义在子类里
		/// </summary>
		virtual internal GameObject BuildByName(string name)
		{
			return (_parent != null) ? _parent.BuildByName(name) : null;
		}


		/// <summary>
		/// 播放特效
		/// </summary>
		public SimpleEffect PlayEffect(string res_id, GameObject target_go, Vector2 local_pos, float duration = 5f, int z = -5)
		{
			return PlayEffect(res_id, target_go, local_pos, duration, z, 0);
		}

		/// <summary>
		/// 播放特效
		/// </summary>
		public SimpleEffect PlayEffect(string res_id, GameObject target_go, Vector2 local_pos, float duration, int z, float wait)
		{
			// local_pos gives x and y, and z becomes the depth of the start position.
			Vector3 start_pos = local_pos;
			start_pos.z = z;

            // A null target falls back to this logic's content node, and the call returns null
            // when the logic is unbound.
            if (target_go == null)
            {
                target_go = gameObject;
                if (target_go == null)
                {
                    Log.LogError("PlayEffect, target_go 为空!");
                    return null;
                }
            }

			SimpleEffect se = BaseApp.simpleEffect.AddEffect(res_id, start_pos, wait, duration,
			                                              // dst_pos
			                                              null, target_go.transform);
			return se;
		}

		/// <summary>
		/// clear
		/// </summary>
		public void ClearEffect(GameObject target_go)
		{
			// Unlike PlayEffect, target_go must not be null here.
			BaseApp.simpleEffect.ClearEffect(target_go.transform);
		}

		/// <summary>
		/// 闪光（无闪光图时，修改透明度）
		/// </summary>
		protected void FlashIcon(GameObject go, bool flash, float duration = 1)
		{
			// Acts only when the node has a child named flash_icon that has a CanvasRenderer;
			// otherwise it does nothing.
			Transform flash_tr = go.transform.FindChild("flash_icon");
			if (flash_tr != null)
			{
				CanvasRenderer ren = flash_tr.GetComponent<CanvasRenderer>();
				if (ren != null)
				{
					// The task name is built from the node name, so two nodes with the same name
					// share one flashing task.
					string task_id = "FlashIcon_" + go.name;
					if (flash)
					{
						StartTask(task_id, TweenUtils.FlashCanvasRender(ren, duration));
					}
					else
					{
						StopTask(task_id);
						// Stopping leaves the overlay fully transparent, not at whatever alpha the
						// tween had reached.
						ren.SetAlpha(0);
					}
				}
			}
		}

		/// <summary>
		/// PlayAnimation
		/// </summary>
		protected void PlayAnim(string go_name = null, string anim_name = null)
		{
			// With no go_name the content node is used. A missing or inactive node is logged and
			// skipped.
			GameObject go = gameObject;
			if (!string.IsNullOrEmpty(go_name))
			{
				go = FindChild(go_name);
			}

			if (go == null || !go.activeInHierarchy)
			{
				Log.LogError("PlayAnim, invalid go! go:{0}", go);
				return;
			}

            Animation anim = go.animation;
			if (anim == null)
			{
				Log.LogError("PlayAnim, cant find animation!, go:{0}", go);
				return;
			}

			// An empty name plays the component's default clip.
			if (string.IsNullOrEmpty(anim_name))
			{
				anim.Play();
			}
			else
			{
				anim.Play(anim_name);
			}
		}

		/// <summary>
		/// 用于设置渐入渐出效果
		/// </summary>
		public void SetAlpha(float alpha)
		{
			CanvasGroup cg = cachedCanvasGroup;
			if (cg != null)
			{
				cg.alpha = alpha;
			}
		}

		/// <summary>
		/// 显示 tips 事件
		/// </summary>
		public static event Action<object> ShowTipsEvent;

		/// <summary>
		/// logic visible 变化
		/// </summary>
		public static event Action VisibleChangeEvent;

		/// <summary>
		/// 收集需要的资源（注意，延迟加载的界面，是不会调用这里的）
		/// </summary>
		virtual public void OnCollectDepends(ResPack pack)
		{

		}

        /// <summary>
        /// 绑定所有组件结束后调用
        /// </summary>
        virtual protected void OnInitComp(string id)
        {

        }

		/// <summary>
		/// 点击事件
		/// </summary>
		virtual protected void OnClick(string id)
		{
		}

		/// <summary>
		/// 按下窗口并且超过触发长按阈值后，该事件会发送
		/// </summary>
		virtual protected void OnRepeat(string id)
		{
		}

		/// <summary>
		/// 鼠标按下
		/// </summary>
		virtual protected void OnDown(string id)
		{
		}

		/// <summary>
		/// 鼠标抬起
		/// 
		/// is_same_go - 鼠标按下和抬起在同一个物体中
		/// </summary>
		virtual protected void OnUp(string id, bool is_same_go)
		{
		}

		/// <summary>
		/// 拖动结束，点击取消
		/// </summary>
		virtual protected void OnPreChange(string id)
		{
		}

		/// <summary>
		/// 拖动结束，点击确认
		/// </summary>
		virtual protected void OnChange(string id)
		{
		}

		/// <summary>
		/// 滚动到边界
		/// </summary>
		virtual protected void OnScrollReachEdge(string id, MoveDirection dir)
		{
		}

		/// <summary>
		/// 滚动停止
		/// </summary>
        virtual protected void OnScrollStop(string id)
		{
		}

		/// <summary>
		/// 倒计时时间到
		/// </summary>
		virtual protected void OnCountDownEnd(string id)
		{
		}

		/// <summary>
		/// 开始拖动某个控件
		/// </summary>
		virtual protected void OnBeginDrag(string id)
		{
		}

		/// <summary>
		/// 拖动某个控件
		/// </summary>
		virtual protected void OnDrag(string id)
		{
		}

		/// <summary>
		/// 拖动某个控件结束
		/// </summary>
		virtual protected void OnEndDrag(string id)
		{
			
		}

		/// <summary>
		/// 自己的RectTransform发生了改变
		/// </summary>
		virtual protected void OnRectChange()
		{
		}

		/// <summary>
		/// 处理默认的点击事件，如td_chejian中写的<function open="xxx">
		/// </summary>
		virtual protected bool ProcessDefaultClick(string id)
		{
			return false;
		}

		/// <summary>
		/// 处理所有的事件
		/// </summary>
		protected override void OnHandleEvent(UIBehaviour sender, string type, UIEventData eventData)
		{
			Log.LogUI("OnHandleEvent, type:{0}, go:{1}, sender:{2}, data:{3}",
				         type, gameObject, sender, eventData);

			// 保存临时变量
			_cur_sender = sender;
			_cur_event_data = eventData;
			// Hooks receive the sender's object name as id, or null when there is no sender.
			string ev_id = sender != null ? sender.name : null;

			// 无论是否可见，都会接收的事件
			bool handled = true;
			// The first switch handles lifecycle and load events whatever the visibility. Anything
			// else falls through to the second switch, which drops the event when the logic is not
			// visible.
			switch (type)
			{
				case "InitComp": OnInitComp(ev_id); break;

				case "OnEnable":
				case "OnDisable":
				case "OnDestroy":
					break;

				case "LoadView": LoadDynView(); break;

				default: handled = false; break;
			}

			if (!handled)
			{
				// 只处理可见面的事件
				if (!Visible)
				{
					_cur_sender = null;
					_cur_event_data = null;
					return;
				}

				// 按类型分发
				switch (type)
				{
					case "Click":
						{
							// Click order: sound start, id translation, removal of click-hide
							// badges on the sender, default handling or OnClick, tips, sound end.
							// ProcessDefaultClick returning true suppresses OnClick.
							global::UISoundHelper.OnClickStart(sender);

							ev_id = TranslateClickId(ev_id);
							HideFlagOnClick();
							if (!ProcessDefaultClick(ev_id))
							{
								OnClick(ev_id);
							}

							// 触发 show_ti, click_show_ti
							if (sender != null) CheckShowTips(sender);

							global::UISoundHelper.OnClickEnd(sender);
							break;
						}
					case "Repeat": OnRepeat(ev_id); break;
					case "Down": OnDown(ev_id); break;
					case "Up":
						{
							// True when the pointer is released over the same object it pressed.
							bool is_same_go = eventData.pointerEventData.pointerPress == eventData.pointerEventData.pointerEnter;
							OnUp(ev_id, is_same_go);
							break;
						}
					case "PreChange": OnPreChange(ev_id); break;
					case "Change":
						{
							global::UISoundHelper.OnChange(sender);
							OnChange(ev_id);
							break;
						}
					case "ScrollMove": break;
					// ScrollReachEdge carries the direction boxed in data.
					case "ScrollReachEdge": OnScrollReachEdge(ev_id, (MoveDirection)eventData.data); break;
					case "ScrollStop": OnScrollStop(ev_id); break;
					case "CountDownEnd": OnCountDownEnd(ev_id); break;
					case "BeginDrag": OnBeginDrag(ev_id); break;
					case "Drag": OnDrag(ev_id); break;
					case "EndDrag": OnEndDrag(ev_id); break;
					case "OnRectChange": OnRectChange(); break;
					default:
						Log.LogError("Unknown event type:{0}, sender:{1}", type, sender);
						break;
				}
			}

			// 删除临时变量
			_cur_sender = null;
			_cur_event_data = null;
		}

		/// <summary>
		/// 转化 click 的 ID
		/// </summary>
		private string TranslateClickId(string id)
		{
			// A click whose sender is this content node becomes "__background__". Then any
			// "__background__" click whose pointer lies outside this node's RectTransform becomes
			// "__outside__". For a full-screen blocker, a tap inside its rect yields
			// "__background__" and one beyond it yields "__outside__".
			if (_cur_sender.gameObject == gameObject)
			{
				id = "__background__";
			}

			// 只有根节点才可能被“离开控件点击”，所以只要检查根节点
			if (id == "__background__")
			{
				bool is_in_rect = ugui_ext.IsInRect(_cur_event_data.pointerEventData, cachedRectTransform);
				if (!is_in_rect)
				{
					id = "__outside__";
				}
			}
			return id;
		}

		/// <summary>
		/// PostInit
		/// </summary>
		protected override void PostInit()
		{
			base.PostInit();
		}

		/// <summary>
		/// PostTerm
		/// </summary>
		protected override void PostTerm()
		{
			// The reflection clear runs after the base termination, so base handling still sees
			// the fields.
			base.PostTerm();

			// 清理
			ClearUIResources();
		}

		/// <summary>
		/// PostShow
		/// </summary>
		protected override void PostShow()
		{
			base.PostShow();
			_visible_changed = true;

			// Badges are refreshed on show because UpdateFlags returns early while the logic is
			// hidden.
			UpdateFlags();
			
		}

		/// <summary>
		/// PostHide
		/// </summary>
		protected override void PostHide()
		{
			base.PostHide();
			_visible_changed = true;

			// Hiding stops this logic's tasks, so a task running on a hidden screen has to be
			// started again after it is shown.
			StopTasks();
		}

		/// <summary>
		/// PostUpdate
		/// </summary>
		protected override void PostUpdate()
		{
			base.PostUpdate();
			// Tasks advance only here, once per PostUpdate of this logic.
			_UpdateTasks();
		}

        /// <summary>
        /// 获取 Toggle 的 data
        /// </summary>
        protected object OnChange_GetToggleData()
		{
			object data = null;
			// Only meaningful inside an OnChange hook, while _cur_event_data is set. It returns
			// null when the changed item is not a Toggle.
			Toggle toggle = _cur_event_data.item as Toggle;
			if (toggle != null)
			{
				data = toggle.GetData();
			}
			return data;
		}

		/// <summary>
		/// LateUpdate
		/// </summary>
		public static void LateUpdate()
		{
			// Raises VisibleChangeEvent once for all shows and hides since the previous call, then
			// lets UpdateAllLogics prune and reset the snapshot.
			if (_visible_changed)
			{
				_visible_changed = false;
				if (VisibleChangeEvent != null)
					VisibleChangeEvent();
			}

			UpdateAllLogics();
		}

		protected bool IsFuncOpen(int func_id)
		{
			return GetFuncOpenHandler(func_id);
		}

		/// <summary>
		/// Shows or hides the component to match the function-open state, and returns that state.
		/// </summary>
		protected bool SetFuncOpen(string comp_id, int func_id)
		{
			bool active = IsFuncOpen(func_id);
			SetActive(comp_id, active);
			return active;
		}

		/// <summary>
		/// FindChild
		/// </summary>
        public GameObject FindChild(string id, bool check_visible = false, bool raise_error = true)
		{
			// An unbound logic yields null, which is logged only when raise_error is set.
			GameObject go = gameObject;
			if (go == null)
			{
				if (raise_error)
				{
					Log.LogError("FindChild, go is null! this:{0}, LocalVisible:{1}, Visible:{2}",
								 this, LocalVisible, Visible);
				}
				return null;
			}
			else
				return mygui_ext.FindChild(go, id, check_visible, raise_error);
		}

		/// <summary>
		/// FindChild
		/// </summary>
		public T FindChild<T>(string id, bool check_visible = false, bool raise_error = true) where T : UnityEngine.Component
		{
			GameObject go = FindChild(id, check_visible, raise_error);
			// Unity's bool conversion treats a destroyed GameObject as null as well.
			return go ? go.GetComponent<T>() : null;
		}

		/// <summary>
		/// SetActive
		/// </summary>
		public void SetActive(string id, bool active)
		{
			GameObject child = FindChild(id, false, true);
			if (child)
				child.SetActive(active);
		}

		/// <summary>
		/// GetText
		/// </summary>
		public string GetText(string id)
		{
			GameObject child = mygui_ext.FindChild(gameObject, id, false, true);
			return child ? mygui_ext.GetText(child) : null;
		}

		/// <summary>
		/// SetText
		/// </summary>
		public void SetText(string id, string value)
		{
			GameObject child = mygui_ext.FindChild(gameObject, id, false, true);
			if (child)
				mygui_ext.SetText(child, value);
		}

		/// <summary>
		/// SetTextAndActive
		/// </summary>
		public void SetTextAndActive(string id, string value)
		{
			GameObject child = mygui_ext.FindChild(gameObject, id, false, true);
			if (child)
				mygui_ext.SetTextAndActive(child, value);
		}

		/// <summary>
		/// 清除所有标记
		/// </summary>
		public static void ResetFlags()
		{
			// Clears the table only; badges already attached stay until their logic next runs
			// UpdateFlags.
			_all_flags.Clear();
		}

		/// <summary>
		/// 添加一个标记
		/// </summary>
		public static void AddFlag(string id, FlagType type, object param = null, bool click_hide = false, float offx=0, float offy=0)
		{
			// Ids have the form "LogicName/child": "BagPanel/btn_ok" gives logic_name "BagPanel"
			// and go_name "btn_ok". Only the first slash splits, so "BagPanel/list/item" keeps
			// "list/item" as go_name. An id with no slash makes Substring throw.
			int n = id.IndexOf('/');
			string logic_name = id.Substring(0, n);
			string go_name = id.Substring(n + 1);

			List<FlagInfo> list;
			if (!_all_flags.TryGetValue(logic_name, out list))
			{
				list = new List<FlagInfo>();
				_all_flags.Add(logic_name, list);
			}
			else
			{
				// An earlier entry for the same child is replaced, so each child has at most one
				// entry.
				RemoveFlagList(list, go_name, false);
			}

			FlagInfo info = new FlagInfo
			{
				id = id,
				go_name = go_name,
                type = type,
                param = param,
			    click_hide=click_hide,
				offset = new Vector2(offx,offy),
			};

			list.Add(info);
			// Every live instance whose class is named logic_name refreshes at once.
			UpdateFlagUI(logic_name);
		}

		/// <summary>
		/// 删除某个标记
		/// </summary>
		public static void RemoveFlag(string id, bool update_ui)
		{
			// A malformed id is logged instead of thrown.
			try
			{
				RemoveFlags(id, false, update_ui);
			}
			catch (Exception e)
			{
				Log.LogError("RemoveFlag, id:{0}, e:{1}", id, e);
			}
		}

		/// <summary>
		/// 删除某个标记
		/// </summary>
		public static void RemoveFlag(string id)
		{
			RemoveFlag(id, true);
		}

		/// <summary>
		/// 删除某个前缀的所有标记
		/// </summary>
		public static void RemoveFlagsAll(string id_prefix)
		{
			try
			{
				RemoveFlags(id_prefix, true, true);
			}
			catch (Exception e)
			{
				Log.LogError("RemoveFlagsAll, id_prefix{0}, e:{1}", id_prefix, e);
			}
		}

		/// <summary>
		/// The UI is refreshed only when something was actually removed.
		/// </summary>
		private static void RemoveFlags(string id, bool remove_all, bool update_ui)
		{
			int n = id.IndexOf('/');
			string logic_name = id.Substring(0, n);
			string go_name = id.Substring(n + 1);

			List<FlagInfo> list;
			if (!_all_flags.TryGetValue(logic_name, out list))
				return;

			if (!RemoveFlagList(list, go_name, remove_all))
				return;

			if (update_ui)
			{
				UpdateFlagUI(logic_name);
			}
		}

		/// <summary>
		/// 检查是否有某个标记
		/// </summary>
		public static bool HasFlag(string id)
		{
			return GetFlagInfo(id) != null;
		}

		/// <summary>
		/// 获取标记
		/// </summary>
		public static FlagInfo GetFlagInfo(string id)
		{
			int n = id.IndexOf('/');
			string logic_name = id.Substring(0, n);
			string go_name = id.Substring(n + 1);

			List<FlagInfo> list;
			if (!_all_flags.TryGetValue(logic_name, out list))
				return null;

			// Exact match on go_name. It returns null when either the logic or the child has no
			// entry.
			return list.Find (x => x.go_name == go_name);
		}

		/// <summary>
		/// 删除 go_name前缀 的标记列表
		/// </summary>
		private static bool RemoveFlagList(List<FlagInfo> list, string go_name, bool remove_all)
		{
			if (remove_all)
			{
				// Prefix match: go_name "btn" removes both "btn_a" and "btn_b".
				int cnt = list.RemoveAll(x => x.go_name.StartsWith(go_name));
				return cnt > 0;
			}
			else
			{
				// Removes only the first exact match; AddFlag keeps at most one per child.
				FlagInfo info = list.Find(x => x.go_name == go_name);
				if (info != null)
				{
					list.Remove(info);
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// 根据 UILogic 名查找 UILogic 并通知它更新标记
		/// </summary>
		private static void UpdateFlagUI(string logic_name)
		{
			List<UILogic> logics = GetAllLogics();
			for (int i = 0; i<logics.Count; ++i)
			{
				UILogic logic = logics[i];
				// Matched by short class name, so classes of the same name in different namespaces
				// both refresh.
				if (logic.GetType().Name == logic_name)
				{
					logic.UpdateFlags();
				}
			}
		}

		/// <summary>
		/// 标记
		/// </summary>
		class Flag
		{
			/// <summary>
			/// Table entry this badge was built from; IsValid compares it with the current entry.
			/// </summary>
			public FlagInfo info;
			public GameObject target_go;
			public GameObject flag_go;
			/// <summary>
			/// Generation stamp from _flag_time; a stale value marks the badge for removal.
			/// </summary>
			public int time;

			public void Destroy()
			{
				if (flag_go)
					UnityEngine.Object.Destroy(flag_go);
			}

			/// <summary>
			/// A badge is reused only when both objects still exist, the target still has the
			/// expected name, and the current entry has the same child, type and param (compared
			/// with Equals). Any difference forces a new badge: for example, a RedDotNumber whose
			/// param changes from 3 to 4 is rebuilt.
			/// </summary>
			public bool IsValid(FlagInfo info2)
			{
				if (flag_go == null)
					return false;
				
				if (target_go == null)
					return false;
				
				if (target_go.name != info.go_name)
					return false;

				if (info.go_name != info2.go_name)
					return false;
				
				if (info.type != info2.type)
					return false;

				if ((info.param == null) != (info2.param == null))
					return false;
				
				if (info.param != null && !info.param.Equals(info2.param))
					return false;
				
				return true;
			}
		}

		/// <summary>
		/// 创建flag
		/// </summary>
		private static GameObject CreateFlagObj(FlagInfo info)
		{
			// Builds a badge anchored at the top-right of its target, shifted by the entry's
			// offset and sized to its sprite's native size.
			GameObject go = new GameObject("flag", typeof(RectTransform));
			go.AlignTopRight(info.offset);

			// 防止节点被别人删除
			UIState state = go.AddComponent<UIState>();
			state.ignoreLayout = true;

			Image img = go.AddComponent<Image>();

			string sprite_id = GetFlagSpriteId(info.type);
			img.sprite = UIResPool.instance.SpriteFromId(img, sprite_id);
			img.raycastType = RaycastType.Ignore;
			img.SetNativeSize();

			// 画文本
			if (info.type == FlagType.RedDotNumber)
			{
				// RedDotNumber draws param as text, so such an entry needs a non-null param.
				GameObject text_go = new GameObject("number", typeof(RectTransform));
				text_go.transform.SetParent(go.transform, false);
				text_go.AlignCenter();
				text_go.AddText(info.param.ToString(), 20, TextStyleId.Small_White_Bold, TextAnchor.MiddleCenter);
			}

			return go;
		}

		/// <summary>
		/// 红点标志
		/// </summary>
		static private string GetFlagSpriteId(FlagType type)
		{
			switch (type)
			{
				case FlagType.RedDot: return "common/flag_red_dot";
				case FlagType.RedDotNumber: return "common/flag_red_number";
				case FlagType.Full: return "common/flag_full";
				case FlagType.New: return "common/icon_new";
				// Unknown types give a null sprite id.
				default: 
					return null;
			}
		}

		/// <summary>
		/// 查找可见节点
		/// </summary>
		static public void FindVisibleNodes(string id, List<GameObject> list)
		{
			// Appends to list without clearing it. For every visible, canvas-enabled instance of
			// the named class, it adds the named child when that child is active in the hierarchy.
			// The id format is the same as in AddFlag.
			int n = id.IndexOf('/');
			string logic_name = id.Substring(0, n);
			string go_name = id.Substring(n + 1);

			List<UILogic> logics = GetAllLogics();
			for (int i = 0; i < logics.Count; ++i)
			{
				UILogic logic = logics[i];
				if (logic.GetType().Name != logic_name)
				{
					continue;
				}

				if (!logic.Visible)
					continue;

				if (!logic.IsCanvasEnabled)
					continue;

				var  child = logic.FindChild(go_name, true, false);
				if (child == null)
					continue;

				// 可能其他地方设置 activeSelf = false
				if (!child.activeInHierarchy)
					continue;
				
				list.Add(child);
			}
		}

		/// <summary>
		/// 更新 flag
		/// </summary>
		protected void UpdateFlags()
		{
			string name = GetType().Name;

			List<FlagInfo> list;
			// The entry, which may be null, is passed to ModifyFlags even while hidden, so
			// overrides can edit it before badges are built.
			_all_flags.TryGetValue(name, out list);
			ModifyFlags(list);

			// Hidden logics keep their current badges until the next PostShow rebuilds them.
			if (!Visible)
				return;

			if (list != null && list.Count > 0)
			{
				if (name == "MainUIPanel")
					Log.LogError("MainUIPanel 不允许添加红点");
			}

			if (list == null || list.Count == 0)
			{
				if (_added_flags != null)
				{
					foreach (Flag flag in _added_flags)
					{
						flag.Destroy();
					}
					_added_flags = null;
				}
			}
			else
			{
				if (_added_flags == null)
					_added_flags = new List<Flag>();
				
				// Mark-and-sweep: if badges exist for children A and B and the list now holds only
				// A, A is stamped with the new generation. B keeps the old stamp and is destroyed
				// below.
				_flag_time++;

				for (int i = 0; i < list.Count; ++i)
				{
					FlagInfo info = list[i];
					Flag flag = _added_flags.Find(x => x.info.go_name == info.go_name);
					// A badge is matched by child name and replaced when IsValid rejects it. The
					// old badge keeps its old stamp, so the sweep below destroys it.
					if (flag == null || !flag.IsValid(info))
					{
						flag = AddFlag(info);
						// A missing target child is skipped, so its badge appears only once the
						// child exists and UpdateFlags runs again.
						if (flag == null)
						{
							continue;
						}

						_added_flags.Add(flag);
					}

					flag.time = _flag_time;
				}

				for (int i = 0; i < _added_flags.Count; ++i)
				{
					Flag flag = _added_flags[i];
					if (flag.time != _flag_time)
					{
						flag.Destroy();
						_added_flags.Remove(flag);
						// Compensates for the removal shifting the remaining elements down.
						i -= 1;
					}
				}
			}
		}

		/// <summary>
		/// AddFlag
		/// </summary>
		private Flag AddFlag(FlagInfo info)
		{
			// 立即创建
			GameObject target_go = FindChild(info.go_name, false, false);
			// The target lookup is silent; a missing child just yields no badge.
			if (target_go == null)
				return null;
			
			GameObject flag_go = CreateFlagObj(info);
			flag_go.transform.SetParent(target_go.transform, false);

			// 转移父节点时候保持状态
			UIState state = target_go.GetComponent<UIState>();
			// The target must have a UIState component, since AddTmpGo is called on it without a
			// null check.
			state.AddTmpGo(flag_go);

			Flag flag = new Flag();
			flag.info = info;
			flag.target_go = target_go;
			flag.flag_go = flag_go;
			return flag;
		}

		/// <summary>
		/// 点击隐藏
		/// </summary>
		private void HideFlagOnClick()
		{
			// A badge with click_hide on the clicked object is destroyed here and removed from the
			// global table without a UI refresh, since this logic's badge is already gone. Other
			// instances of the same class keep theirs until they next refresh.
			if (_added_flags == null)
				return;

			GameObject go = _cur_sender.gameObject;
			
			// 如果可以点击隐藏，立即删除它
			for (int i = 0; i < _added_flags.Count; ++i)
			{
				Flag flag = _added_flags[i];
				if (flag.info.click_hide && flag.target_go == go)
				{
					flag.Destroy();
					_added_flags.Remove(flag);
					
					RemoveFlag(flag.info.id, false);
					i -= 1;
				}
			}
		}

		/// <summary>
		/// 显示 tips
		/// </summary>
		private void CheckShowTips(UIBehaviour sender)
		{
			object tips = sender.FindTips();
			if (tips != null)
			{
				ShowTips(tips);
			}
		}

		/// <summary>
		/// ShowTips
		/// </summary>
		public static void ShowTips(object tips)
		{
			// Tips are shown only by subscribers of ShowTipsEvent; with no subscriber nothing
			// happens.
			if (ShowTipsEvent != null)
			{
				ShowTipsEvent(tips);
			}
		}

		/// <summary>
		/// 自动添加标记
		/// </summary>
		virtual protected void ModifyFlags(List<FlagInfo> list)
		{
		}

		/// <summary>
		/// 同步预加载统计信息
		/// </summary>
		static public void Preload()
		{
			// Returns early on low-memory devices, and whenever a pack exists until ClearPreload
			// drops it. Each opted-in logic adds its dependencies and its own resource: res_id
			// "ui/BagPanel.xml" becomes "ui_bagpanel". The collected names are logged, then the
			// pack's load starts as a task.
			if (QualityUtils.IsLowMem)
				return;

			if (_preload_pack != null)
				return;

			PreloadResPack pack = _preload_pack = new PreloadResPack();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("UILogic.DoPreload\n");

			// Only logics constructed before this call are considered.
			List<UILogic> all_logic = UILogic.GetAllLogics();
			foreach (UILogic logic in all_logic)
			{
				if (!logic.need_preload)
				{
					continue;
				}

				logic.OnCollectDepends(pack);

				// 把自己预加载
				string res_id = logic.GetSelfResId();
				if (res_id != null)
				{
					string name = "ui_" + Path.GetFileNameWithoutExtension(res_id).ToLower();
					pack.AddItems(name);
				}
				sb.AppendFormat("  logic:{0}, res_id:{1}\n", logic.GetType().Name, res_id);
			}

			sb.AppendFormat("  names:{0}\n", string.Join(", ", pack.GetNames().ToArray()));
			Log.LogInfo(sb.ToString());

			// 异步加载context
			Task.Run(pack.CheckLoad());
		}

		/// <summary>
		/// 收集预加载资源对象
		/// </summary>
		static public void CollectResUse(resource.ResUseMap map)
		{
			if (_preload_pack != null)
			{
				// Reports nothing until Preload has created a pack.
				var info = map.GetOrCreate("UILogic.Preload");
				((ResPack)_preload_pack).CollectResUse(info);
			}
		}

		/// <summary>
		/// GetPreloadNames
		/// </summary>
		static public List<string> GetPreloadNames()
		{
			return _preload_pack != null ? _preload_pack.GetNames() : null;
		}

		/// <summary>
		/// 清空预加载
		/// </summary>
		static public void ClearPreload()
		{
			_preload_pack = null;
		}

		/// <summary>
		/// 获取预加载相关的id
		/// </summary>
		virtual protected string GetSelfResId()
		{
			return _res_id;
		}

		/// <summary>
		/// 获取所属的RES_ID，逐级向上查询，直到找到res_id返回
		/// </summary>
		/// <returns>所属用UILogicPanel名 , 没有时返回null</returns>
		public string GetBelongResId()
		{
			// Walks from this logic upward and returns the first resource id found, as a lowercase
			// file name without extension: "ui/BagPanel.xml" gives "bagpanel". It returns null
			// when no logic up the chain has one.
			UILogic cur = this;
			while (cur != null)
			{
				string res_id = cur.GetSelfResId();
				if (res_id != null)
				{
					return Path.GetFileNameWithoutExtension(res_id).ToLower();
				}
				cur = cur._parent;
			};
			return null;
		}

		/// <summary>
		/// 暂停任务
		/// </summary>
		protected void StopTasks()
		{
			if (_tasks != null)
				_tasks.Stop();
		}

		/// <summary>
		/// 更新
		/// </summary>
		private void _UpdateTasks()
		{
			if (_tasks != null)
				_tasks.Update();
		}

		/// <summary>
		/// 开始任务
		/// </summary>
		protected Task StartTask(string name, IEnumerator fn)
		{
			// The group is created lazily, and name is the key GetTask and StopTask use later.
			if (_tasks == null)
				_tasks = new TaskGroup();

			Task task = _tasks.AddTask(name, fn);
			return task;
		}

		/// <summary>
		/// GetTask
		/// </summary>
		protected Task GetTask(string name)
		{
			if (_tasks == null)
				return null;

			return _tasks.GetTask(name);
		}

		/// <summary>
		/// 判断任务是否在运行
		/// </summary>
		protected bool IsTaskRuning(string name)
		{
			Task task = GetTask(name);
			// False when no task has that name.
			return task != null && task.IsRunning;
		}

		/// <summary>
		/// 停止任务
		/// </summary>
		protected void StopTask(string name)
		{
			Task task = GetTask(name);
			if (task != null)
				task.Stop();
		}

		/// <summary>
		/// 全局所有UILogic
		/// </summary>
		static private List<WeakReference> _all_logics_ref = new List<WeakReference>();

		/// <summary>
		/// Snapshot of live logics built by GetAllLogics and emptied by UpdateAllLogics.
		/// </summary>
		static private List<UILogic> _all_logics_tmp = new List<UILogic>();

		/// <summary>
		/// 全局 广播FindLogic时用
		/// </summary>
		static private Queue<UILogic> s_queue = new Queue<UILogic>();

		/// <summary>
		/// 界面上的标记
		/// </summary>
		static private Dictionary<string, List<FlagInfo>> _all_flags = new Dictionary<string, List<FlagInfo>>();
	}

}
