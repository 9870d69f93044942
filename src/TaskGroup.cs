/*
 * Named tasks stepped by the group's own Update. Adding under a name already in use restarts that
 * task with the new coroutine.
 */
using System.Collections;
using System.Collections.Generic;

public class TaskGroup
{
    Dictionary<string, Task> _map = new Dictionary<string, Task>();
    /// <summary>
    /// The same tasks in adding order, so Update can step them while a step adds another.
    /// </summary>
    List<Task> _list = new List<Task>();

    public Task AddTask(string name, IEnumerator fn)
    {
        Task task;
        if (!_map.TryGetValue(name, out task))
        {
            task = new Task(false);
            _map.Add(name, task);
            _list.Add(task);
        }
        task.Start(fn);
        return task;
    }

    public Task GetTask(string name)
    {
        Task task;
        _map.TryGetValue(name, out task);
        return task;
    }

    public void Update()
    {
        for (int i = 0; i < _list.Count; i++)
            _list[i].Update();
    }

    public void Stop()
    {
        for (int i = 0; i < _list.Count; i++)
            _list[i].Stop();
    }
}
