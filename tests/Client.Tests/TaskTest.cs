/*
 * Tests the coroutine Task runner, where each frame steps the player clock and then calls
 * Task.UpdateAll. It covers nested Task.Call waits and the leave actions set with Task.SetLeave.
 * It also covers stopping a running task and an exception that ends a task and reaches
 * MyExpception.OnExceptionEvent.
 */
namespace ClientTests;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("PlayerLoop")]
public class TaskTest
{
    static void Frame(float dt)
    {
        PlayerLoop.Step(dt);
        Task.UpdateAll();
    }

    [Fact]
    public void NestedCallsWaitsAndLeaveActions()
    {
        var log = new List<string>();
        IEnumerator Inner()
        {
            Task.SetLeave(() => log.Add("inner leave"));
            // This wait is still pending after one 0.3 s frame and has passed after the second.
            yield return 500;
            log.Add("inner done");
        }
        IEnumerator Outer()
        {
            Task.SetLeave(() => log.Add("leave"));
            yield return Task.Call(Inner());
            log.Add("back");
            yield return null;
            log.Add("end");
        }

        var task = Task.Run(Outer());
        Frame(0.3f);
        Assert.Empty(log);
        Frame(0.3f);
        // When the inner call ends, its leave action runs at once and Outer resumes in the same
        // frame.
        Assert.Equal(new[] { "inner done", "inner leave", "back" }, log);
        Frame(0.1f);
        Assert.True(task.IsDone);
        // Outer's own leave action is the last entry, added when the task ends.
        Assert.Equal("leave", log[log.Count - 1]);

        log.Clear();
        task = Task.Run(Outer());
        // Stop runs the leave actions innermost first, and the inner wait never completes
        // afterwards.
        task.Stop();
        Assert.Equal(new[] { "inner leave", "leave" }, log);
        Frame(1f);
        Assert.DoesNotContain("inner done", log);
    }

    [Fact]
    public void ExceptionEndsTheTaskAndIsReported()
    {
        Exception caught = null;
        Action<Exception> handler = e => caught = e;
        MyExpception.OnExceptionEvent += handler;
        try
        {
            IEnumerator Fail()
            {
                yield return null;
                throw new InvalidOperationException("task boom");
            }
            var task = new Task();
            task.Start(Fail());
            Frame(0.1f);
            Assert.False(task.IsRunning);
            Assert.Equal("task boom", caught.Message);
        }
        finally
        {
            MyExpception.OnExceptionEvent -= handler;
        }
    }
}
