/*
 * Static front end to one shared TaskRunner. Run adds a task and starts the given coroutine, and
 * the other calls forward to the runner.
 */
using System.Collections;

public static class SceneTask
{
	public static Task Run(IEnumerator e)
	{
		var task = _runner.AddTask();
		task.Start(e);
		return task;
	}

	public static Task Add()
	{
		return _runner.AddTask();
	}

	public static void Stop()
	{
		_runner.Stop();
	}

	public static void Update()
	{
		_runner.Update();
	}

	static TaskRunner _runner = new TaskRunner();
}
