namespace ClientTests;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using Xunit;

/// <summary>
/// Reports from the start command: the start-up phases in order, a crash file left from the last
/// run, and the logs sent from the report bar; read from the report endpoint's records.
/// </summary>
public class ReportJobTest
{
    /// <summary>The records of report_NAME.txt once one of them holds text (30 s at most).</summary>
    static string[] Records(PlayerRun run, string name, string text)
    {
        var path = Path.Combine(run.ServerOut, "report_" + name + ".txt");
        // 300 tries 100 ms apart give the 30 s limit, and the file may not exist yet on early
        // tries.
        for (int i = 0; i < 300; i++, Thread.Sleep(100))
        {
            var lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            if (Array.Exists(lines, l => l.Contains(text))) return lines;
        }
        Assert.Fail("no record with " + text + "\n" + run.Log);
        // Not reached, since Assert.Fail throws.
        return null;
    }

    [Fact]
    public void PhasesReachThePlatformEndpointInOrder()
    {
        using (var run = new PlayerRun())
        {
            var steps = new List<string>();
            foreach (var line in Records(run, "platform", "\"get_server_list\""))
            {
                var record = JsonDocument.Parse(line).RootElement;
                var type = record.GetProperty("type").GetString();
                // Phase records are named by their phase, and every other record by its type.
                var step = type == "phase" ? record.GetProperty("phase").GetString() : type;
                // Consecutive equal steps collapse to one, so sysinfo, start_base, start_base
                // becomes sysinfo, start_base, and repeated records don't upset the order check.
                if (steps.Count == 0 || steps[steps.Count - 1] != step) steps.Add(step);
            }
            // Only the steps up to the first get_server_list are compared, so later records cannot
            // change the result.
            Assert.Equal(new[] { "sysinfo", "start_base", "init_share_assets", "check_lost_res", "get_server_list" },
                steps.GetRange(0, steps.IndexOf("get_server_list") + 1));
            run.Quit();
        }
    }

    [Fact]
    public void CrashFileLeftBeforeTheStartIsSentAndRemoved()
    {
        var data = Directory.CreateTempSubdirectory("client_data").FullName;
        var crash = Path.Combine(data, "crash.txt");
        // Two lines are written, and the record's content is expected with them joined by '|', as
        // "a|b".
        File.WriteAllText(crash, "a\nb\n");
        using (var run = new PlayerRun(null, data))
        {
            var records = Records(run, "platform", "\"type\":\"crash\"");
            Assert.Contains(records, l => l.Contains("\"type\":\"crash\"") && l.Contains("\"content\":\"a|b\""));
            // Removal may come after the send, so this polls for up to 5 s.
            for (int i = 0; i < 50 && File.Exists(crash); i++) Thread.Sleep(100);
            Assert.False(File.Exists(crash));
            run.Quit();
        }
    }

    [Fact]
    public void ReportBarButtonSendsTheLogs()
    {
        using (var run = LoginTest.LogIn("alice"))
        {
            LoginTest.Until(run, "enter_panel2", s => !s.Contains("login_panel"));
            // Six clicks on the logo bring up the report bar with btn_report.
            for (int i = 0; i < 6; i++) run.Send("click logo");
            Assert.Contains("btn_report", run.Screen());
            run.Send("click btn_report");
            // The ReportLogs| records sent by the button must include at least one of type error.
            Assert.Contains(Records(run, "platform", "ReportLogs|"), l => l.Contains("\"type\":\"error\""));
            run.Quit();
        }
    }
}
