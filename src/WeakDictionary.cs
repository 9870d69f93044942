/*
 * A dictionary that holds its values weakly: a value nobody else references may be collected, and
 * then reads as missing.
 */
using System;
using System.Collections.Generic;

public class WeakDictionary<K, V> where V : class
{
    readonly Dictionary<K, WeakReference<V>> _dict = new Dictionary<K, WeakReference<V>>();

    /// <summary>
    /// Null when the key is not held or its value was collected.
    /// </summary>
    public V Get(K key)
    {
        WeakReference<V> wr;
        V value;
        if (_dict.TryGetValue(key, out wr) && wr.TryGetTarget(out value))
            return value;
        return null;
    }

    public void Add(K key, V value)
    {
        _dict[key] = new WeakReference<V>(value);
    }

    public void Remove(K key)
    {
        _dict.Remove(key);
    }

    /// <summary>
    /// The values still alive; entries whose value was collected are dropped on the way.
    /// </summary>
    public List<V> GetAllValues()
    {
        var list = new List<V>();
        var dead = new List<K>();
        foreach (var kv in _dict)
        {
            V value;
            if (kv.Value.TryGetTarget(out value))
                list.Add(value);
            else
                dead.Add(kv.Key);
        }
        foreach (var key in dead)
            _dict.Remove(key);
        return list;
    }
}
