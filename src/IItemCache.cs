/*
 * Pool of list items: a List takes its items from it and gives them back.
 */
using UnityEngine;
using UnityEngine.UI;

public interface IItemCache
{
    UIState Alloc(List list, GameObject item0);
    void Free(List list, GameObject go);
}
