/*
 * A dictionary that keeps at most max entries and drops the least recently used one when it grows
 * past that. Get, Add and Use count as a use. Every entry that leaves (dropped or removed) is
 * passed to OnRemoveEvent, so the owner can free it.
 */
using System;
using System.Collections.Generic;

public class CachedDictionary<K, V>
{
    protected readonly Dictionary<K, V> _dict = new Dictionary<K, V>();
    /// <summary>
    /// Keys from least to most recently used.
    /// </summary>
    protected readonly List<K> _order = new List<K>();
    int _max;

    public event Action<V> OnRemoveEvent;

    public CachedDictionary(int max)
    {
        _max = max;
    }

    public void SetMax(int max)
    {
        _max = max;
        Trim();
    }

    /// <summary>
    /// default(V) when the key is not held.
    /// </summary>
    public V Get(K key)
    {
        V value;
        if (!_dict.TryGetValue(key, out value))
            return default(V);
        Use(key);
        return value;
    }

    public void Add(K key, V value)
    {
        _dict[key] = value;
        _order.Remove(key);
        _order.Add(key);
        Trim();
    }

    public void Use(K key)
    {
        if (_order.Remove(key))
            _order.Add(key);
    }

    public void Remove(K key)
    {
        V value;
        if (!_dict.TryGetValue(key, out value))
            return;
        _dict.Remove(key);
        _order.Remove(key);
        if (OnRemoveEvent != null)
            OnRemoveEvent(value);
    }

    /// <summary>
    /// A copy, so entries may be removed while it is enumerated.
    /// </summary>
    public List<K> GetAllKeys()
    {
        return new List<K>(_order);
    }

    public List<V> GetAllValues()
    {
        return _order.ConvertAll(k => _dict[k]);
    }

    void Trim()
    {
        while (_order.Count > _max && _order.Count > 0)
            Remove(_order[0]);
    }
}
