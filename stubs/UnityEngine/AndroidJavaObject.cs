/*
 * Stand-in for the engine's AndroidJavaObject, the handle on an object of the device's Java side.
 * There is no Java side here: calls are taken, and a call that returns a value gets its type's
 * default.
 */
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void CallStatic(string methodName, params object[] args) { }

        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }

        public T GetStatic<T>(string fieldName) { return default(T); }

        public void Dispose() { }
    }
}
