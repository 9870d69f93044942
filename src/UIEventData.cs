/*
 * Data of one UI event: the pointer event behind it, the changed item (a toggle for "Change"), a
 * boxed value (the MoveDirection for "ScrollReachEdge") and a name and object a receiver can
 * pass back (the view name and built object of "LoadView").
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIEventData
{
    public PointerEventData pointerEventData;
    public object item;
    public object data;
    public string str1;
    public GameObject go1;
}
