/*
 * Drives a running client through the login screens, using PlayerRun's screen dump and log. Until
 * polls the dump for a text, and LogIn starts a client and submits an account. EditData changes a
 * server data file through PlayerRun's edit callback before start. Several tests reuse one data
 * folder across runs to check what a previous run saved: the last server, the account, and the
 * role file. EnterGameTest imports the helpers through a static using.
 */
namespace ClientTests;

using System;
using System.IO;
using System.IO.Compression;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// Login: the entry screen, the login panel, the activation dialog, the server picker, the
/// maintenance notice, the SDK's transfer and rules panels; then the rules they rest on.
/// </summary>
public class LoginTest
{
    /// <summary>Polls the screen until it shows text, and returns it.</summary>
    internal static string Until(PlayerRun run, string text, Func<string, bool> also = null)
    {
        string screen = "";
        // The screen is polled every 200 ms for up to 20 s. On timeout the last screen and the log
        // go into the failure message.
        for (var end = DateTime.Now.AddSeconds(20); DateTime.Now < end; Thread.Sleep(200))
            if ((screen = run.Screen()).Contains(text) && (also == null || also(screen))) return screen;
        throw new Xunit.Sdk.XunitException("screen without " + text + ":\n" + screen + run.Log);
    }

    /// <summary>Starts and enters the account in the login panel.</summary>
    internal static PlayerRun LogIn(string account, Action<string> edit = null, string data = null)
    {
        var run = new PlayerRun(edit, data);
        Until(run, "btn_enter");
        run.Send("type txt_account " + account);
        run.Send("click btn_enter");
        return run;
    }

    /// <summary>Edits a data file of the run's servers.</summary>
    internal static void EditData(string assets, string file, Action<JsonObject> edit)
    {
        // The path is resolved under the servers' data folder inside the run's assets, and the
        // edited JSON replaces the file.
        var path = Path.Combine(PlayerRun.ServerData(assets), file);
        var json = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        edit(json);
        File.WriteAllText(path, json.ToJsonString());
    }

    [Fact]
    public void EntryScreenShowsTheRecommendedServerThenTheLastOne()
    {
        string data;
        using (var run = LogIn("alice"))
        {
            Until(run, "name \"Harbor\"");
            run.Send("click btn_change");
            Until(run, "server_item0");
            run.Send("click server_item0");
            run.Send("click btn_start");
            Assert.True(run.WaitFor("GamePlugins started"), run.Log);
            data = run.DataDir;
            run.Quit();
        }
        // Reusing the data folder, the entry screen offers Dawn, the server last started, instead
        // of the recommended Harbor.
        using (var run = new PlayerRun(null, data))
            Until(run, "name \"Dawn\"");
    }

    [Fact]
    public void ServerListMessageTakesThePlaceOfTheServer()
    {
        // With err_msg set, the message shows where the server name goes, and pressing Start sends
        // no login request.
        using var run = LogIn("alice", a => EditData(a, "servers.json", j => j["err_msg"] = "All servers are closed."));
        var screen = Until(run, "name \"All servers are closed.\"");
        Assert.DoesNotContain("tuijian", screen);
        run.Send("click btn_start");
        Until(run, "text_list");
        Assert.DoesNotContain("login game server", run.Log);
    }

    [Fact]
    public void EnteredAccountIsStoredAndOfferedNextTime()
    {
        string data;
        using (var run = LogIn("alice"))
        {
            Until(run, "name \"Harbor\"");
            Assert.DoesNotContain("login_panel", run.Screen());
            data = run.DataDir;
            run.Quit();
        }
        using (var run = new PlayerRun(null, data))
            Until(run, "txt_account [input \"alice\"]");
    }

