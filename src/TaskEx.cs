/*
 * Starts a coroutine through Task unless another one under the same name is registered. The name
 * is added when the wrapper runs and is removed by the callback passed to Task.SetLeave.
 */
using System.Collections;
using System.Collections.Generic;

public static class TaskEx
{
    private static HashSet<string> _tasks = new HashSet<string>();
    //执行单线任务
    public static void RunOnce(IEnumerator e, string name)
    {
        if (IsRuning(name))
        {
            Log.LogInfo("task is aleardy runing! name:{0}", name);
        }
        else
        {
            Task.Run(_Run(e,name));
        }
    }

    public static bool IsRuning(string name)
    {
        return _tasks.Contains(name);
    }
    static IEnumerator _Run(IEnumerator e, string name)
    {
        _tasks.Add(name);
        Task.SetLeave(() =>
        {
            _tasks.Remove(name);
        }
        );
        yield return Task.Call(e);
    }
}
