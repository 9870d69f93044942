/*
 * Shortcuts for restarting a stopwatch from zero and for stopping it to read the whole elapsed
 * milliseconds.
 */
using System.Diagnostics;

public static class StopwatchUtils {
    public static void ResetAndStart(this Stopwatch sw) {
        sw.Reset();
        sw.Start();
    }
    
    public static long StopAndGetTimeMs(this Stopwatch sw) {
        sw.Stop();
        return sw.ElapsedMilliseconds;
    }
}
