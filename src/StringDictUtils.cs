/*
 * Typed reads of string dictionaries; a missing key or a value that is not a number gives def.
 */
using System.Collections.Generic;

public static class StringDictUtils
{
    public static int GetInt(Dictionary<string, string> dict, string key, int def)
    {
        string value;
        int ret;
        if (dict != null && dict.TryGetValue(key, out value) && int.TryParse(value, out ret))
            return ret;
        return def;
    }
}
