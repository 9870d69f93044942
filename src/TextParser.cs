/*
 * Parses ini-style text: one key, a separator and a value per line. Blank lines and lines starting
 * with '#', ';' or "//" are skipped, as are lines without the separator; a later line overrides an
 * earlier one with the same key.
 */
using System.Collections.Generic;

public static class TextParser
{
    /// <summary>
    /// Fills dict (a new one when null) and returns it. Unless raw is set, key and value are
    /// trimmed and "\n" in a value becomes a line break, e.g. "tip = a\nb" gives tip -> "a", line
    /// break, "b".
    /// </summary>
    public static Dictionary<string, string> ParseIni(string text, Dictionary<string, string> dict, char sep, bool raw)
    {
        if (dict == null)
            dict = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(text))
            return dict;

        foreach (string line in text.TrimStart('\uFEFF').Split('\n'))
        {
            string s = line.TrimEnd('\r');
            string t = s.TrimStart();
            if (t.Length == 0 || t[0] == '#' || t[0] == ';' || t.StartsWith("//"))
                continue;
            int pos = s.IndexOf(sep);
            if (pos < 0)
                continue;
            string key = s.Substring(0, pos);
            string value = s.Substring(pos + 1);
            if (!raw)
            {
                key = key.Trim();
                value = value.Trim().Replace("\\n", "\n");
            }
            dict[key] = value;
        }
        return dict;
    }
}
