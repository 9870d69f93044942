namespace ClientTests;

using System.IO;
using Xunit;

/// <summary>
/// The preview-version pack: a player on preview version 1 needs a panel published for version 2;
/// the pack panel offers its files, downloads them on a click (with the click's sound), and the
/// start goes on with preview version 2.
/// </summary>
[Collection("PlayerLoop")]
public class PreviewPackTest
{
    static string ScreenWith(PlayerRun run, string text)
    {
        string screen = run.Screen();
        for (int i = 0; i < 100 && !screen.Contains(text); i++) screen = run.Screen();
        return screen;
    }

    [Fact]
    public void PackPanelDownloadsTheNewerPreviewFiles()
    {
        var data = Directory.CreateTempSubdirectory("client_test").FullName;
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "s\tconfig\tpreview_version=1\n");
        var ui = "Cdn/share_res/share_data/ui/";
        using (var run = new PlayerRun(assets => Directory.Move(Path.Combine(assets, ui + "ui_notice_alert.ab"), Path.Combine(assets, ui + "ui_notice_alert--pv2.ab")), data))
        {
            var screen = ScreenWith(run, "\"Download\"");
            Assert.Contains("desc \"This content needs 0.00M of preview resources. Download them now?\"", screen);
            run.Send("click btn_right");
            Assert.Contains("[audio] sound 50017: ac_50017", ScreenWith(run, "[audio] sound 50017"));
            Assert.Contains("desc \"The download is complete.\"", ScreenWith(run, "The download is complete."));
            Assert.Contains("UpdateToCache, save: share_data/ui/ui_notice_alert--pv2.ab", run.Log);
            run.Send("click btn_left");
            Assert.True(run.WaitFor("[STATE]LoginControl.Start"), run.Log);
            Assert.DoesNotContain("pv_load_panel", run.Screen());
            Assert.Contains("preview_version=2", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));
            run.Quit();
        }
    }
}
