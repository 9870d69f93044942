/*
 * Drives a running client through the game-server login, the server's files, the plugin start,
 * restarts and the error dialogs. It reuses LoginTest's Until and LogIn. A restart is ignored
 * within 3 s of the previous one, so tests send "wait 3" before each restart. The ParseConfig
 * tests call BaseApp.ParseConfig directly and need no client.
 */
namespace ClientTests;

using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Xunit;
using static LoginTest;

/// <summary>
/// Entering the game: the game server login, the server's private files, the plugin, restarts and
/// the error dialogs; then the rules they rest on.
/// </summary>
public class EnterGameTest
{
    /// <summary>A data folder whose saved settings turn the info log on, as the GM switch does.</summary>
    static string LoggingData()
    {
        var data = Directory.CreateTempSubdirectory("client_test").FullName;
        // The client reads this saved-settings file from the data folder at start-up.
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "s\tconfig2\thas_open_gmt=true\n");
        return data;
    }

    /// <summary>Logs in, picks the server at ITEM of page PAGE and starts.</summary>
    static PlayerRun Start(string account, string page = null, string item = null, System.Action<string> edit = null, string data = null)
    {
        var run = LogIn(account, edit, data);
        // The recommended server's name shows only once the server list has arrived, so Start is
        // not pressed too early.
        Until(run, "name \"Harbor\"");
        if (item != null) Pick(run, page, item);
        run.Send("click btn_start");
        return run;
    }

    static void Pick(PlayerRun run, string page, string item)
    {
        run.Send("click btn_change");
        // The fourth row appearing shows the picker has filled its list.
        Until(run, "server_item3");
        if (page != null)
        {
            run.Send("click " + page);
            Until(run, "page1 [on]");
        }
        run.Send("click " + item);
        // The extra condition waits until the picker has closed, not just until the entry panel
        // exists.
        Until(run, "enter_panel2", s => !s.Contains("server_panel"));
    }

    [Fact]
    public void StartDownloadsTheServersFilesAndStartsThePlugin()
    {
        using var run = Start("alice", data: LoggingData());
        Assert.True(run.WaitFor("_LoginGameServer, ok, server_proxy:account:alice, pid:1001"), run.Log);
        Assert.True(run.WaitFor("ParseConfig, cfg_aid:2, version:12, data_path:p1"), run.Log);
        Assert.True(run.WaitFor("UpdateToCache, save: game_data/server_info.txt"), run.Log);
        Assert.True(run.WaitFor("GamePlugins started, account:alice, server:Harbor(s2), proxy:127.0.0.1:" + run.Port), run.Log);
        Until(run, "desc \"alice is playing on Harbor.\"");
        // The downloaded server file is stored under the data folder's assets.
        Assert.True(File.Exists(Path.Combine(run.DataDir, "assets", "game_data", "server_info.txt")));
        // Sent to the background and back.
        run.Send("pause 1");
        // Going to the background and back logs focus lost, pause, resume and focus regained, in
        // that order.
        foreach (var line in new[] { "OnAppFocus, focus=False", "OnAppPause, pause=True", "OnAppPause, pause=False", "OnAppFocus, focus=True" })
            Assert.True(run.WaitFor(line), run.Log);
        // The game's screen is no dialog: back asks to quit, and Cancel goes on playing.
        run.Send("key back");
        // The game's screen stays under the quit dialog.
        Assert.Contains("desc \"alice is playing on Harbor.\"", Until(run, "Quit the game?"));
        // btn3 is Cancel, which closes the dialog and leaves the game running.
        run.Send("click btn3");
        Until(run, "alice is playing on Harbor.", s => !s.Contains("Quit the game?"));
        // Grove's data path is p2: entering it needs a new session. (A restart waits for 3 s of play.)
        run.Send("wait 3");
        run.Send("click simple_alert/btn1");
        // The login panel covers the entry panel again until the account enters.
        Until(run, "login_panel");
        run.Send("click btn_enter");
        Until(run, "enter_panel2", s => !s.Contains("login_panel"));
        Pick(run, "page1", "server_item0");
        run.Send("click btn_start");
        Until(run, "Please restart the game to enter this server.");
        // The plugin is not started again for Grove.
        Assert.DoesNotContain("GamePlugins started, account:alice, server:Grove", run.Log);
    }

    [Fact]
    public void BrokenPluginDownloadShowsTheErrorTitle()
    {
        var config = "StreamingAssets/builder_config.txt";
        // The builder config is edited before start so that the plugin URL names a file the server
        // does not have.
        using var run = Start("alice", edit: a => File.WriteAllText(Path.Combine(a, config),
            File.ReadAllText(Path.Combine(a, config)).Replace("/plugins/GamePlugins.dll", "/plugins/none.dll")));
        Until(run, "error \"Cant load plugin, info:lost, error: ");
    }

    [Fact]
    public void SwitchAccountReturnsToLoginAndASecondRestartWithin3sIsIgnored()
    {
        using var run = LogIn("alice");
        Until(run, "btn_switch");
        // Waiting 3 s lets the first restart through.
        run.Send("wait 3");
        run.Send("click btn_switch");
        Assert.True(run.WaitFor("Restart, type:ChangeAccount"), run.Log);
        Until(run, "login_panel");
        // This click comes right after the restart, inside the 3 s window, so only one Restart
        // line may be logged.
        run.Send("click btn_switch");
        Until(run, "txt_account [input \"alice\"]");
        run.Screen();
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Log, "Restart, type:"));
    }

    [Fact]
    public void RestartTypesGoBackToTheServerListOrReenterTheServer()
    {
        using var run = Start("alice");
        Until(run, "Change character");
        run.Send("wait 3");
        run.Send("click simple_alert/btn2");
        Assert.True(run.WaitFor("Restart, type:ChangeChar"), run.Log);
        Assert.True(run.WaitFor("GamePlugins started, account:alice, server:Harbor(s2)"), run.Log);
        // ChangeChar re-enters the same server and never goes back to LoginControl. Waiting 3.5 s
        // for that also clears the 3 s restart window before btn1 is clicked.
        Assert.False(run.WaitFor("LoginControl.Start", 3.5), run.Log);
        run.Send("click simple_alert/btn1");
        Assert.True(run.WaitFor("Restart, type:ChangeServer"), run.Log);
        Assert.True(run.WaitFor("LoginControl.Start"), run.Log);
        Until(run, "enter_panel2");
    }

    [Fact]
    public void DisconnectNoticeWhenTheAccountSignsInElsewhereAndATapReconnects()
    {
        using var run = Start("alice");
        Assert.True(run.WaitFor("GamePlugins started"), run.Log);
        // Every field is sent blank except account and server_id. Logging alice in to s2 from
        // outside the client makes the running session show the signed-in-elsewhere notice.
        var form = new Dictionary<string, string>();
        foreach (var f in new[] { "account", "region_token", "os_name", "ly_name", "lang_id", "kl_unition_id", "version", "systemLanguage",
            "country", "language", "server_id", "login_url", "device_name", "device_model", "pack_name" }) form[f] = "";
        form["account"] = "alice";
        form["server_id"] = "s2";
        using (var http = new HttpClient())
            Assert.Contains("\"err_id\":0", http.PostAsync("http://127.0.0.1:" + run.Port + "/login", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
        Until(run, "text \"Your account signed in on another device. Tap to sign in again.\"");
        run.Send("wait 3");
        run.Send("click content");
        Assert.True(run.WaitFor("Restart, type:Reconnect"), run.Log);
        Assert.True(run.WaitFor("GamePlugins started, account:alice, server:Harbor(s2)"), run.Log);
    }

    [Fact]
    public void RefusedLoginShowsTheErrorAndRetryTriesAgain()
    {
        using var run = Start("mallory");
        // The refusal shows as a simple_alert, without the network status panel.
        var screen = Until(run, "tip1 \"This account is suspended.\"", s => s.Contains("simple_alert"));
        Assert.DoesNotContain("network_status_panel", screen);
        run.Send("click simple_alert/btn1");
        // Retry logs in again, and the refusal text becomes the loading title.
        Assert.True(run.WaitFor("ShowBigLoading, title:Logging in to the game server"), run.Log);
        Assert.True(run.WaitFor("SetLoadingTitle, title:This account is suspended."), run.Log);
    }

    [Fact]
    public void FailedLoginRequestShowsTheDialogWhoseCopyFillsTheClipboard()
    {
        // Hollow, at row 1 of page1, is a server whose login request fails.
        using var run = Start("alice", "page1", "server_item1");
        Until(run, "intro \"login game server(Hollow) failed!");
        run.Send("click btn_list/btn2");
        // The screen dump writes the copied text's line break as backslash-n.
        Until(run, "[clipboard] login game server(Hollow) failed!\\npar_url:http://127.0.0.1:" + run.Port + "/login");
        run.Send("click btn_list/btn1");
        Assert.True(run.WaitFor("ShowBigLoading, title:Logging in to the game server"), run.Log);
    }

    [Theory]
    [InlineData(4, "p", "12", "7")]
    [InlineData(20, "q", "13", "0")]
    [InlineData(30, "d", "3", "0")]
    public void ParseConfigMatchesSingleIdsRangesAndTheDefault(int id, string path, string code_ver, string res_ver)
    {
        // "1-10" is a range, "x" is not a valid id key, "20" is a single id and "default" catches
        // the rest. Id 4 falls in 1-10 and gets p,12,7. Id 20 gets q,13, and its missing resource
        // version reads as "0". Id 30 falls to d,3,0.
        var config = new Dictionary<string, string> { ["1-10"] = "p,12,7", ["x"] = "bad", ["20"] = "q,13", ["default"] = "d,3" };
        Assert.True(BaseApp.ParseConfig(config, id, out var p, out var c, out var r));
        Assert.Equal((path, code_ver, res_ver), (p, c, r));
    }

    [Fact]
    public void ParseConfigFailsWithoutAMatchOrWithoutAVersion()
    {
        // Id 11 is outside the only range and there is no default, so nothing matches. The second
        // entry has a path but no version, so it fails.
        Assert.False(BaseApp.ParseConfig(new Dictionary<string, string> { ["1-10"] = "p,12" }, 11, out _, out _, out _));
        Assert.False(BaseApp.ParseConfig(new Dictionary<string, string> { ["default"] = "p" }, 1, out _, out _, out _));
    }
}
