/*
 * Stand-in for the engine's Behaviour: a component that can be enabled or disabled. It sends the
 * engine messages that scripts receive, found by name on the script's class: Awake once when its
 * object is first active, OnEnable and OnDisable as it becomes active and enabled or stops being
 * so, and OnDestroy when it is removed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool m_Enabled = true;
        private bool m_Awoken;
        private bool m_OnEnabled;
        internal bool m_Started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                var go = gameObject;
                if (go == null || go.m_IsAsset || !go.activeInHierarchy) return;
                if (value) OnObjectActivated(); else OnObjectDeactivated();
            }
        }

        public bool isActiveAndEnabled { get { return m_OnEnabled; } }

        internal override Component CloneComponent()
        {
            var b = (Behaviour)base.CloneComponent();
            b.m_Awoken = b.m_OnEnabled = b.m_Started = false;
            return b;
        }

        internal void OnObjectActivated()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                SendEngineMessage("Awake");
                if (m_Destroyed) return;
            }
            if (m_Enabled && !m_OnEnabled && gameObject.activeInHierarchy)
            {
                m_OnEnabled = true;
                SendEngineMessage("OnEnable");
            }
        }

        internal void OnObjectDeactivated()
        {
            if (!m_OnEnabled) return;
            m_OnEnabled = false;
            SendEngineMessage("OnDisable");
        }

        internal void OnRemoved()
        {
            OnObjectDeactivated();
            if (m_Awoken) SendEngineMessage("OnDestroy");
            PlayerLoop.Unregister(this);
        }

        private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        /// <summary>Finds a message method by name on the class or its bases, any access level.</summary>
        internal static MethodInfo FindMessage(Type type, string name, Type[] args)
        {
            var key = type.FullName + "." + name + args.Length;
            MethodInfo m;
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out m)) return m;
            }
            for (var t = type; m == null && t != null && t != typeof(Behaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
            lock (s_Methods)
            {
                s_Methods[key] = m;
            }
            return m;
        }

        /// <summary>Calls a message method if the class has one; an exception is logged, as the engine does.</summary>
        internal bool SendEngineMessage(string name, params object[] args)
        {
            var types = args.Length == 0 ? Type.EmptyTypes : new[] { typeof(bool) };
            var m = FindMessage(GetType(), name, types);
            if (m == null) return false;
            try
            {
                m.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }
    }
}
