/*
 * Keeps its object at a target's position plus an offset, each frame, while a target is set.
 */
using UnityEngine;

public class FollowTargetBehaviour : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;

    void LateUpdate()
    {
        if (target != null)
            transform.position = target.position + offset;
    }
}
