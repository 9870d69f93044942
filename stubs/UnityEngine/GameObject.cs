/*
 * Stand-in for the engine's GameObject: a named node of the scene with its components, the first of
 * which is its Transform. It tracks its own and its hierarchy's active state and sends the engine
 * messages (Awake, OnEnable, OnDisable, OnDestroy) as that state changes. Objects read from a view
 * or an asset bundle are assets: they never receive messages, and Instantiate copies them into the
 * scene.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_IsAsset;
        private bool m_ActiveSelf = true;
        private bool m_ActiveInHierarchy;
        private string m_Tag = "Untagged";

        /// <summary>Root objects of the scene, in creation order.</summary>
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        /// <summary>Creates a scene object, or with is_asset an asset that gets no engine messages.</summary>
        internal GameObject(string name, bool is_asset)
        {
            this.name = name;
            m_IsAsset = is_asset;
            var t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (!is_asset) s_Roots.Add(this);
            m_ActiveInHierarchy = true;
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }

        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and reports an error for others.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is kept as the tag here; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy { get { return m_ActiveInHierarchy; } }

        public bool isStatic { get; set; }

        public Animation animation { get { return GetComponent<Animation>(); } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public Collider collider { get { return GetComponent<Collider>(); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            UpdateActiveState();
        }

        /// <summary>Recomputes activeInHierarchy here and below, sending the messages of the change.</summary>
        internal void UpdateActiveState()
        {
            var parent = transform.parent;
            bool now = m_ActiveSelf && (parent == null || parent.gameObject.m_ActiveInHierarchy);
            if (now == m_ActiveInHierarchy) return;
            m_ActiveInHierarchy = now;
            if (!m_IsAsset)
            {
                foreach (var c in m_Components.ToArray())
                {
                    var b = c as Behaviour;
                    if (b == null) continue;
                    if (now) b.OnObjectActivated(); else b.OnObjectDeactivated();
                }
            }
            foreach (var child in transform.m_Children.ToArray())
                child.gameObject.UpdateActiveState();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(transform)) return transform;
                var t = (Transform)Activator.CreateInstance(componentType, true);
                t.m_GameObject = this;
                t.TakeOver(transform);
                m_Components[0] = t;
                return t;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            }
            var comp = (Component)Activator.CreateInstance(componentType, true);
            comp.m_GameObject = this;
            m_Components.Add(comp);
            var b = comp as Behaviour;
            if (b != null && !m_IsAsset)
            {
                PlayerLoop.Register(b);
                if (m_ActiveInHierarchy) b.OnObjectActivated();
            }
            return comp;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
                if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            var arr = GetComponentsInChildren<T>(false);
            return arr.Length > 0 ? arr[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(this, includeInactive, results);
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> results)
        {
            if (!includeInactive && !go.m_ActiveInHierarchy) return;
            foreach (var c in go.m_Components)
                if (c is T && !c.m_Destroyed) results.Add((T)(object)c);
            foreach (var child in go.transform.m_Children)
                Collect(child.gameObject, includeInactive, results);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.m_ActiveInHierarchy) continue;
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        /// <summary>Finds an active scene object by name, or by a path from a root like "a/b".</summary>
        public static GameObject Find(string name)
        {
            // A path with a leading slash, as "/a/b", finds nothing here, since first is then
            // empty and no root has that name; Unity reads it as a path from a root.
            var first = name.Split('/')[0];
            var rest = name.Contains("/") ? name.Substring(first.Length + 1) : null;
            foreach (var root in s_Roots.ToArray())
            {
                if (!root.m_ActiveInHierarchy) continue;
                if (rest != null)
                {
                    if (root.name != first) continue;
                    var t = root.transform.Find(rest);
                    if (t != null && t.gameObject.m_ActiveInHierarchy) return t.gameObject;
                    continue;
                }
                var found = FindActive(root, name);
                if (found != null) return found;
            }
            return null;
        }

        private static GameObject FindActive(GameObject go, string name)
        {
            if (!go.m_ActiveInHierarchy) return null;
            if (go.name == name) return go;
            foreach (var child in go.transform.m_Children)
            {
                var f = FindActive(child.gameObject, name);
                if (f != null) return f;
            }
            return null;
        }

        /// <summary>Keeps the pose of the clip's first frame; nothing is animated here.</summary>
        public void SampleAnimation(AnimationClip clip, float time) { }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            foreach (var child in transform.m_Children.ToArray())
                child.gameObject.DestroyNow();
            for (int i = m_Components.Count - 1; i >= 1; i--)
                m_Components[i].DestroyNow();
            var t = transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            t.m_Parent = null;
            s_Roots.Remove(this);
            m_Destroyed = true;
            t.m_Destroyed = true;
        }

        /// <summary>Instantiate: copies the whole tree into the scene, then sends the messages.</summary>
        internal override Object CloneObject()
        {
            var map = new Dictionary<Object, Object>();
            var clone = CopyTree(this, map);
            foreach (var kv in map)
            {
                var c = kv.Value as Component;
                if (c != null && !(c is Transform)) RemapFields(c, map);
            }
            clone.name = name + "(Clone)";
            clone.m_ActiveInHierarchy = false;
            s_Roots.Add(clone);
            ActivateCopy(clone);
            return clone;
        }

        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_ActiveInHierarchy = false;
            go.layer = src.layer;
            go.m_Tag = src.m_Tag;
            go.isStatic = src.isStatic;
            var t = (Transform)src.transform.CloneComponent();
            t.m_GameObject = go;
            t.m_Parent = null;
            t.m_Children = new List<Transform>();
            go.m_Components[0] = t;
            map[src] = go;
            map[src.transform] = t;
            for (int i = 1; i < src.m_Components.Count; i++)
            {
                var sc = src.m_Components[i];
                if (sc.m_Destroyed) continue;
                // CloneComponent copies every field by MemberwiseClone, private and non-serialized
                // ones included, where Unity's Instantiate carries over only serialized fields and
                // leaves the rest at their initial values.
                var c = sc.CloneComponent();
                c.m_GameObject = go;
                go.m_Components.Add(c);
                map[sc] = c;
            }
            foreach (var child in src.transform.m_Children)
            {
                var cgo = CopyTree(child.gameObject, map);
                cgo.transform.m_Parent = t;
                t.m_Children.Add(cgo.transform);
            }
            return go;
        }

        private static void ActivateCopy(GameObject go)
        {
            go.m_IsAsset = false;
            foreach (var c in go.m_Components)
            {
                var b = c as Behaviour;
                if (b != null) PlayerLoop.Register(b);
            }
            foreach (var child in go.transform.m_Children)
                ActivateCopy(child.gameObject);
            if (go.transform.m_Parent == null) go.UpdateActiveState();
        }

        private static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (var type = c.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    // A readonly field keeps the instance MemberwiseClone copied, so a clone
                    // shares, say, a readonly list with its original; in Unity the clone builds
                    // its own from the field initializer.
                    if (v == null || v is string || f.IsInitOnly) continue;
                    var nv = Remap(v, map);
                    if (!ReferenceEquals(nv, v)) f.SetValue(c, nv);
                }
            }
        }

        private static object Remap(object v, Dictionary<Object, Object> map)
        {
            var o = v as Object;
            if (o != null)
            {
                Object m;
                return map.TryGetValue(o, out m) ? m : v;
            }
            var arr = v as Array;
            if (arr != null)
            {
                var copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    var e = copy.GetValue(i);
                    if (e != null) copy.SetValue(Remap(e, map), i);
                }
                return copy;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var e in (System.Collections.IList)v) list.Add(e != null ? Remap(e, map) : null);
                return list;
            }
            var cl = v as ICloneable;
            // Any other reference, such as an instance of a plain serializable class, stays shared
            // between original and clone; Unity gives the clone its own copy of a serialized one.
            return cl != null ? cl.Clone() : v;
        }
    }
}
