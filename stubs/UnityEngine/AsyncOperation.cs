/*
 * Stand-in for the engine's AsyncOperation. The stand-in finishes asset operations at once, so a
 * request is done when it is handed out.
 */
namespace UnityEngine
{
    public class AsyncOperation
    {
        public bool isDone { get { return true; } }
        public float progress { get { return 1; } }
        public int priority { get; set; }
    }
}
