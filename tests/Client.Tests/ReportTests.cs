namespace ClientTests;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The report rules in this process: errors raised through MyExpception reach the game endpoint
/// once, keyed by their first 256 characters, and once more after a restart; null form values are
/// left out; nothing is sent to the platform endpoint before its URL is set (no test here sets it).
/// </summary>
[Collection("PlayerLoop")]
public class ReportTests
{
    static readonly List<string> s_bodies = new List<string>();

    /// <summary>Points the game report URL at a listener that keeps the decoded form bodies.</summary>
    static void GameEndpoint()
    {
        if (BaseMM.report.IsGameReportEnabled) return;
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/report/game/";
        free.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                var ctx = listener.GetContext();
                using (var reader = new StreamReader(ctx.Request.InputStream))
                    lock (s_bodies) s_bodies.Add(WebUtility.UrlDecode(reader.ReadToEnd()));
                ctx.Response.Close();
            }
        }) { IsBackground = true }.Start();
        BaseMM.report.InitGameReport(new ServerInfoRegion { title = "test", report_url = url }, 7);
    }

    /// <summary>Runs frames until count bodies hold marker (or frames have run), then returns them.</summary>
    static List<string> Sent(string marker, int count = 1, int frames = 150)
    {
        var found = new List<string>();
        for (int i = 0; i < frames && found.Count < count; i++)
        {
            BaseMM.report.Update();
            PlayerLoop.Step(0.01f);
            Task.UpdateAll();
            Thread.Sleep(10);
            lock (s_bodies) found = s_bodies.FindAll(b => b.Contains(marker));
        }
        return found;
    }

    [Fact]
    public void ErrorLoggedTwiceIsSentOnce()
    {
        GameEndpoint();
        var text = "[REPORT] broken " + Guid.NewGuid();
        Log.LogError(text);
        Log.LogError(text);
        var sent = Sent(text, 2);
        Assert.Single(sent);
        Assert.Contains("type=error", sent[0]);
        Assert.Contains("gcid=7", sent[0]);
    }

    [Fact]
    public void ErrorIsSentAgainAfterARestart()
    {
        GameEndpoint();
        // The start behaviour's module start and a restart, as AppMain.Start and Restart call them.
        typeof(AppMain).GetMethod("InitModules", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        var text = "[REPORT] again " + Guid.NewGuid();
        Log.LogError(text);
        Assert.Single(Sent(text));
        typeof(BaseApp).GetMethod("FireRestart", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { RestartType.ChangeServer, false });
        Log.LogError(text);
        Assert.Equal(2, Sent(text, 2).Count);
    }

    [Fact]
    public void ErrorsAreKeyedByTheirFirst256Characters()
    {
        GameEndpoint();
        var head = Guid.NewGuid().ToString().PadRight(256, '.');
        Assert.True(BaseMM.report.ReportError(head + "a"));
        Assert.False(BaseMM.report.ReportError(head + "b"));
        Assert.True(BaseMM.report.ReportError(head.Substring(0, 255) + "x"));
        Assert.Equal(2, Sent(head.Substring(0, 36), 3).Count);
    }

    [Fact]
    public void NullFormValuesAreLeftOut()
    {
        GameEndpoint();
        var id = Guid.NewGuid().ToString();
        BaseMM.report.ReportGameState(new Hashtable { { "state_id", id }, { "empty_field", null } });
        var sent = Sent(id);
        Assert.Contains("type=state", Assert.Single(sent));
        Assert.DoesNotContain("empty_field", sent[0]);
    }

    [Fact]
    public void NothingIsSentBeforeThePlatformUrlIsSet()
    {
        Assert.False(BaseMM.report.IsPlatformReportEnabled);
        var line = "kept " + Guid.NewGuid();
        Log.LogInfo(line);
        bool crash_sent = false;
        BaseMM.report.ReportSystemInfo();
        BaseMM.report.ReportPhase(GamePhase.Start_Base);
        BaseMM.report.ReportCrash("c", () => crash_sent = true);
        BaseMM.report.ReportLogs();
        Sent("never", 1, 20);
        Assert.False(crash_sent);
        Assert.Equal(0, MyPlayerPrefs.GetInt("send_sys_info", 0));
        lock (MyExpception.InfoList) Assert.Contains(line, MyExpception.InfoList);
        lock (MyExpception.ErrorList) Assert.DoesNotContain(MyExpception.ErrorList, l => l.Contains("send report"));
    }
}
