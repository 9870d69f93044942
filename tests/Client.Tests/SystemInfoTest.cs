namespace ClientTests;

using Xunit;

/// <summary>
/// Diagnostics: the memory line, the device and memory reports and the resource dumps.
/// </summary>
[Collection("PlayerLoop")]
public class SystemInfoTest
{
    [Fact]
    public void MemoryLineReportsAndDumps()
    {
        Assert.Matches(@"^mem:[\d,]+,[\d,]+/[\d,]+$", MySystemInfo.GetMemoryStr());
        Assert.Contains("systemMemorySize", MySystemInfo.GetSystemInfo());
        Assert.Contains("GC.GetTotalMemory", MySystemInfo.GetMemoryInfo());
        SharedContent.Open();
        MySystemInfo.DumpResInfo();
        MySystemInfo.DumpLeakMemory();
        var gc = Task.Run(MySystemInfo.UnloadAndGC());
        Assert.True(SharedContent.Until(() => gc.IsDone));
    }
}
