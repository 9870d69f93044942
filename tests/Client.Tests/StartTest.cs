namespace ClientTests;

using System.IO;
using Xunit;

/// <summary>
/// The start: boot, the loading screen with progress, the shared resources downloaded into the
/// cache, the shared data parsed, and the login asking for the server list.
/// </summary>
public class StartTest
{
    [Fact]
    public void FirstStartDownloadsSharedResourcesAndSecondStartDownloadsNothing()
    {
        string data;
        using (var run = new PlayerRun())
        {
            Assert.True(run.WaitFor("[STATE]BaseApp.Init"));
            Assert.True(run.WaitFor("[STATE]ShowBigLoading, title:Starting..."));
            Assert.True(run.WaitFor("Checking for resource updates..."));
            Assert.True(run.WaitFor("[STATE]LoginControl.Start"), run.Log);
            Assert.Contains("SetLoaded, state:ShareAssets", run.Log);
            data = run.DataDir;
            Assert.True(File.Exists(Path.Combine(data, "assets", "packs", "shaders.sdr")));
            Assert.Contains("UpdateToCache, save: packs/shaders.sdr", run.Log);
            run.Quit();
        }
        using (var run = new PlayerRun(null, data))
        {
            Assert.True(run.WaitFor("[STATE]LoginControl.Start"), run.Log);
            Assert.DoesNotContain("UpdateToCache, save:", run.Log);
            run.Quit();
        }
    }
}
