/*
 * Text drawn with the sprites of an art font: each character of the text is the sprite named by
 * the format with that character, taken from the manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArtText : MaskableGraphic, ITextOwner
{
    public static IArtTextManager manager;

    public string format = "{0}";
    string _text = "";

    /// <summary>
    /// The sprites of the current text.
    /// </summary>
    public List<Sprite> sprites { get; private set; }

    public string text
    {
        get { return _text; }
        set
        {
            _text = value ?? "";
            sprites = manager != null ? manager.GetSpriteList(format, _text) : null;
            SetVerticesDirty();
        }
    }
}
