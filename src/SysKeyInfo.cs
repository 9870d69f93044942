/*
 * A system key press handed to the key handlers; a handler that consumes it sets used.
 */
using UnityEngine;

public class SysKeyInfo
{
    public KeyCode code;
    public bool used;
}
