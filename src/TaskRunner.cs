/*
 * Holds tasks that only its own Update steps. AddTask hands out a new task for the caller to
 * start; finished tasks are dropped at the end of each Update.
 */
using System.Collections.Generic;

public class TaskRunner
{
    List<Task> _tasks = new List<Task>();

    public Task AddTask()
    {
        Task task = new Task(false);
        _tasks.Add(task);
        return task;
    }

    public void Update()
    {
        for (int i = 0; i < _tasks.Count; i++)
            _tasks[i].Update();
        _tasks.RemoveAll(t => t.IsDone);
    }

    public void Stop()
    {
        foreach (Task task in _tasks.ToArray())
            task.Stop();
        _tasks.Clear();
    }
}
