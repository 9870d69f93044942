/*
 * Where an Image takes touches: on its whole rect, only when it shows a sprite, or never.
 */
public enum RaycastType
{
    Rect,
    Sprite,
    Ignore,
}
