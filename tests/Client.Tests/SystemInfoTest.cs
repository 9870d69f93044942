namespace ClientTests;

using Xunit;

/// <summary>
/// Diagnostics: the memory line, the device report and the unload with its collection.
/// </summary>
[Collection("PlayerLoop")]
public class SystemInfoTest
{
    [Fact]
    public void MemoryLineDeviceReportAndUnload()
    {
        Assert.Matches(@"^mem:[\d,]+,[\d,]+/[\d,]+$", MySystemInfo.GetMemoryStr());
        Assert.Contains("systemMemorySize", MySystemInfo.GetSystemInfo());
        SharedContent.Open();
        var gc = Task.Run(MySystemInfo.UnloadAndGC());
        Assert.True(SharedContent.Until(() => gc.IsDone));
    }
}