    [Fact]
    public void ActivationDialogRefusesCodesAndKeepsTheGameClosed()
    {
        // Setting active_url makes the login ask for an activation code; {base} is left in the URL
        // as written.
        using var run = LogIn("alice", a => EditData(a, "platform.json", j => j["active_url"] = "{base}/active.php"));
        // Start pressed before the dialog shows enters nothing either.
        run.Send("click btn_start");
        Until(run, "请输入您的激活码");
        run.Send("click btn_list/btn2");
        run.Send("wait 1");
        run.Send("type text_input xyz");
        run.Send("click btn_list/btn2");
        var screen = Until(run, "Wrong activation code.");
        Assert.DoesNotContain("The account is not activated.", screen);
        run.Send("click btn_start");
        // Waiting 5 s without the plugin starting shows the game stays closed while the dialog is
        // up.
        run.WaitFor("GamePlugins started", 5);
        Assert.DoesNotContain("GamePlugins started", run.Log);
        Assert.Contains("请输入您的激活码", run.Screen());
    }

    [Fact]
    public void ServerPickerPagesMarksAndMyServers()
    {
        using var run = LogIn("alice");
        run.Send("click btn_change");
        var screen = Until(run, "server_item3");
        Assert.Contains("pagename \"S1-S4\"", screen);
        Assert.Contains("pagename \"S5-S6\"", screen);
        Assert.Contains("server_item0\n            name \"Dawn\"\n            state", screen);
        // Ember's row is disabled and has no state line before the next row.
        Assert.Contains("server_item2 [disabled]\n            name \"Ember\"\n          server_item3", screen);
        run.Send("click btn_myserver");
        // The extra condition waits for the role list's level and head texture.
        screen = Until(run, "LV.12", s => s.Contains("head [texture role_202]\n              level \"LV.35\""));
        Assert.Contains("name \"Grove\"", screen);
        // Dawn's row last showed a server without a mark.
        Assert.Contains("server_item0\n            name \"Dawn\"\n            state [sprite img_huobao]", screen);
        // The roles are saved in a per-account file named after the account.
        Assert.True(File.Exists(Path.Combine(run.DataDir, "roleserver-alice")));
        run.Send("click server_item1");
        Until(run, "name \"Grove\"");
        // Opened again, the picker reads the saved roles back.
        run.Send("click btn_change");
        screen = Until(run, "server_item3");
        Assert.Contains("level \"LV.35\"", screen);
    }

    [Fact]
    public void MaintenanceNoticeOnErrId404AndATapTriesAgain()
    {
        using var run = LogIn("alice");
        run.Send("click btn_change");
        Until(run, "server_item3");
        run.Send("click server_item3");
        run.Send("click btn_start");
        var screen = Until(run, "text \"Frost is under maintenance until 12:00.\"");
        Assert.DoesNotContain("simple_alert", screen);
        run.Send("click content");
        Assert.True(run.WaitFor("ShowBigLoading, title:Logging in to the game server"), run.Log);
        Until(run, "Frost is under maintenance");
    }

    [Fact]
    public void TransferAndRulesPanelsThroughTheSdk()
    {
        using var run = new PlayerRun(a =>
        {
            // The jp build with SDK support turns on the transfer login: no login panel and no
            // switch button.
            PlayerRun.SetSetting(a, "builder_config.txt", "ly_name", "jp");
            PlayerRun.SetSetting(a, "sdk_config.txt", "supported", "1");
        });
        var screen = Until(run, "btn_inherit");
        Assert.DoesNotContain("login_panel", screen);
        Assert.DoesNotContain("btn_switch", screen);
        run.Send("click btn_rule");
        Until(run, "Please read and accept");
        run.Send("click login_rule_panel/btnsure");
        // The old device: the game shows the account's transfer code and password.
        run.Send("click btn_start");
        Until(run, "Transfer code");
        run.Send("click btn3");
        Until(run, "login_getcode_panel");
        run.Send("type login_getcode_panel/text_code sdk_user");
        run.Send("click login_getcode_panel/btnsure");
        // The password is the digit text on the line after text_pass.
        var shown = new Regex("text_pass[^\n]*\n *Text \"(\\d+)\"");
        var pwd = shown.Match(Until(run, "text_pass", shown.IsMatch)).Groups[1].Value;
        // The new device: the transfer panel signs that account in. (A restart waits for 3 s of play.)
        run.Send("wait 3");
        run.Send("key back");
        run.Send("click simple_alert/btn1");
        Until(run, "btn_inherit");
        run.Send("click btn_inherit");
        Until(run, "login_inherit_panel");
        run.Send("type login_inherit_panel/text_code sdk_user");
        run.Send("type login_inherit_panel/text_pass " + pwd);
        run.Send("click login_inherit_panel/btnsure");
        // Signed in, the login hides the transfer panel.
        Until(run, "enter_panel2", s => !s.Contains("login_inherit_panel"));
    }

