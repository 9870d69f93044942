/*
 * The kind of network connection the device has.
 */
public enum NetType
{
    None,
    WIFI,
    Mobile,
}
