/*
 * A shown panel's place under the UI root: its root object with the Canvas, raycaster and
 * CanvasGroup, the RectTransform its layout goes under, and the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelInfo
{
    public GameObject go;
    public RectTransform rt;
    public Canvas canvas;
    public GraphicRaycaster ray;
    public CanvasGroup group;
    public IPanel panel;
}
