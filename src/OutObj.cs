/*
 * Wraps one value in a class so that callers can share and overwrite it; obj starts at default(T).
 */
using UnityEngine;

public class OutObj<T>
{
    public T obj = default(T);
}
