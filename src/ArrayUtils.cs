/*
 * Extension and static helpers for arrays, ArrayList and List<T>. They cover null-tolerant and
 * bounds-checked access, array growth by copying, random picks, averaging, and finding which
 * values were added or removed between two arrays. Methods that build an array always return a new
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ArrayUtils
{
    /// <summary>
    /// Uses Array.IndexOf, so equality is the default Equals of the type; a null array counts as
    /// containing nothing.
    /// </summary>
    public static bool Contains<T>(this T[] arr, T value)
    {
        if (arr == null) return false;
        return Array.IndexOf(arr, value) >= 0;
    }

    public static bool Contains<T>(this T[] arr, Func<T, bool> func)
    {
        if (arr == null) return false;
        for (int i = 0; i < arr.Length; i++)
        {
            var a = arr[i];
            if (func(a)) return true;
        }
        return false;
    }

    /// <summary>
    /// Always allocates a new array and copies into it, so the caller must keep the returned array.
    /// A null array yields a one-element array.
    /// </summary>
    public static T[] Add<T>(this T[] arr, T value)
    {
        T[] res = null;
        if (arr != null)
        {
            res = new T[(arr.Length + 1)];
            Array.Copy(arr, res, arr.Length);
            res[arr.Length] = value;
        }
        else
        {
            res = new T[] { value };
        }
        return res;
    }

    /// <summary>
    /// Neither array may be null, and the items of arr1 come first in the result.
    /// </summary>
    public static T[] Add<T>(this T[] arr1, T[] arr2)
    {
        var count = arr1.Length + arr2.Length;
        var res = new T[count];
        Array.Copy(arr1, 0, res, 0, arr1.Length);
        Array.Copy(arr2, 0, res, arr1.Length, arr2.Length);
        return res;
    }

    /// <summary>
    /// Returns default(T) instead of throwing when the array is null or the index is out of range.
    /// </summary>
    public static T SafeGet<T>(this T[] arr, int index)
    {
        if (arr == null || index < 0 || index >= arr.Length)
        {
            return default(T);
        }
        return arr[index];
    }

    public static T SafeGet<T>(this T[] arr, int index, T def_value)
    {
        if (arr == null || index < 0 || index >= arr.Length)
        {
            return def_value;
        }
        return arr[index];
    }

    /// <summary>
    /// Converts the stored value with Convert.ChangeType, which suits LuaParse2 output, where
    /// numbers are int or double. A stored 2.5 read as int gives 2, because Convert rounds halves
    /// to even. A value that cannot be converted throws.
    /// </summary>
    public static T SafeGet<T>(this ArrayList list, int index)
    {
        if (list == null || index < 0 || index >= list.Count)
        {
            return default(T);
        }
        return (T)Convert.ChangeType(list[index], typeof(T));
    }

    /// <summary>
    /// Does the same conversion as the ArrayList overload, but for typed arrays.
    /// </summary>
    public static T2 SafeGet2<T1, T2>(this T1[] arr, int index)
    {
        if (arr == null || index < 0 || index >= arr.Length)
        {
            return default(T2);
        }
        return (T2)Convert.ChangeType(arr[index], typeof(T2));
    }

    /// <summary>
    /// Integer division truncates, so {1, 2} averages to 1. An empty list gives 0 instead of
    /// dividing by zero.
    /// </summary>
    public static int GetAvg(List<int> list)
    {
        if (list.Count == 0) return 0;
        int res = 0;
        foreach (var a in list)
        {
            res += a;
        }
        return res / list.Count;
    }

    public static T[] Duplicate<T>(T value, int count) where T : struct
    {
        var res = new T[count];
        for (int i = 0; i < count; i++)
        {
            res[i] = value;
        }
        return res;
    }

    /// <summary>
    /// start + count must not pass the end of arr, or the copy throws.
    /// </summary>
    public static T[] SubArray<T>(T[] arr, int start, int count)
    {
        var res = new T[count];
        for (int i = 0; i < count; i++)
        {
            res[i] = arr[start + i];
        }
        return res;
    }

    /// <summary>
    /// Empty arrays are treated like null. Items of arr1 missing from arr2 go to remove_list, and
    /// items of arr2 missing from arr1 go to add_list; a list stays null when it would be empty.
    /// For example, comparing {1,2} with {2,3} gives remove [1] and add [3].
    /// </summary>
    public static bool FindDiff<T>(T[] arr1, T[] arr2, out List<T> add_list, out List<T> remove_list) where T : struct
    {
        if (arr1 != null && arr1.Length == 0) arr1 = null;
        if (arr2 != null && arr2.Length == 0) arr2 = null;
        add_list = null;
        remove_list = null;
        if (arr1 == null && arr2 == null)
            return false;
        if (arr1 == null)
        {
            add_list = new List<T>(arr2);
        }
        else if (arr2 == null)
        {
            remove_list = new List<T>(arr1);
        }
        else
        {
            foreach (var item in arr1)
            {
                if (!Contains(arr2, item))
                {
                    if (remove_list == null) remove_list = new List<T>();
                    remove_list.Add(item);
                }
            }
            foreach (var item in arr2)
            {
                if (!Contains(arr1, item))
                {
                    if (add_list == null) add_list = new List<T>();
                    add_list.Add(item);
                }
            }
        }
        // Both lists are null only when nothing differs, so the result is false for equal contents
        // and true otherwise, because two created lists are never the same object.
        return add_list != remove_list;
    }

    /// <summary>
    /// Keeps the list free of duplicates, using a linear Contains check on each insert.
    /// </summary>
    public static void AddToList<T>(List<T> list, T value)
    {
        if (!list.Contains(value)) list.Add(value);
    }

    public static void AddToList<T>(List<T> list, IEnumerable<T> values)
    {
        foreach (var value in values)
        {
            if (!list.Contains(value)) list.Add(value);
        }
    }

    /// <summary>
    /// Returns false for a null array or an index at or past the end.
    /// </summary>
    public static bool IsEqual<T>(T[] arr, int index, T value)
    {
        return arr != null && arr.Length > index && arr[index].Equals(value);
    }

    /// <summary>
    /// With int arguments, Random.Range excludes the upper bound, so every index can be picked; the
    /// array must not be empty.
    /// </summary>
    public static T GetRandom<T>(this T[] arr)
    {
        return arr[UnityEngine.Random.Range(0, arr.Length)];
    }
}
