/*
 * The backdrop a panel puts behind its layout.
 */
public enum BackgroundMode
{
    None,
    SolidColor,
    Texture,
    Screenshot,
}
