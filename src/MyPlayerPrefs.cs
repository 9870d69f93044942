/*
 * Persistent settings over the engine's PlayerPrefs, with bools stored as 0/1 and whole objects
 * stored under one key: SaveObject writes the public fields of plain types (numbers, bools,
 * strings, enums) as ini text, and LoadObject sets back the fields found in it, leaving the others
 * as they are.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class MyPlayerPrefs
{
    public static string GetString(string key, string def)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : def;
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static int GetInt(string key, int def)
    {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : def;
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static bool GetBoolean(string key, bool def)
    {
        return GetInt(key, def ? 1 : 0) != 0;
    }

    public static void SetBoolean(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Fields named in ignore_keys (may be null) are left out.
    /// </summary>
    public static void SaveObject(string key, object obj, List<string> ignore_keys)
    {
        StringBuilder sb = new StringBuilder();
        foreach (FieldInfo fi in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (IsPlain(fi.FieldType) && (ignore_keys == null || !ignore_keys.Contains(fi.Name)))
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}={1}\n", fi.Name, fi.GetValue(obj));
        }
        PlayerPrefs.SetString(key, sb.ToString());
    }

    /// <summary>
    /// A value that no longer fits its field is logged and skipped.
    /// </summary>
    public static void LoadObject(string key, object obj)
    {
        var dict = TextParser.ParseIni(GetString(key, null), null, '=', true);
        foreach (FieldInfo fi in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            string value;
            if (!IsPlain(fi.FieldType) || !dict.TryGetValue(fi.Name, out value))
                continue;
            try
            {
                fi.SetValue(obj, fi.FieldType.IsEnum ? Enum.Parse(fi.FieldType, value)
                    : Convert.ChangeType(value, fi.FieldType, CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                Log.LogError("LoadObject, bad value! key:{0}, field:{1}, value:{2}, err:{3}", key, fi.Name, value, e.Message);
            }
        }
    }

    static bool IsPlain(Type t)
    {
        return t.IsPrimitive || t.IsEnum || t == typeof(string);
    }
}
