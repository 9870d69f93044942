/*
 * Source of the UI's resources by id (sprites "atlas/sprite", fonts, language texts), and the
 * reload of every resource under an object.
 */
using UnityEngine;

public interface IResourceLoader
{
    void ReloadResource(GameObject go);
    Sprite SpriteFromId(Component comp, string id);
    Font FontFromId(Component comp, string id);
    string LangFromId(Component comp, string id);
}
