/*
 * A list that keeps only the last max items added; the oldest ones drop off the front.
 */
using System.Collections.Generic;

public class MaxSizeList<T>
{
    readonly int _max;
    readonly List<T> _list = new List<T>();

    public MaxSizeList(int max)
    {
        _max = max;
    }

    public List<T> List { get { return _list; } }

    public void Add(T item)
    {
        _list.Add(item);
        if (_list.Count > _max)
            _list.RemoveRange(0, _list.Count - _max);
    }

    public void Clear()
    {
        _list.Clear();
    }
}
