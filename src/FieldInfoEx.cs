/*
 * A public instance field found by TypeUtils.GetFieldEx: its type and value access by object.
 */
using System;
using System.Reflection;

public class FieldInfoEx
{
    FieldInfo _fi;

    public FieldInfoEx(FieldInfo fi)
    {
        _fi = fi;
    }

    public Type FieldType { get { return _fi.FieldType; } }

    public object GetValue(object obj)
    {
        return _fi.GetValue(obj);
    }

    public void SetValue(object obj, object value)
    {
        _fi.SetValue(obj, value);
    }
}
