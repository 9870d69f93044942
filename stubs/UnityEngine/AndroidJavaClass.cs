/*
 * Stand-in for the engine's AndroidJavaClass: a Java class of the device, for its static members
 * (see AndroidJavaObject).
 */

namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
