/*
 * Sprites of an art (bitmap font) text: one per character, by a name format.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IArtTextManager
{
    List<Sprite> GetSpriteList(string fmt, string text);
}
