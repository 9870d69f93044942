/*
 * String helpers: a null-safe ordinal prefix test, a char buffer for hand-written parsers and a
 * one-line form of a list for logs.
 */
using System.Collections.Generic;

public static class StringUtils
{
    /// <summary>
    /// Ordinal compare; a null s gives false.
    /// </summary>
    public static bool StartsWith(string s, string prefix)
    {
        return s != null && s.StartsWith(prefix, System.StringComparison.Ordinal);
    }

    /// <summary>
    /// The characters of text; with zero_end a '\0' follows them, so a reader can look one
    /// character past the end without a bounds check.
    /// </summary>
    public static char[] GetBuff(string text, bool zero_end)
    {
        char[] buff = new char[text.Length + (zero_end ? 1 : 0)];
        text.CopyTo(0, buff, 0, text.Length);
        return buff;
    }

    /// <summary>
    /// E.g. ["a", "b"] gives "[a,b]"; a null list gives "null".
    /// </summary>
    public static string FormatList<T>(List<T> list)
    {
        if (list == null)
            return "null";
        return "[" + string.Join(",", list) + "]";
    }
}
