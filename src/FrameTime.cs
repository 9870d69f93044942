/*
 * Time budget of one frame for work spread over frames: IsFrameTimeout turns true once BUDGET_MS
 * have passed in the current frame, counted from the first query in that frame, and long jobs
 * then yield to the next frame.
 */
using System.Diagnostics;

public static class FrameTime
{
    const double BUDGET_MS = 20;

    static int _frame = -1;
    static Stopwatch _sw = new Stopwatch();

    public static bool IsFrameTimeout
    {
        get
        {
            int frame = UnityEngine.Time.frameCount;
            if (frame != _frame)
            {
                _frame = frame;
                _sw.Reset();
                _sw.Start();
                return false;
            }
            return _sw.Elapsed.TotalMilliseconds > BUDGET_MS;
        }
    }
}
