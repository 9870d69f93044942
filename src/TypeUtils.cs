/*
 * Reflection lookups cached per type, safe to call from loader threads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public static class TypeUtils
{
    static Dictionary<Type, Dictionary<string, FieldInfoEx>> _fields = new Dictionary<Type, Dictionary<string, FieldInfoEx>>();

    /// <summary>
    /// The public instance field of t named name, or null when t has none.
    /// </summary>
    public static FieldInfoEx GetFieldEx(Type t, string name)
    {
        lock (_fields)
        {
            Dictionary<string, FieldInfoEx> dict;
            if (!_fields.TryGetValue(t, out dict))
            {
                dict = new Dictionary<string, FieldInfoEx>();
                foreach (FieldInfo fi in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    dict[fi.Name] = new FieldInfoEx(fi);
                _fields.Add(t, dict);
            }
            FieldInfoEx res;
            dict.TryGetValue(name, out res);
            return res;
        }
    }
}
