/*
 * Stand-in for the engine's ThreadPriority, the priority of background loading (WWW).
 */
namespace UnityEngine
{
    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4,
    }
}
