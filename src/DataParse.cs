/*
 * Parses the value strings of scene files: numbers separated by commas for vectors, quaternions
 * (x,y,z,w) and colours (r,g,b[,a] from 0 to 1), and "1" or "true" for booleans.
 */
using System.Globalization;
using UnityEngine;

public static class DataParse
{
    /// <summary>
    /// Parts are trimmed and parsed with the invariant culture, so "1.5, 2" reads the same under
    /// any device locale; an empty or non-numeric part makes float.Parse throw.
    /// </summary>
    private static float[] GetFloats(string s)
    {
        var parts = s.Split(',');
        var ret = new float[parts.Length];
        for (int i = 0; i < parts.Length; i++)
            ret[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
        return ret;
    }

    public static bool GetBool(string s)
    {
        // Only these three exact spellings are true; "TRUE", "yes" or null give false.
        return s == "1" || s == "true" || s == "True";
    }

    public static Vector3 GetVector3(string s, Vector3 def)
    {
        if (string.IsNullOrEmpty(s)) return def;
        var f = GetFloats(s);
        // Values past the third are ignored; fewer than three throws IndexOutOfRangeException.
        return new Vector3(f[0], f[1], f[2]);
    }

    public static Vector4 GetVector4(string s)
    {
        if (string.IsNullOrEmpty(s)) return Vector4.zero;
        var f = GetFloats(s);
        return new Vector4(f[0], f[1], f[2], f[3]);
    }

    public static Quaternion GetQuaternion(string s)
    {
        if (string.IsNullOrEmpty(s)) return Quaternion.identity;
        var f = GetFloats(s);
        return new Quaternion(f[0], f[1], f[2], f[3]);
    }

    public static Color GetColor(string s)
    {
        if (string.IsNullOrEmpty(s)) return Color.white;
        var f = GetFloats(s);
        // Alpha is 1 when only r,g,b are given, so "1,0,0" is opaque red.
        return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
    }
}
