/*
 * Frames per second, averaged over the last n frames.
 */
using UnityEngine;

public class FpsEx
{
    /// <summary>
    /// Ring of realtimeSinceStartup stamps; _next is the slot to write, _count how many are filled.
    /// </summary>
    private readonly float[] _times;
    private int _count;
    private int _next;

    public FpsEx(int n)
    {
        _times = new float[n];
    }

    /// <summary>
    /// Called once a frame.
    /// </summary>
    public void Update()
    {
        _times[_next] = Time.realtimeSinceStartup;
        _next = (_next + 1) % _times.Length;
        if (_count < _times.Length) _count++;
    }

    public string Fps
    {
        get
        {
            if (_count < 2) return "0";
            var newest = _times[(_next + _times.Length - 1) % _times.Length];
            // Before the ring wraps the oldest stamp is slot 0; afterwards it is _next.
            var oldest = _times[_count < _times.Length ? 0 : _next];
            var span = newest - oldest;
            // Count-1 intervals over the span: 11 stamps over 0.2 s give 50.0.
            return span > 0 ? ((_count - 1) / span).ToString("F1") : "0";
        }
    }
}
