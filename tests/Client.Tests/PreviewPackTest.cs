namespace ClientTests;

using System.IO;
using Xunit;

/// <summary>
/// The preview-version pack: a player on preview version 1 needs a panel published for version 2;
/// the pack panel offers its files, downloads them on a click (with the click's sound), and the
/// start goes on with preview version 2 and the panel that asked; on Cancel the panel's download
/// fails with the preview version's error and the start goes on without it.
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

    /// <summary>Starts on preview version 1 with the notice panel published for version 2.</summary>
    static PlayerRun StartOnPreview1()
    {
        var data = Directory.CreateTempSubdirectory("client_test").FullName;
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "s\tconfig\tpreview_version=1\n");
        var ui = "Cdn/share_res/share_data/ui/";
        return new PlayerRun(assets => Directory.Move(Path.Combine(assets, ui + "ui_notice_alert.ab"), Path.Combine(assets, ui + "ui_notice_alert--pv2.ab")), data);
    }

    [Fact]
    public void PackPanelDownloadsTheNewerPreviewFiles()
    {
        using (var run = StartOnPreview1())
        {
            var data = run.DataDir;
            var screen = ScreenWith(run, "\"Download\"");
            Assert.Contains("desc \"This content needs 0.00M of preview resources. Download them now?\"", screen);
            run.Send("click btn_right");
            Assert.Contains("[audio] sound 50017: ac_50017", ScreenWith(run, "[audio] sound 50017"));
            Assert.Contains("desc \"The download is complete.\"", ScreenWith(run, "The download is complete."));
            Assert.Contains("UpdateToCache, save: share_data/ui/ui_notice_alert--pv2.ab", run.Log);
            run.Send("click btn_left");
            Assert.True(run.WaitFor("[STATE]LoginControl.Start"), run.Log);
            screen = ScreenWith(run, "notice_alert");
            Assert.DoesNotContain("pv_load_panel", screen);
            Assert.Contains("notice_alert", screen);
            Assert.Contains("preview_version=2", File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));
            run.Quit();
        }
    }

    [Fact]
    public void CancelFailsThePanelsDownloadAndTheStartGoesOn()
    {
        using (var run = StartOnPreview1())
        {
            ScreenWith(run, "\"Cancel\"");
            run.Send("click btn_left");
            Assert.True(run.WaitFor("[STATE]LoginControl.Start"), run.Log);
            Assert.Contains("Load Error, url: , ips:, err:预览版号不匹配, 期望:1, 资源:2, lost_type:PreviewVer", run.Log);
            Assert.DoesNotContain("Exception", run.Log);
            run.Quit();
        }
    }
}
