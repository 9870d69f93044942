/*
 * Stand-in for the engine's Component: a part attached to one GameObject, sharing its name and
 * forwarding the component lookups to it.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public Animation animation { get { return GetComponent<Animation>(); } }

        internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }

        internal override void SetName(string value)
        {
            if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value);
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        /// <summary>Removes this component from its object, with the engine messages a removal sends.</summary>
        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (this is Transform && m_GameObject != null && !m_GameObject.m_Destroyed)
                return; // an object keeps its transform while it lives
            var b = this as Behaviour;
            if (b != null) b.OnRemoved();
            if (m_GameObject != null) m_GameObject.m_Components.Remove(this);
            base.DestroyNow();
        }

        /// <summary>A field-by-field copy for Instantiate; the caller attaches it to the copied object.</summary>
        internal virtual Component CloneComponent()
        {
            var c = (Component)MemberwiseClone();
            c.m_Destroyed = false;
            return c;
        }

        internal override Object CloneObject()
        {
            // A component alone is copied onto a copy of its object, as the engine does.
            var go = (GameObject)m_GameObject.CloneObject();
            return go.GetComponent(GetType());
        }
    }
}
