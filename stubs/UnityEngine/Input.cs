/*
 * Stand-in for the engine's Input: the keys pressed on the device. The host presses a key with
 * PressKey, and GetKeyDown reports it during the next frame.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly List<KeyCode> s_Pending = new List<KeyCode>();
        private static readonly List<KeyCode> s_Down = new List<KeyCode>();

        /// <summary>Host entry: the key goes down in the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            lock (s_Pending) s_Pending.Add(key);
        }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            lock (s_Pending)
            {
                s_Down.AddRange(s_Pending);
                s_Pending.Clear();
            }
        }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
    }
}
