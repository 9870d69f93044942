/*
 * Runs the client as a separate player process through PlayerRun and checks start-up by polling
 * its log and its rendered screen text. Logged waits up to 600 × 50 ms, about 30 s, for text to
 * appear in the log. ScreenWith reads up to 61 screens until the text appears or, with shown
 * false, disappears. Prefs reads the PlayerPrefs.txt that the player writes into its data
 * directory. A second PlayerRun given the first run's data directory tests what persists between
 * starts. The second class instead drives the broadcast panel in-process with stepped frames.
 */
namespace ClientTests;

using System.IO;
using Xunit;

/// <summary>
/// The start-up jobs as the start command runs them: boot and quit, the bundled local assets, the
/// mobile-data prompt with progress, the font check, the start-up notices and the back key.
/// </summary>
public class StartJobsTest
{
    static string Prefs(PlayerRun run)
    {
        return File.ReadAllText(Path.Combine(run.DataDir, "PlayerPrefs.txt"));
    }

    /// <summary>Waits until the log shows text anywhere; false on time-out.</summary>
    internal static bool Logged(PlayerRun run, string text)
    {
        for (int i = 0; i < 600 && !run.Log.Contains(text); i++) System.Threading.Thread.Sleep(50);
        return run.Log.Contains(text);
    }

    /// <summary>The first screen, of a few frames' worth, that shows text, or with shown false does not.</summary>
    internal static string ScreenWith(PlayerRun run, string text, bool shown = true)
    {
        var screen = run.Screen();
        // ScreenWith does not assert: when it runs out of tries it returns the last screen, so
        // callers check the content themselves.
        for (int i = 0; i < 60 && screen.Contains(text) != shown; i++) screen = run.Screen();
        return screen;
    }

    [Fact]
    public void BootRecordsFirstRunOnceAndQuitSavesConfig()
    {
        string first, data;
        using (var run = new PlayerRun())
        {
            Assert.True(run.WaitFor("OnAppFocus, focus=True"));
            Assert.True(run.WaitFor("OnAppPause, pause=False"));
            Assert.True(Logged(run, "[STATE]LoginControl.Start"), run.Log);
            run.Quit();
            // The config is saved while quitting, so the prefs are read only after this log line
            // appears.
            Assert.True(Logged(run, "BaseConfig.SaveConfig"));
            first = Prefs(run);
            data = run.DataDir;
        }
        // The tabs on both sides make this match config2 as a whole field rather than as part of a
        // longer one.
        Assert.Contains("\tconfig2\t", first);
        // Cuts out the whole time_first_run line, value included, up to its newline so that it can
        // be compared after the second run.
        var line = first.Substring(first.IndexOf("time_first_run"));
        line = line.Substring(0, line.IndexOf('\n'));
        // Reusing the data directory makes this run a second start, and the unchanged
        // time_first_run line shows the first run is recorded only once.
        using (var run = new PlayerRun(null, data))
        {
            Assert.True(Logged(run, "[STATE]LoginControl.Start"), run.Log);
            run.Quit();
            Assert.Contains(line, Prefs(run));
        }
    }

    /// <summary>
    /// With the servers down the start waits on the loading screen: the back key first hides the
    /// retry alert, then asks to quit.
    /// </summary>
    [Fact]
    public void BackKeyHidesTopPanelThenAsksToQuit()
    {
        using (var run = new PlayerRun(null, null, false))
        {
            Assert.True(run.WaitFor("get platform info failed!"), run.Log);
            ScreenWith(run, "simple_alert");
            // The first back key closes only the top panel, the alert, and does not open the quit
            // prompt.
            run.Send("key back");
            Assert.DoesNotContain("simple_alert", ScreenWith(run, "simple_alert", false));
            run.Send("key back");
            Assert.True(run.WaitFor("ShowQuitGamePanel"), run.Log);
            var screen = ScreenWith(run, "Quit the game?");
            // The quit prompt opens over the loading screen, which stays up behind it.
            Assert.Contains("big_loading", screen);
            Assert.Contains("desc \"Quit the game?\"", screen);
            // btn3 closes the prompt without quitting. The next back key asks again, and btn1
            // confirms so that the app quits.
            run.Send("click btn3");
            Assert.DoesNotContain("Quit the game?", ScreenWith(run, "Quit the game?", false));
            run.Send("key back");
            Assert.True(run.WaitFor("ShowQuitGamePanel"), run.Log);
            ScreenWith(run, "Quit the game?");
            run.Send("click btn1");
            Assert.True(Logged(run, "Application.Quit"), run.Log);
        }
    }

