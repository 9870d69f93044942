/*
 * Places a menu next to an anchor box inside an area. Each letter of the order string is a
 * placement, tried in turn until the menu fits: a-e below the box, f-j on its right, k-o above it,
 * p-t on its left; within a side the five letters slide the menu from one end of the box to the
 * other (the middle letter centres it). When nothing fits, the first placement is moved inside.
 */
using UnityEngine;

public static class RectUtils
{
    /// <summary>
    /// The bottom-left corner of the menu.
    /// </summary>
    public static Vector2 CalculateMenuPos(Rect area, float x, float y, float w, float h, float menu_w, float menu_h, string order)
    {
        Vector2 first = Vector2.zero;
        for (int i = 0; i < order.Length; i++)
        {
            int k = order[i] - 'a', side = k / 5;
            float t = (k % 5) / 4f;
            Vector2 p;
            if (side == 0) p = new Vector2(Mathf.Lerp(x, x + w - menu_w, t), y - menu_h);
            else if (side == 1) p = new Vector2(x + w, Mathf.Lerp(y + h - menu_h, y, t));
            else if (side == 2) p = new Vector2(Mathf.Lerp(x, x + w - menu_w, t), y + h);
            else p = new Vector2(x - menu_w, Mathf.Lerp(y + h - menu_h, y, t));
            if (i == 0) first = p;
            if (p.x >= area.xMin && p.y >= area.yMin && p.x + menu_w <= area.xMax && p.y + menu_h <= area.yMax) return p;
        }
        first.x = Mathf.Max(area.xMin, Mathf.Min(first.x, area.xMax - menu_w));
        first.y = Mathf.Max(area.yMin, Mathf.Min(first.y, area.yMax - menu_h));
        return first;
    }
}
