/*
 * A list read through its array: Array always holds exactly the Count items. Add and Remove put a
 * new array in place, so a loop over Array may add or remove items on the way.
 */
public class ArrayListT<T>
{
    public T[] Array = new T[0];
    public int Count;

    public void Add(T item)
    {
        var arr = new T[Count + 1];
        System.Array.Copy(Array, arr, Count);
        arr[Count] = item;
        Array = arr;
        Count = arr.Length;
    }

    /// <summary>
    /// Removes the first occurrence; the order of the others is kept.
    /// </summary>
    public void Remove(T item)
    {
        int i = System.Array.IndexOf(Array, item);
        if (i < 0)
            return;
        var arr = new T[Count - 1];
        System.Array.Copy(Array, 0, arr, 0, i);
        System.Array.Copy(Array, i + 1, arr, i, Count - 1 - i);
        Array = arr;
        Count = arr.Length;
    }
}
