/*
 * Runs named tween coroutines on objects: a new tween of the same name on the same object stops
 * the running one.
 */
using System.Collections;
using UnityEngine;

public static class UTween
{
    public static void Tween(GameObject go, string name, IEnumerator e)
    {
        var host = go.GetComponent<UTweenHost>();
        if (host == null) host = go.AddComponent<UTweenHost>();
        host.Play(name, e);
    }
}