    [Fact]
    public void BundledLocalAssetIsNotDownloaded()
    {
        using (var run = new PlayerRun())
        {
            // The bundled file list holds one entry, and the cache list then reports one file as
            // cached.
            Assert.True(run.WaitFor("load local filelist, fname:filelist--len.txt, count:1, tex_quality:1"), run.Log);
            Assert.True(run.WaitFor("init full app done"));
            Assert.True(run.WaitFor("BuildCacheList, cached:1,"));
            Assert.True(Logged(run, "[STATE]LoginControl.Start"), run.Log);
            // The bundled shield/101.shield is neither logged as saved nor written into the data
            // directory.
            Assert.DoesNotContain("save: shield/101.shield", run.Log);
            Assert.False(File.Exists(Path.Combine(run.DataDir, "assets", "shield", "101.shield")));
            run.Quit();
            // The full app version is written to the prefs when the player quits.
            Assert.Contains("full_app_ver\t1.0.0", Prefs(run));
        }
    }

    [Fact]
    public void MobileDataAsksFirstThenShowsProgressOrQuits()
    {
        // Sets net_type to Mobile in sdk_config.txt before start, which makes the update ask
        // before it downloads anything.
        System.Action<string> mobile = a => PlayerRun.SetSetting(a, "sdk_config.txt", "net_type", "Mobile");
        using (var run = new PlayerRun(mobile))
        {
            Assert.True(run.WaitFor("[STATE]SetLoadingTitle, title:Checking for resource updates..."), run.Log);
            // The regex requires a size below 0.1 M, written as 0.0 followed by digits.
            Assert.Matches("desc \"The update needs 0\\.0\\d+M of mobile data\\. Download now\\?\"", ScreenWith(run, "mobile data"));
            // btn2 accepts the download. The second run presses btn1 instead, which quits before
            // shaders.sdr is saved.
            run.Send("click SimpleAlert/simple_alert/btn2");
            // Progress shows done/total in megabytes with two decimals each, followed by an
            // opening bracket.
            Assert.Matches("tip1 \"Checking for resource updates\\.\\.\\. \\d+\\.\\d\\d/\\d+\\.\\d\\dM \\(", ScreenWith(run, "M ("));
            Assert.True(Logged(run, "[STATE]LoginControl.Start"), run.Log);
            Assert.Contains("UpdateToCache, save: packs/shaders.sdr", run.Log);
        }
        using (var run = new PlayerRun(mobile))
        {
            Assert.True(run.WaitFor("[STATE]SetLoadingTitle, title:Checking for resource updates..."), run.Log);
            Assert.Contains("of mobile data", ScreenWith(run, "mobile data"));
            run.Send("click SimpleAlert/simple_alert/btn1");
            Assert.True(run.WaitFor("Application.Quit"));
            Assert.DoesNotContain("UpdateToCache, save: packs/shaders.sdr", run.Log);
        }
    }

    [Fact]
    public void LanguageWithoutGlyphsLoadsItsFont()
    {
        // With lang_id vi the skin check logs that the default font is not supported, so
        // font_vi.ab is loaded and installed before the login starts.
        using (var run = new PlayerRun(a => PlayerRun.SetSetting(a, "builder_config.txt", "lang_id", "vi")))
        {
            Assert.True(run.WaitFor("InitSkin, not support chinese! load font:font_vi"));
            Assert.True(run.WaitFor("Load font, name:font_vi.ab"), run.Log);
            Assert.True(run.WaitFor("InitFont, font:font_vi"), run.Log);
            Assert.True(Logged(run, "[STATE]LoginControl.Start"), run.Log);
        }
    }

