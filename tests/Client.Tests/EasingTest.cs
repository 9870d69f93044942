/*
 * Checks the easing curves and the TimeRate driver. Every curve takes (time, start, change,
 * duration). TimeRate is run as a Task, and each PlayerLoop.Step followed by Task.UpdateAll
 * advances it one frame.
 */
namespace ClientTests;

using System;
using System.Collections.Generic;
using easing;
using UnityEngine;
using Xunit;

[Collection("PlayerLoop")]
public class EasingTest
{
    [Fact]
    public void EveryCurveRunsFromStartToEnd()
    {
        foreach (EaseType type in Enum.GetValues(typeof(EaseType)))
        {
            foreach (InOutType dir in Enum.GetValues(typeof(InOutType)))
            {
                EaseFunc f = EaseUtils.GetEaseFunc(type, dir);
                // At time 0 each curve gives the start value 10, and at time 2, the full duration,
                // it gives start plus change: 10 + 5 = 15.
                Assert.Equal(10f, f(0, 10, 5, 2), 3);
                Assert.Equal(15f, f(2, 10, 5, 2), 3);
            }
        }
        // One second of two is half the way, and Quad.easeIn squares it: 0.5 × 0.5 = 0.25.
        Assert.Equal(0.25f, EaseUtils.GetRate(1, 2, Quad.easeIn), 4);
        Assert.Equal(0.75f, Quad.easeOut(0.5f, 0, 1, 1), 4);
        Assert.Equal(0.5f, Sine.easeInOut(0.5f, 0, 1, 1), 4);
        // With a zero duration the rate is already 1.
        Assert.Equal(1f, EaseUtils.GetRate(1, 0, Bounce.easeOut));
    }

    [Fact]
    public void TimeRateSendsRatesThenTheEndValue()
    {
        var rates = new List<float>();
        var rate = new TimeRate(false, 1);
        rate.UpdateEvent += rates.Add;
        // Over a 1 s duration, steps of 0.25 s report 0.25 and then 0.5. The 0.6 s step passes the
        // end at 1.1 s, is reported as 1 and ends the task.
        var task = Task.Run(rate.Run(true));
        PlayerLoop.Step(0.25f);
        Task.UpdateAll();
        PlayerLoop.Step(0.25f);
        Task.UpdateAll();
        PlayerLoop.Step(0.6f);
        Task.UpdateAll();
        Assert.True(task.IsDone);
        Assert.Equal(new[] { 0.25f, 0.5f, 1f }, rates.ConvertAll(r => (float)Math.Round(r, 3)).ToArray());

        rates.Clear();
        // A zero duration finishes on the first frame with the single rate 1.
        rate = new TimeRate(false, 0);
        rate.UpdateEvent += rates.Add;
        task = Task.Run(rate.Run(true));
        PlayerLoop.Step(0.25f);
        Task.UpdateAll();
        Assert.True(task.IsDone);
        Assert.Equal(new[] { 1f }, rates.ToArray());
    }
}
