/*
 * GameObject helpers: get or add a component, parent one object under another in local space,
 * paths and ancestry, the light-map key of a renderer in a scene, and clearing the children of
 * masked layers.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class GameObjectUtils
{
    public static T GetOrCreateComponent<T>(this GameObject go) where T : Component
    {
        var c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }

    /// <summary>
    /// Like GetComponentInParent, but also looks at inactive objects.
    /// </summary>
    public static T GetComponentInParentEx<T>(this GameObject go) where T : Component
    {
        for (var t = go.transform; t != null; t = t.parent)
        {
            var c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    /// <summary>
    /// Puts go under parent, keeping its local position, rotation and scale.
    /// </summary>
    public static void SetParent(this GameObject go, GameObject parent)
    {
        go.transform.SetParent(parent != null ? parent.transform : null, false);
    }

    /// <summary>
    /// True when go is parent or lies below it.
    /// </summary>
    public static bool IsChildOf(this GameObject go, GameObject parent)
    {
        return parent != null && go.transform.IsChildOf(parent.transform);
    }

    /// <summary>
    /// The names from the root down to go, joined by '/'.
    /// </summary>
    public static string GetPath(this GameObject go)
    {
        var sb = new StringBuilder(go.name);
        for (var t = go.transform.parent; t != null; t = t.parent)
            sb.Insert(0, t.name + "/");
        return sb.ToString();
    }

    public static void Destroy(GameObject go)
    {
        Object.Destroy(go);
    }

    /// <summary>
    /// Destroys the objects below go whose layer is in the mask.
    /// </summary>
    public static void ClearByMask(GameObject go, uint mask)
    {
        foreach (Transform child in go.transform)
        {
            if (((1u << child.gameObject.layer) & mask) != 0)
                Object.Destroy(child.gameObject);
            else
                ClearByMask(child.gameObject, mask);
        }
    }

    /// <summary>
    /// Names a renderer in a built scene: the number of the scene object it belongs to in go_map,
    /// then the path from that object down to the renderer, such as "3/branch/leaf".
    /// </summary>
    public static string GetLightmapKey(MeshRenderer r, Dictionary<Transform, int> go_map)
    {
        var path = "";
        for (var t = r.transform; t != null; t = t.parent)
        {
            int num;
            if (go_map.TryGetValue(t, out num))
                return num + path;
            path = "/" + t.name + path;
        }
        return path;
    }
}
