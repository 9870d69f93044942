/*
 * Render layers of the objects (index of the layer bit in a camera's culling mask).
 */
public enum ObjLayer
{
    Default = 0,
    UI = 5,
}
