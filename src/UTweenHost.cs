/*
 * Runs the tweens UTween starts on its object, one per name, each in a task of its own that the
 * object's Update steps: a new tween of the same name stops the old one, which runs its leave
 * actions (the resets the tweens register with Task.SetLeave).
 */
using System.Collections;
using UnityEngine;

public class UTweenHost : MonoBehaviour
{
    readonly TaskGroup _tweens = new TaskGroup();

    public void Play(string name, IEnumerator e)
    {
        _tweens.AddTask(name, e);
    }

    void Update()
    {
        _tweens.Update();
    }
}
