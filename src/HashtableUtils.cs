/*
 * Typed reads of values in decoded JSON objects; a missing key gives 0, null or null.
 */
using System;
using System.Collections;

public static class HashtableUtils
{
    public static int GetInt(Hashtable ht, string key)
    {
        var v = ht[key];
        return v == null ? 0 : Convert.ToInt32(v);
    }

    public static string GetString(Hashtable ht, string key)
    {
        var v = ht[key];
        return v == null ? null : v.ToString();
    }

    public static ArrayList GetArrayList(Hashtable ht, string key)
    {
        return ht[key] as ArrayList;
    }
}
