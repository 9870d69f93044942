/*
 * The project's coroutine task. A task runs one coroutine, resuming it once per step until it
 * yields: null (or any other value) waits for the next step, an int waits that many milliseconds
 * of unscaled time, an object with a bool isDone property (WWW, AsyncOperation) is waited for
 * until done, and an IEnumerator, usually from Task.Call, runs nested to its end inside the same
 * task before the caller goes on. Tasks are stepped once a frame by UpdateAll, except the ones a
 * TaskRunner or TaskGroup creates and steps itself. The static calls act on the task whose
 * coroutine is running. An exception inside a task goes to MyExpception.HandleException and ends
 * the task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Task
{
    /// <summary>
    /// One coroutine on the task's call stack, with the actions SetLeave registered while it ran.
    /// </summary>
    class Frame
    {
        public IEnumerator e;
        public List<Action> leaves;
    }

    static List<Task> _auto_tasks = new List<Task>();
    static Task _current;

    bool _auto_update;
    bool _in_auto_list;
    bool _stepping;
    /// <summary>
    /// Changed by every Start and Stop, so a step notices when its coroutine was replaced.
    /// </summary>
    int _version;
    List<Frame> _frames = new List<Frame>();
    List<Task> _sub_tasks;
    float _wait_until;
    object _wait_obj;

    public Task() : this(true)
    {
    }

    /// <summary>
    /// With auto_update false, only the owner's calls to Update step the task.
    /// </summary>
    public Task(bool auto_update)
    {
        _auto_update = auto_update;
    }

    public bool IsRunning { get { return _frames.Count > 0; } }

    /// <summary>
    /// True before the first Start too.
    /// </summary>
    public bool IsDone { get { return _frames.Count == 0; } }

    /// <summary>
    /// Stops whatever the task runs, then runs the first step of e at once, like the engine's
    /// StartCoroutine. Called from the task's own coroutine, the first step waits for the next
    /// Update.
    /// </summary>
    public void Start(IEnumerator e)
    {
        Stop();
        _frames.Add(new Frame { e = e });
        if (_auto_update && !_in_auto_list)
        {
            _in_auto_list = true;
            _auto_tasks.Add(this);
        }
        Update();
    }

    /// <summary>
    /// Ends the coroutines innermost first, running their leave actions, and stops the sub-tasks.
    /// </summary>
    public void Stop()
    {
        _version++;
        _wait_until = 0;
        _wait_obj = null;
        while (_frames.Count > 0)
            PopFrame();
        if (_sub_tasks != null)
        {
            foreach (Task t in _sub_tasks.ToArray())
                t.Stop();
            _sub_tasks.Clear();
        }
    }

    /// <summary>
    /// One step: the sub-tasks first, then the coroutine unless it still waits.
    /// </summary>
    public void Update()
    {
        if (_frames.Count == 0 || _stepping)
            return;
        Task prev = _current;
        _current = this;
        _stepping = true;
        int version = _version;
        try
        {
            if (_sub_tasks != null)
            {
                for (int i = 0; i < _sub_tasks.Count; i++)
                    _sub_tasks[i].Update();
                _sub_tasks.RemoveAll(t => t.IsDone);
            }
            if (Time.unscaledTime < _wait_until || (_wait_obj != null && !IsObjDone(_wait_obj)))
                return;
            _wait_obj = null;

            while (version == _version && _frames.Count > 0)
            {
                Frame frame = _frames[_frames.Count - 1];
                bool alive = frame.e.MoveNext();
                if (version != _version)
                    break;
                if (!alive)
                {
                    // The caller goes on in the same step.
                    PopFrame();
                    continue;
                }
                object y = frame.e.Current;
                if (y == _called)
                    continue;
                if (y is IEnumerator)
                {
                    _frames.Add(new Frame { e = (IEnumerator)y });
                    continue;
                }
                if (y is int)
                    _wait_until = Time.unscaledTime + (int)y / 1000f;
                else if (y != null && !IsObjDone(y))
                    _wait_obj = y;
                break;
            }
        }
        catch (Exception e)
        {
            MyExpception.HandleException(e);
            Stop();
        }
        finally
        {
            _stepping = false;
            _current = prev;
        }
    }

    void PopFrame()
    {
        Frame frame = _frames[_frames.Count - 1];
        _frames.RemoveAt(_frames.Count - 1);
        if (frame.leaves == null)
            return;
        foreach (Action leave in frame.leaves)
        {
            try
            {
                leave();
            }
            catch (Exception e)
            {
                MyExpception.HandleException(e);
            }
        }
    }

    /// <summary>
    /// Objects without a bool isDone property count as done.
    /// </summary>
    static bool IsObjDone(object obj)
    {
        PropertyInfo pi = obj.GetType().GetProperty("isDone");
        return pi == null || pi.PropertyType != typeof(bool) || (bool)pi.GetValue(obj, null);
    }

    // ------------------------------------------------------------------------
    // static

    /// <summary>
    /// Steps every started auto-update task once; the start-up code calls it once a frame. Tasks
    /// started during this call have run their first step already and wait for the next frame.
    /// </summary>
    public static void UpdateAll()
    {
        int count = _auto_tasks.Count;
        for (int i = 0; i < count; i++)
            _auto_tasks[i].Update();
        _auto_tasks.RemoveAll(t =>
        {
            if (t.IsRunning)
                return false;
            t._in_auto_list = false;
            return true;
        });
    }

    /// <summary>
    /// Starts e in a new task of its own.
    /// </summary>
    public static Task Run(IEnumerator e)
    {
        Task task = new Task();
        task.Start(e);
        return task;
    }

    /// <summary>
    /// Yielded from a coroutine (`yield return Task.Call(e)`) to run e to its end before going on.
    /// Inside a running task, e goes on that task's call stack at once, so a coroutine that code
    /// steps by hand within the task also waits for e: the task runs e before it resumes what
    /// stepped it.
    /// </summary>
    public static object Call(IEnumerator e)
    {
        if (_current == null || !_current._stepping)
            return e;
        _current._frames.Add(new Frame { e = e });
        return _called;
    }

    static readonly object _called = new object();

    /// <summary>
    /// Registers leave to run when the calling coroutine ends or its task is stopped; for a
    /// coroutine running through Task.Call that is when the call returns.
    /// </summary>
    public static void SetLeave(Action leave)
    {
        if (_current == null || _current._frames.Count == 0)
        {
            Log.LogError("Task.SetLeave, no running task!");
            return;
        }
        Frame frame = _current._frames[_current._frames.Count - 1];
        if (frame.leaves == null)
            frame.leaves = new List<Action>();
        frame.leaves.Add(leave);
    }

    /// <summary>
    /// Runs e beside the current task's coroutine; it is stepped before it each frame and stopped
    /// with it. Outside a task, e runs as a task of its own.
    /// </summary>
    public static void RunSubTask(IEnumerator e)
    {
        if (_current == null)
        {
            Run(e);
            return;
        }
        Task task = new Task(false);
        if (_current._sub_tasks == null)
            _current._sub_tasks = new List<Task>();
        _current._sub_tasks.Add(task);
        task.Start(e);
    }

    public static bool IsSubTaskRuning()
    {
        return _current != null && _current._sub_tasks != null && _current._sub_tasks.Exists(t => t.IsRunning);
    }

    /// <summary>
    /// Calls fn after delay_ms milliseconds, unless owner is an engine object destroyed by then.
    /// </summary>
    public static void DelayCall(object owner, int delay_ms, Action fn)
    {
        Run(_DelayCall(owner, delay_ms, fn));
    }

    static IEnumerator _DelayCall(object owner, int delay_ms, Action fn)
    {
        yield return delay_ms;
        UnityEngine.Object obj = owner as UnityEngine.Object;
        if (ReferenceEquals(obj, null) || obj != null)
            fn();
    }
}
