/*
 * A texture loaded by id at run time; listeners are called each time a load completes.
 */
using System;
using UnityEngine;

public interface IDynTexture
{
    Texture Texture { get; }
    void AddListener(Action callback);
    void RemoveListener(Action callback);
}