    [Fact]
    public void StartUpNoticesOfTheirChannels()
    {
        // With area_id cn, the approval notice shows while shared assets load. Once the login
        // starts it is replaced by the alert and broadcast notices.
        using (var run = new PlayerRun(a => PlayerRun.SetSetting(a, "builder_config.txt", "area_id", "cn")))
        {
            Assert.True(run.WaitFor("SetLoaded, state:ShareAssets"), run.Log);
            Assert.Contains("banshu_panel\n      notice \"Approved for publication.", ScreenWith(run, "banshu_panel"));
            Assert.True(Logged(run, "[STATE]StartLogin"), run.Log);
            var screen = ScreenWith(run, "notice_broadcast");
            Assert.DoesNotContain("banshu_panel", screen);
            Assert.Contains("notice_alert", screen);
            Assert.Contains("notice_broadcast", screen);
        }
        // With ly_name kr, an item panel keeps btn_enter disabled until both toggles are on.
        // Accepting it stores show_korean_item as 1 in the prefs.
        using (var run = new PlayerRun(a => PlayerRun.SetSetting(a, "builder_config.txt", "ly_name", "kr")))
        {
            Assert.True(run.WaitFor("SetLoaded, state:ShareAssets"), run.Log);
            Assert.Contains("btn_enter [disabled]", ScreenWith(run, "item_panel"));
            run.Send("click tgl_1");
            run.Send("click btn_enter");
            Assert.Contains("btn_enter [disabled]", run.Screen());
            run.Send("click tgl_2");
            Assert.DoesNotContain("[disabled]", run.Screen());
            run.Send("click btn_enter");
            Assert.True(Logged(run, "[STATE]StartLogin"), run.Log);
            run.Quit();
            Assert.Contains("show_korean_item\t1", Prefs(run));
        }
    }
}

/// <summary>
/// The broadcast strips of the start-up notices, played in-process: a notice added while its strip
/// fades out is played after the fade.
/// </summary>
[Collection("PlayerLoop")]
public class StartBroadcastTest
{
    /// <summary>Runs frames of 0.1 s until done is true; false after about ten seconds.</summary>
    static bool Until(System.Func<bool> done)
    {
        // The ten-second limit uses wall-clock time, not the number of frames stepped.
        var watch = System.Diagnostics.Stopwatch.StartNew();
        while (!done())
        {
            if (watch.Elapsed.TotalSeconds > 10) return false;
            SharedContent.Frame(0.1f);
        }
        return true;
    }

    [Fact]
    public void NoticeAddedWhileItsStripFadesOutIsPlayed()
    {
        SharedContent.Open();
        SharedContent.Frame(0);
        var panel = new BroadCastPanel();
        panel.Show();
        // Show does not take effect at once, so frames run until the panel reports that it is
        // visible.
        Assert.True(Until(() => panel.Visible));
        foreach (var strip in new[] { "nomralback", "activeback" })
        {
            // The nomralback strip takes NOMAR_NOTICE and the activeback strip takes
            // ACTIVE_NOTICE.
            int type = strip == "nomralback" ? BroadCastPanel.NOMAR_NOTICE : BroadCastPanel.ACTIVE_NOTICE;
            var info = panel.gameObject.FindChild<UnityEngine.UI.Text>(strip + "/info");
            var rt = info.rectTransform;
            panel.AddBroadCast("first", type);
            Assert.True(Until(() => info.text == "first"));
            // The strip fades out once the text has left at the left edge.
            Assert.True(Until(() => rt.anchoredPosition.x <= -400 - rt.rect.width / 2 + 0.01f));
            // The second notice arrives during the fade, so the strip first clears to empty and
            // only then plays it.
            panel.AddBroadCast("second", type);
            Assert.True(Until(() => info.text == ""));
            // The strip name is passed as the assertion message so that a failure shows which
            // strip failed.
            Assert.True(Until(() => info.text == "second"), strip);
            Assert.True(Until(() => info.text == ""));
        }
        panel.Hide();
    }
}
