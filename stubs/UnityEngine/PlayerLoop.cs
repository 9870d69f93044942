/*
 * The stand-in engine's frame loop, the entry that the host player (and tests) call once a frame:
 * it advances the clocks, calls Start on new scripts, then Update, LateUpdate and OnGUI on every
 * active and enabled one, and destroys the objects queued by Object.Destroy at the end of the
 * frame. It also delivers the application messages: focus, pause and quit.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();

        /// <summary>Set by Application.Quit; the host ends the loop after the frame.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Host entry: the scene's root objects, in creation order.</summary>
        public static GameObject[] SceneRoots() { return GameObject.s_Roots.ToArray(); }

        internal static void Register(Behaviour b) { s_Behaviours.Add(b); }

        internal static void Unregister(Behaviour b) { s_Behaviours.Remove(b); }

        internal static void QueueDestroy(Object obj)
        {
            if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        /// <summary>Runs one frame that lasted deltaTime seconds of real time.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            var list = s_Behaviours.ToArray();
            foreach (var b in list)
            {
                if (b.m_Started || !b.isActiveAndEnabled) continue;
                b.m_Started = true;
                b.SendEngineMessage("Start");
            }
            Send(list, "Update");
            Send(list, "LateUpdate");
            Send(list, "OnGUI");
            FlushDestroyed();
        }

        private static void Send(Behaviour[] list, string name)
        {
            foreach (var b in list)
            {
                if (b.m_Started && b.isActiveAndEnabled) b.SendEngineMessage(name);
            }
        }

        /// <summary>Destroys what Object.Destroy queued during the frame.</summary>
        public static void FlushDestroyed()
        {
            while (s_DestroyQueue.Count > 0)
            {
                var arr = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in arr) o.DestroyNow();
            }
        }

        public static void SendFocus(bool focus) { SendAll("OnApplicationFocus", focus); }

        public static void SendPause(bool pause) { SendAll("OnApplicationPause", pause); }

        /// <summary>Sends OnApplicationQuit to every script, as the engine does before it exits.</summary>
        public static void SendQuit() { SendAll("OnApplicationQuit"); }

        private static void SendAll(string name, params object[] args)
        {
            foreach (var b in s_Behaviours.ToArray())
            {
                if (b.isActiveAndEnabled) b.SendEngineMessage(name, args);
            }
        }
    }
}
