/*
 * Runs the client against its local servers and breaks its start-up. StartAgain runs once to fill
 * the cache, quits, edits the saved files and starts a second client on the same data folder. The
 * tests then read the log and the screen to see whether the client recovers by downloading again
 * or stops at the Network Error dialog.
 */
namespace ClientTests;

using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Start-up failures and the cache rules behind them: servers down, a broken remote or local file
/// list, a list entry whose size does not fit the file, and a cached file gone from disk.
/// </summary>
public class LoadErrorTest
{
    [Fact]
    public void ServersDownShowsRetryWhichStartsOnceTheyAreUp()
    {
        // The third argument false starts the client without its servers, so the platform request
        // fails until StartServers is called.
        using (var run = new PlayerRun(null, null, false))
        {
            Assert.True(run.WaitFor("get platform info failed!"), run.Log);
            var screen = StartJobsTest.ScreenWith(run, "simple_alert");
            Assert.Contains("desc \"Network Error\"", screen);
            Assert.Contains("Text \"Retry\"", screen);
            Assert.Contains("error \"get platform info failed!", screen);
            run.StartServers();
            // Retry pressed after the servers are up carries on to the login.
            run.Send("click SimpleAlert/simple_alert/btn1");
            Assert.True(StartJobsTest.Logged(run, "[STATE]LoginControl.Start"), run.Log);
            // Success sets the error title back to empty.
            Assert.Contains("SetErrorTitle, title:\n", run.Log);
        }
    }

    /// <summary>Starts once to fill the cache, edits the data folder and starts again on it.</summary>
    static PlayerRun StartAgain(System.Action<string> edit_assets)
    {
        string data;
        using (var run = new PlayerRun())
        {
            Assert.True(StartJobsTest.Logged(run, "[STATE]LoginControl.Start"), run.Log);
            // Quitting before the run is disposed lets the cache be saved in the data folder that
            // the second run reuses.
            run.Quit();
            data = run.DataDir;
        }
        edit_assets(Path.Combine(data, "assets"));
        return new PlayerRun(null, data);
    }

    static void EditLine(string path, string start, System.Func<string, string> edit)
    {
        // Only lines starting with the given prefix are passed to edit; the others are written
        // back unchanged.
        File.WriteAllLines(path, File.ReadAllLines(path).Select(l => l.StartsWith(start) ? edit(l) : l));
    }

    [Fact]
    public void BrokenFileListsAreDroppedAndLoadedAgain()
    {
        // The saved remote list is replaced with junk. Parsing it finds no entries, and the start
        // stops at Network Error.
        using (var run = StartAgain(a => File.WriteAllText(Path.Combine(a, "share_res-filelist--len.txt"), "not a file list\n")))
        {
            Assert.True(run.WaitFor("parse filelist failed! has_error:True, count:0"), run.Log);
            Assert.Contains("desc \"Network Error\"", StartJobsTest.ScreenWith(run, "simple_alert"));
            run.Send("click SimpleAlert/simple_alert/btn1");
            Assert.True(StartJobsTest.Logged(run, "[STATE]LoginControl.Start"), run.Log);
            Assert.Contains("SetErrorTitle, title:\n", run.Log);
            // After Retry nothing is saved again, since the cached files themselves were left
            // intact.
            Assert.DoesNotContain("UpdateToCache, save:", run.Log);
        }
        using (var run = StartAgain(a => File.AppendAllText(Path.Combine(a, "filelist.txt"), "broken\n")))
        {
            // One bad line drops the whole local list, so no local file counts and the files are
            // downloaded again.
            Assert.True(run.WaitFor("InitCache, 本地 filelist 错误"), run.Log);
            Assert.True(run.WaitFor("CacheManager.InitCache, local_files:0"));
            Assert.True(run.WaitFor("UpdateToCache, save: packs/shaders.sdr"));
            Assert.True(StartJobsTest.Logged(run, "[STATE]LoginControl.Start"), run.Log);
            // The list written afterwards no longer holds the bad line.
            Assert.DoesNotContain("broken", File.ReadAllText(Path.Combine(run.DataDir, "assets", "filelist.txt")));
        }
    }

    [Fact]
    public void FileOfWrongSizeIsRefusedAndMissingFileFetchedAgain()
    {
        // The remote list (reused while its version holds) says one byte more than the file has.
        using (var run = StartAgain(a => EditLine(Path.Combine(a, "share_res-filelist--len.txt"), "packs/shaders.sdr,",
            l => { var p = l.Split(','); return p[0] + "," + p[1] + "," + (int.Parse(p[2]) + 1); })))
        {
            // One file counts as lost; the download then fails the size check, so the start never
            // reaches the login.
            Assert.True(run.WaitFor(", losted:1\n"), run.Log);
            Assert.True(run.WaitFor("size not match, rel_pathname:packs/shaders.sdr"), run.Log);
            Assert.Contains("desc \"Network Error\"", StartJobsTest.ScreenWith(run, "simple_alert"));
            Assert.DoesNotContain("[STATE]LoginControl.Start", run.Log);
        }
        using (var run = StartAgain(a => File.Delete(Path.Combine(a, "packs", "shaders.sdr"))))
        {
            // The deleted file is not counted as lost from the list, yet it is fetched again and
            // written back to disk.
            Assert.True(run.WaitFor(", losted:0\n"), run.Log);
            Assert.True(run.WaitFor("UpdateToCache, save: packs/shaders.sdr"), run.Log);
            Assert.True(StartJobsTest.Logged(run, "[STATE]LoginControl.Start"), run.Log);
            Assert.True(File.Exists(Path.Combine(run.DataDir, "assets", "packs", "shaders.sdr")));
        }
    }
}
