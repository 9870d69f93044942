/*
 * Stand-in for the engine's Debug class: writes log messages to the player's standard output, the
 * game log of this stand-in.
 */
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object s_Lock = new object();

        private static void Write(string prefix, object message)
        {
            lock (s_Lock) Console.WriteLine(prefix + message);
        }

        public static void Log(object message) { Write("", message); }

        public static void LogWarning(object message) { Write("Warning: ", message); }

        public static void LogError(object message) { Write("Error: ", message); }

        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }
}
