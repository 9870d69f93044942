/*
 * Extension and static helpers that read or write a field by name through reflection, including
 * non-public fields. They return the default, or do nothing, when the object is null or the field
 * does not exist.
 */
using System;
using System.Reflection;

public static class ReflectionUtils2
{
    public static object GetFieldValue(this object obj, string field_name)
    {
        if(obj != null) {
            Type obj_type = obj.GetType();
            // With these flags, GetField finds public and non-public instance fields on the
            // runtime type; private fields declared in base classes are not returned.
            FieldInfo fi = obj_type.GetField(field_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if(fi != null) {
                return fi.GetValue(obj);
            }
        }
        return null;
    }

    public static T GetFieldValue<T>(this object obj, string field_name, T dft_value)
    {
        if(obj != null) {
            Type obj_type = obj.GetType();
            FieldInfo fi = obj_type.GetField(field_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if(fi != null) {
                // The cast throws if the stored value is not a T. The default is used only when
                // the object is null or the field is missing.
                return (T)fi.GetValue(obj);
            }
        }
        return dft_value;
    }

    public static void SetFieldValue(this object obj, string field_name, object value)
    {
        if(obj != null) {
            Type obj_type = obj.GetType();
            FieldInfo fi = obj_type.GetField(field_name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if(fi != null) {
                fi.SetValue(obj, value);
            }
        }
    }

    public static T GetStaticField<T>(Type t, string name, T dft_value)
    {
        FieldInfo fi = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
        if(fi != null) {
            return (T)fi.GetValue(null);
        }
        return dft_value;
    }

    public static void SetStaticField<T>(Type t, string name, T value)
    {
        FieldInfo fi = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
        if(fi != null) {
            fi.SetValue(null, value);
        }
    }
}
