/*
 * Checks how TimeUtils follows the server clock, converts timestamps, formats durations and limits
 * call frequency with CheckFreq on the stepped player clock.
 */
namespace ClientTests;

using System;
using UnityEngine;
using Xunit;

[Collection("PlayerLoop")]
public class TimeUtilsTest
{
    [Fact]
    public void ServerTimeFollowsTheMeasuredOffset()
    {
        TimeUtils.Init();
        long sent = TimeUtils.GetClientTimeMs();
        // The server answers one hour ahead with zone 8, so server time should lead client time by
        // 3,600,000 ms, give or take the measured delay. Timestamp 0 then reads 08:00.
        TimeUtils.SetServerTime(sent, sent + 3600 * 1000, 8);
        TimeUtils.UpdateFrame();
        Assert.InRange(TimeUtils.NetDelay, 0, 1000);
        Assert.InRange(TimeUtils.GetServerTimeMs() - TimeUtils.GetClientTimeMs(), 3600 * 1000 - 1000, 3600 * 1000 + 1000);
        Assert.Equal(new DateTime(1970, 1, 1, 8, 0, 0), TimeUtils.GetTimeFromStamp(0));
        Assert.Equal("01:02:05", TimeUtils.Format_Time_By_Seconds(3725, true));
        // Without hours the minutes go past 59: 3725 s gives 62:05.
        Assert.Equal("62:05", TimeUtils.Format_Time_By_Seconds(3725, false));
    }

    [Fact]
    public void CheckFreqPassesOncePerDuration()
    {
        var key = new object();
        Assert.True(TimeUtils.CheckFreq(key, 0));
        Assert.False(TimeUtils.CheckFreq(key, 1000));
        Assert.Equal(1, TimeUtils.CheckFreq_LastWaitTimeSec);
        PlayerLoop.Step(0.6f);
        // 0.6 s is still inside the 1000 ms window; adding 0.5 s clears it, and the check passes
        // once more.
        Assert.False(TimeUtils.CheckFreq(key, 1000));
        PlayerLoop.Step(0.5f);
        Assert.True(TimeUtils.CheckFreq(key, 1000));
        Assert.False(TimeUtils.CheckFreq(key, 1000));
    }
}
