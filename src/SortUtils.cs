/*
 * Sorts a list in place with insertion sort, comparing elements through the given delegate.
 */
using System;
using System.Collections.Generic;
public static class SortUtils
{
    /// <summary>
    /// 插入排序
    /// 小规模数据下可以行程最优时间复杂度O(n)
    /// </summary>
    public static void InsertionSort<T>(this IList<T> list, Comparison<T> comparison){
        if(list == null) throw new System.ArgumentNullException("list");
        if(comparison == null) throw new System.ArgumentNullException("comparison");
        for (int i = 1; i < list.Count; ++i){
            T t = list[i];
            int j = i - 1;
            // Shifting only while the comparison is strictly positive keeps equal elements in
            // their original order, so the sort is stable.
            while(j >= 0 && comparison(list[j], t) > 0){
                    list[j + 1] = list[j];
                    --j;
            }
            list[j + 1] = t;
        }
    }
}
