/*
 * Steps the tweens UTween starts on its object, one per name, each frame until they end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UTweenHost : MonoBehaviour
{
    readonly Dictionary<string, IEnumerator> _tweens = new Dictionary<string, IEnumerator>();

    public void Play(string name, IEnumerator e)
    {
        _tweens[name] = e;
    }

    void Update()
    {
        foreach (var name in new List<string>(_tweens.Keys))
        {
            if (!_tweens[name].MoveNext()) _tweens.Remove(name);
        }
    }
}
