/*
 * Queues objects for destruction from any thread and destroys them later in Update, which must run
 * on Unity's main thread. The lock guards only the queue.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AssetDestroyer
{
    static List<Object> _list = new List<Object>();
    public static void Destroy(Object obj)
    {
        lock (_list)
        {
            _list.Add(obj);
        }
    }

    public static void Update()
    {
        Object[] objs = null;
        lock (_list)
        {
            if (_list.Count > 0)
            {
                objs = _list.ToArray();
                _list.Clear();
            }
        }
        if (objs != null)
        {
            foreach (Object obj in objs)
            {
                // Skips objects that are already destroyed, including an object that was queued
                // twice.
                if (obj != null)
                {
                    // The true argument allows assets to be destroyed, not only scene objects.
                    Object.DestroyImmediate(obj, true);
                }
            }
        }
    }
}
