/*
 * A fixed row of on/off flags with a search for the first run of free (off) flags long enough for
 * a request, used to hand out contiguous slot ranges.
 */

public class FlagArray
{
    private bool[] _flags;

    public FlagArray(int n)
    {
        _flags = new bool[n];
    }

    /// <summary>
    /// Returns the first index of n free flags in a row, or -1 when no such run exists (or n is
    /// not positive).
    /// </summary>
    public int Find(int n)
    {
        if (n <= 0)
            return -1;
        int run = 0;
        for (int i = 0; i < _flags.Length; ++i)
        {
            run = _flags[i] ? 0 : run + 1;
            if (run == n)
                return i - n + 1;
        }
        return -1;
    }

    public void Set(int start, int count, bool value)
    {
        for (int i = start; i < start + count; ++i)
            _flags[i] = value;
    }
}