    /// <summary>
    /// Logs alice in with her account entry edited, opens My servers, waits for the server's reply
    /// and returns the redrawn list. It quits at the end, so the role file is saved for the next
    /// call on the same folder.
    /// </summary>
    static string MyServers(string data, Action<JsonObject> edit_alice)
    {
        using var run = LogIn("alice", a => EditData(a, "accounts.json", j => edit_alice(j["alice"].AsObject())), data);
        run.Send("click btn_change");
        Until(run, "btn_myserver");
        run.Send("click btn_myserver");
        // The list read from the saved file shows at once; the server's reply redraws it.
        Assert.True(run.WaitFor("server num:"), run.Log);
        var screen = Until(run, "server_item0");
        run.Quit();
        return screen;
    }

    [Fact]
    public void IsNewReplacesTheRoleListOtherwiseMerges()
    {
        var data = Directory.CreateTempSubdirectory("client_test").FullName;
        // The saved settings turn the info log on, as the GM switch does.
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "s\tconfig2\thas_open_gmt=true\n");
        // The first call saves alice's default roles.
        MyServers(data, a => { });
        Action<JsonObject> harbor_only = a => a["characters"] = JsonNode.Parse("[{\"server_id\":\"s2\",\"level\":3,\"nick\":\"A\",\"prof\":1,\"gender\":1}]");
        // With is_new 0, the reply's Harbor role is merged into the saved roles, so all three
        // servers show.
        var merged = MyServers(data, a => { harbor_only(a); a["is_new"] = 0; });
        Assert.Contains("Dawn", merged);
        Assert.Contains("Grove", merged);
        Assert.Contains("Harbor", merged);
        // With is_new 1, the reply replaces the saved list, leaving only Harbor.
        var replaced = MyServers(data, a => { harbor_only(a); a["is_new"] = 1; });
        Assert.Contains("server_item0\n            name \"Harbor\"", replaced);
        Assert.DoesNotContain("server_item1", replaced);
    }

    [Theory]
    [InlineData(4, true)]
    [InlineData(3, false)]
    public void OnlyARoleFileOfVersion4IsRead(int version, bool read)
    {
        var data = Directory.CreateTempSubdirectory("client_test").FullName;
        // The file is gzip-compressed BinaryWriter output, with 4-byte ints and length-prefixed
        // strings. The version is written first, then the records. The 50 among the ints is what
        // shows as LV.50.
        var ms = new MemoryStream();
        using (var bw = new BinaryWriter(new GZipStream(ms, CompressionMode.Compress)))
        {
            bw.Write(version);
            bw.Write(1);
            bw.Write(1);
            foreach (var s in new[] { "s1", "Dawn", "", "" }) bw.Write(s);
            foreach (var n in new[] { 1, 0, 50, 2, 0 }) bw.Write(n);
            bw.Write("");
            bw.Write(1);
        }
        File.WriteAllBytes(Path.Combine(data, "roleserver-alice"), ms.ToArray());
        using var run = LogIn("alice", null, data);
        run.Send("click btn_change");
        var screen = Until(run, "server_item3");
        // A file of version 4 is read and shows LV.50; version 3 is ignored.
        Assert.Equal(read, screen.Contains("LV.50"));
    }
}
