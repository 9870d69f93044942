/*
 * Converts loosely typed data into typed .NET values: CSV cell strings through ChangeType4Csv, and
 * parsed Hashtable/ArrayList trees from LuaParse2 or MiniJSON through ChangeType4Hashtable.
 * ChangeType4Hashtable recurses through arrays, two-argument generic maps and classes. For classes
 * it creates an instance and lets SetProperty fill fields by key name, and SetProperty converts
 * each value back through ChangeType4Hashtable, so the two walk the tree together.
 * CopyProbufFields and CopyFields copy public members between objects by matching names on the
 * generic type arguments. The remaining helpers wrap these for arrays, lists and dictionaries,
 * parse numbers, and turn objects back into Hashtables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

public class ConvertUtils
{
    /// <summary>
    /// Logs when Activator gives null. For a value type such as int this yields its default 0,
    /// which is how primitives get a value from null input.
    /// </summary>
    private static object CreateInstance(Type type) {
        object obj = Activator.CreateInstance(type);
        if (obj == null) {
            Log.LogError("cant create instance, type:{0}", type);
        }
        return obj;
    }
    
    /// <summary>
    /// Converts one CSV cell to the requested type. An empty cell becomes "" for strings, the
    /// default (0, false) for primitives, an empty ArrayList or Hashtable, or a zero-length array.
    /// Primitive text goes through Convert.ChangeType in the invariant culture, so "1.5" is read the
    /// same on every device; it throws FormatException on unparsable text, and any type not handled
    /// here throws NotSupportedException.
    /// </summary>
    public static object ChangeType4Csv(string value, Type type)
    {
        // Since value is a string, only a string target can match here, and it is returned before
        // the empty-to-null step.
        if(value != null && value.GetType() == type)
            return value;
            
        // From here on null and "" are handled the same way.
        if (value == "")
            value = null;

        if (type == typeof(string)) {
            if(value == null)
                return "";
            return value;
        }

        if (type.IsPrimitive) {
            if (value == null)
                return CreateInstance(type);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        if (type == typeof(ArrayList))
        {
            return ChangeType4Csv_ArrayList(value, true);
        }

        if (type == typeof(Hashtable))
        {
            if (string.IsNullOrEmpty(value))
                return new Hashtable();
            // Non-empty text is parsed by LuaParse2, and the as-cast gives null if the result is
            // not a Hashtable.
            var ht = LuaParse2.ParseString(value) as Hashtable;
            return ht;
        }
        
        if (type.IsArray)
        {
            string[] ss = null;
            int count = 0;
            if(!string.IsNullOrEmpty(value))
            {
                // Braces are stripped, so "{1,2,3}" and "1,2,3" give the same elements.
                if(value.IndexOf('{') >= 0)
                    value = value.Replace("{", null).Replace("}", null);

                // Checked again because stripping "{}" leaves an empty string, which must give a
                // zero-length array rather than one empty element.
                if (!string.IsNullOrEmpty(value))
                {
                    ss = value.Split(',');
                    count = ss.Length;
                }   
            }

            Type et = type.GetElementType();
            Array arr = Array.CreateInstance(et, count);
            for (int i = 0; i < count; i++)
            {
                // Each comma-separated piece is converted to the element type, e.g. "1,2,3" for
                // int[] gives {1, 2, 3}; an empty piece as in "1,,3" makes the conversion throw.
                arr.SetValue(Convert.ChangeType(ss[i], et, CultureInfo.InvariantCulture), i);
            }
            return arr;
        }
        
        throw new NotSupportedException(string.Format("ChangeType4Csv not supported! type:{0}, value:{1}",type,value));
    }

    /// <summary>
    /// Empty or null text gives an empty ArrayList when use_default is true, otherwise null; other
    /// text is parsed by LuaParse2 and is null if the result is not an ArrayList.
    /// </summary>
    public static ArrayList ChangeType4Csv_ArrayList(string value, bool use_default) {
		return string.IsNullOrEmpty(value) ?  ( use_default ? new ArrayList() : null ) : LuaParse2.ParseString(value) as ArrayList;
    }

    /// <summary>
    /// Hold the latest value and target type that ChangeType4Hashtable reached past its null and
    /// same-type shortcuts, so GetLastConvertInfo can report what was being converted. They are
    /// shared statics, overwritten by every nested call.
    /// </summary>
    private static object _last_value;
    private static Type _last_type;
    public static string GetLastConvertInfo() {
        return string.Format("value:{0}, type:{1}", _last_value, _last_type);
    }
    
    /// <summary>
    /// Converts a parsed value to the requested type. The branch is picked by target type first
    /// (ArrayList, Hashtable, object, string, primitive), then by the shape of the source.
    /// Unsupported pairs are logged and give null.
    /// </summary>
    public static object ChangeType4Hashtable(object value, Type type)
    {
        // A value already of the exact target type is returned as the same object.
        if(value != null && value.GetType() == type)
            return value;

        if(value == null)
            return null;

        ArrayList al = null;
        Hashtable ht = null;
        
        _last_value = value;
        _last_type = type;
        
        // Hashtable to ArrayList keeps only the values, in the table's enumeration order; any
        // other source leaves al null.
        if (type == typeof(ArrayList))
        {
            if(value == null) {
                al = new ArrayList();
            } else if(value is Hashtable) {
                al = new ArrayList();
                ht = value as Hashtable;
                foreach (DictionaryEntry kvp in ht) {
                    al.Add(kvp.Value);
                }
            } else if(value is ArrayList) {
                al = value as ArrayList;
            }
            return al;
        } 
        else if(type == typeof(Hashtable)) {
            if(value == null) {
                ht = new Hashtable();
            } else if(value is ArrayList) {
                ht = new Hashtable();
                al = value as ArrayList;
                // ArrayList to Hashtable uses 1-based int keys, e.g. ["a","b"] becomes {1:"a",
                // 2:"b"}.
                for (int i = 0; i < al.Count; i++) {
                    ht.Add(i + 1, al[i]);
                }
            } else if(value is Hashtable) {
                ht = value as Hashtable;
            }
            return ht;
        }        
        else if(type == typeof(object))
        {
            return value;
        }
        else if (type == typeof(string))
        {
            if(value == null)
                return "";
            // Any source becomes its ToString text, e.g. 3.5 gives "3.5", formatted in the current
            // culture.
            return value.ToString();
        }
        else if (type.IsPrimitive)
        {
            if (value == null)
                return CreateInstance(type);
            // Narrowing a double rounds to even, e.g. 2.5 to int gives 2 and 3.5 gives 4; a
            // non-numeric string throws FormatException.
            return Convert.ChangeType(value, type);
        }
        else if (value is Hashtable)
        {
            ht = value as Hashtable;
            if (type.IsClass)
            {
                // Any class with two generic arguments is built as a Dictionary of those types.
                // Keys are converted by Convert.ChangeType and values recursively, e.g. {"1":
                // {...}} for Dictionary<int, Foo> gives key 1 and a filled Foo. Keys that convert
                // to the same value make Add throw ArgumentException.
                if (type.IsGenericType && type.GetGenericArguments().Length == 2)
                {
                    Type[] gens = type.GetGenericArguments();
                    Type kt = gens[0];
                    Type vt = gens[1];
                    Type dt = typeof(Dictionary<,>).MakeGenericType(kt, vt);
                    
                    IDictionary new_ht = CreateInstance(dt) as IDictionary;
                    
                    foreach (DictionaryEntry kvp in ht)
                    {
                        object key = Convert.ChangeType(kvp.Key, kt);
                        object val = ChangeType4Hashtable(kvp.Value, vt);
                        new_ht.Add(key, val);
                    }
                    return new_ht;
                }
                    
                // Other classes need a parameterless constructor, and SetProperty then copies
                // entries onto fields with matching names.
                object obj = CreateInstance(type);
                
                SetProperty(obj, ht);
                return obj;
            }
        }
        else if (value is ArrayList)
        {
            al = value as ArrayList;
            // Each element is converted recursively to the element type, so tables inside a list
            // become typed objects.
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                Array arr = Array.CreateInstance(et, al.Count);
                for (int i = 0; i < arr.Length; i++)
                {
                    object d = ChangeType4Hashtable(al[i], et);
                    arr.SetValue(d, i);
                }
                return arr;
            }
            else if(al.Count == 0)
            {
                // An empty list stands for an empty table, so a non-array target gets a fresh
                // instance; a non-empty list for a non-array target falls through to the error
                // below.
                return CreateInstance(type);
            }
        }
        else if (value is string) {
            if (type.IsClass) {
                // Text for a class target is read as JSON. If it does not decode to a Hashtable,
                // SetProperty logs an error and the unfilled instance is returned.
                ht = MiniJSON.JsonDecode(value as string) as Hashtable;

                object obj = CreateInstance(type);
                
                SetProperty(obj, ht);
                return obj;
            }
        }
        
        // Reached for pairs such as a Hashtable into a struct or a number into a class.
        Log.LogError("Not support from value:{0} => type:{1} ", value, type);
        return null;
    }
    
    /// <summary>
    /// Null gives default(T) without converting. If the non-generic call returns null for a
    /// value-type T, the unboxing cast throws NullReferenceException.
    /// </summary>
    public static T ChangeType4Hashtable<T>(object value)
    {
        if(value == null)
            return default(T);
        return (T)ChangeType4Hashtable(value, typeof(T));
    }

    /// <summary>  
    /// hash转 字典  
    /// </summary>  
    /// <typeparam name="K">key类型</typeparam>  
    /// <typeparam name="V">值类型</typeparam>  
    /// <param name="obj">hash数据</param>  
    /// <returns>字典</returns>  
    public static Dictionary<K, V> ConvertHashtable<K, V>(object obj)
    {
        // Hashtable input keeps its keys, converted to K. ArrayList input gets 1-based keys, e.g.
        // [x, y] becomes {1:x, 2:y}. Any other input, null included, gives an empty dictionary.
        // Duplicate converted keys make Add throw.
        Dictionary<K, V> dic = new Dictionary<K, V>();
        Hashtable hash = obj as Hashtable;
        
        if (hash != null) {
            foreach (DictionaryEntry kvp in hash)
            {
                K key = (K)Convert.ChangeType(kvp.Key, typeof(K));
                V value = ChangeType4Hashtable<V>(kvp.Value);
                dic.Add(key, value);
            }
        } else {
            ArrayList list = obj as ArrayList;
            if (list != null) {
                for (int i = 0; i < list.Count; i++) {
                    K key = (K)Convert.ChangeType( i + 1, typeof(K));
                    V value = ChangeType4Hashtable<V>(list[i]);
                    dic.Add(key, value);
                }
            }
        }
       
        return dic;
    }

    //反射协议中的值到对象
    public static T2 CopyProbufFields<T1, T2>(T1 from, T2 to)
    {
        // Members are looked up on the static types T1 and T2, so members that exist only on a
        // derived runtime type are not seen. A type argument of object, as in the nested copies the
        // SetProtoValue variants make, stands for the runtime type of the object.
        Type t1 = typeof(T1) == typeof(object) && from != null ? from.GetType() : typeof(T1);
        Type t2 = typeof(T2) == typeof(object) && to != null ? to.GetType() : typeof(T2);

        // Each public source field goes to a same-name target property first, or else to a
        // same-name field. Null source values are skipped, so the target keeps what it had.
        FieldInfo[] fs1 = t1.GetFields();
        for (int i = 0; i < fs1.Length; i++)
        {
            FieldInfo f1 = fs1[i];

            PropertyInfo p2 = t2.GetProperty(f1.Name);
            if (p2 != null)
            {
                object obj = f1.GetValue(from);
                if (obj != null)
                {
                    SetProtoValue4(f1, p2, t2, to, obj);
                }
                continue;
            }
            
            FieldInfo f2 = t2.GetField(f1.Name);
            if (f2 != null)
            {
                object obj = f1.GetValue(from);
                if (obj != null)
                {
                    
                    SetProtoValue(f1, f2, t2, to, obj);
                }
            }
        }

        // Public source properties are matched the same way.
        PropertyInfo[] ps1 = t1.GetProperties();
        for (int i = 0; i < ps1.Length; i++)
        {
            PropertyInfo f1 = ps1[i];
            
            PropertyInfo p2 = t2.GetProperty(f1.Name);

            if (p2 != null)
            {
                object obj = f1.GetValue(from, null);
                if (obj != null)
                {
                    SetProtoValue2(f1, p2, t2, to, obj);
                }
                continue;
            }
            
            FieldInfo f2 = t2.GetField(f1.Name);
            if (f2 != null)
            {
                object obj = f1.GetValue(from, null);
                if (obj != null)
                {
                    SetProtoValue3(f1, f2, t2, to, obj);
                }
            }
        }
        return to;
    }

    
    //设置属性
    private static void SetProtoValue<T1, T2>(FieldInfo f1, FieldInfo f2, Type t2, T1 to, T2 value)
    {
        // Shared rules of the four SetProtoValue variants. Equal member types are assigned
        // directly. A target whose type name text contains "List" or "Hashtable", such as
        // ArrayList or a generic List, is left untouched. Value-type targets get
        // Convert.ChangeType, e.g. int 5 into a long member gives 5L. Other reference targets pass
        // the value and the target's current member object to CopyProbufFields. The parameter
        // named to is the target object.
        if (f2.FieldType == f1.FieldType)
        {
            f2.SetValue(to, value);
        }
        else
        {
            if(f2.FieldType.ToString().IndexOf("List") >= 0 || f2.FieldType.ToString().IndexOf("Hashtable") >= 0) {
                return;
            }
                
            if (f2.FieldType.IsValueType)
            {
                f2.SetValue(to, Convert.ChangeType(value, f2.FieldType));
            }
            else
            {
                CopyProbufFields(value, f2.GetValue(to));
            }
        }
    }

    //设置属性
    private static void SetProtoValue2<T1, T2>(PropertyInfo f1, PropertyInfo f2, Type t2, T1 to, T2 value)
    {
        // Property-to-property form of the same rules.
        if (f2.PropertyType == f1.PropertyType)
        {
            f2.SetValue(to, value, null);
        }
        else
        {
            if(f2.PropertyType.ToString().IndexOf("List") >= 0 || f2.PropertyType.ToString().IndexOf("Hashtable") >= 0) {
                return;
            }
                
            if (f2.PropertyType.IsValueType)
            {
                f2.SetValue(to, Convert.ChangeType(value, f2.PropertyType), null);
            }
            else
            {
                CopyProbufFields(value, f2.GetValue(to, null));
            }
        }
    }

    //设置属性
    private static void SetProtoValue3<T1, T2>(PropertyInfo f1, FieldInfo f2, Type t2, T1 to, T2 value)
    {
        // Source property to target field, same rules.
        if (f2.FieldType == f1.PropertyType)
        {
            f2.SetValue(to, value);
        }
        else
        {
            if(f2.FieldType.ToString().IndexOf("List") >= 0 || f2.FieldType.ToString().IndexOf("Hashtable") >= 0) {
                return;
            }
                
            if (f2.FieldType.IsValueType)
            {
                f2.SetValue(to, Convert.ChangeType(value, f2.FieldType));
            }
            else
            {
                CopyProbufFields(value, f2.GetValue(to));
            }
        }
    }

    //设置属性
    private static void SetProtoValue4<T1, T2>(FieldInfo f1, PropertyInfo f2, Type t2, T1 to, T2 value)
    {
        // Source field to target property, same rules.
        if (f1.FieldType == f2.PropertyType)
        {
            f2.SetValue(to, value, null);
        }
        else
        {
            if(f2.PropertyType.ToString().IndexOf("List") >= 0 || f2.PropertyType.ToString().IndexOf("Hashtable") >= 0) {
                return;
            }
                
            if (f2.PropertyType.IsValueType)
            {
                f2.SetValue(to, Convert.ChangeType(value, f2.PropertyType), null);
            }
            else
            {
                CopyProbufFields(value, f2.GetValue(to, null));
            }
        }
    }
    
    
    //拷贝字段到对象
    public static T2 CopyFields<T1,T2>(T1 from, T2 to)
    {
        // Copies only same-name members whose types match exactly. Nulls are copied too, with no
        // conversion or recursion.
        Type t1 = typeof(T1);
        Type t2 = typeof(T2);

        FieldInfo[] fs1 = t1.GetFields();
        for (int i = 0; i < fs1.Length; i++)
        {
            FieldInfo f1 = fs1[i];
            FieldInfo f2 = t2.GetField(f1.Name);

            if (f2 != null && f1.FieldType == f2.FieldType)
            {
                object obj = f1.GetValue(from);
                f2.SetValue(to, obj);

            }
        }

        PropertyInfo[] ps1 = t1.GetProperties();
        for (int i = 0; i < ps1.Length; i++)
        {
            PropertyInfo f1 = ps1[i];
            PropertyInfo f2 = t2.GetProperty(f1.Name);

            // A matching property without a public setter makes SetValue throw ArgumentException.
            if (f2 != null && f1.PropertyType == f2.PropertyType)
            {
                object obj = f1.GetValue(from, null);
                f2.SetValue(to, obj, null);
            }
        }
        return to;
    }
    
    public static T[] ToArray<T>(ArrayList al) {
        if(al == null)
            return null;
        
        int count = al.Count;
        T[] arr = new T[count];
        Type t = typeof(T);
        // Primitive and string elements go through Convert.ChangeType, e.g. ArrayList {1.0, 2.6}
        // to int[] gives {1, 3}; other element types go through ChangeType4Hashtable, so tables
        // become objects.
        if (t.IsPrimitive || t == typeof(string))
        {
            for (int i = 0; i < count; i++)
            {
                arr[i] = (T) Convert.ChangeType(al[i], typeof(T));
            }
        } else {
            for (int i = 0; i < count; i++)
            {
                arr[i] = (T) ChangeType4Hashtable(al[i], t);
            }
        }
        return arr;
    }

	public static List<T> ArrayToList<T>(ArrayList al) {
		if(al == null)
			return null;
		
		int count = al.Count;
		List<T> arr = new List<T>();
		Type t = typeof(T);
		// Same element rules as ToArray, but filling a List<T>.
		if (t.IsPrimitive || t == typeof(string))
		{
			for (int i = 0; i < count; i++)
			{
				arr.Add((T) Convert.ChangeType(al[i], typeof(T)));
			}
		} else {
			for (int i = 0; i < count; i++)
			{
				arr.Add ((T)ChangeType4Hashtable (al [i], t));
			}
		}
		return arr;
	}

    /// <summary>
    /// Null, non-numeric or out-of-range text gives 0, e.g. "1.5" gives 0, not 1.
    /// </summary>
    public static int ToInt(string str) {
        int res;
        if(!int.TryParse(str, out res))
            res = 0;
        return res;
    }

    /// <summary>
    /// Parsing uses the current culture, so the accepted decimal separator depends on the device
    /// locale; failures give 0.
    /// </summary>
    public static float ToFloat(string str) {
        float res;
        if(!float.TryParse(str, out res))
            res = 0;
        return res;
    }

    public static long ToLong(string str) {
        long res;
        if(!long.TryParse(str, out res))
            res = 0;
        return res;
    }

    /// <summary>
    /// Failures give 0, and so does a negative value such as "-1".
    /// </summary>
    public static ulong ToULong(string str) {
        ulong res;
        if(!ulong.TryParse(str, out res))
            res = 0;
        return res;
    }
    
	/// <summary>
	/// Writes each entry of ht onto the field of obj named by its key, converting mismatched values
	/// through ChangeType4Hashtable. Keys must be strings or the cast throws InvalidCastException.
	/// Null values, keys in ignore_keys and keys with no field are skipped, so an entry can never
	/// clear a field.
	/// </summary>
	public static void SetProperty(object obj, Hashtable ht, Hashtable diff, List<string> ignore_keys = null)
	{
	    if(obj == null || ht == null) {
            Log.LogError("params error! obj:{0}, ht:{1}", obj == null, ht == null);
            return;
        }

        Type t = obj.GetType();
        foreach(DictionaryEntry kvp in ht)
        {
            string key = (string) kvp.Key;

            object value = kvp.Value;
            if(value == null) {
                continue;
            }

            Type vt = value.GetType();
            FieldInfoEx fi = TypeUtils.GetFieldEx(t, key);
            if(fi != null && (ignore_keys == null || !ignore_keys.Contains(key))) {
                Type ft = fi.FieldType;
                if(vt != ft) {
                    value = ConvertUtils.ChangeType4Hashtable(value, ft);
                }

                // diff is filled before SetValue, so the old value is still readable. Primitive
                // fields store new minus old as a double only when they differ, e.g. hp 10 to 15
                // stores 5. Other fields store true on every write, changed or not.
                if(diff != null) {
                    if(ft.IsPrimitive) {
                        double prv_v;
                        double new_v;
                        if(double.TryParse(fi.GetValue(obj).ToString(), out prv_v) && double.TryParse(value.ToString(), out new_v)) {
                            if(prv_v != new_v)
                                diff[key] = new_v - prv_v;
                        }
                    } else {
                        diff[key] = true;
                    }
                }

                fi.SetValue(obj, value);
            }
        }
	}
    
    public static void SetProperty(object obj, Hashtable ht)
    {
    	SetProperty(obj, ht, null);
	}
    
	/// <summary>
	/// Every value-type entry is first turned into a double and multiplied by zoom_multi, e.g. 1.5
	/// with 100 gives 150.0, which becomes 150 in an int field. Strings and tables are not scaled,
	/// and there is no ignore list or diff.
	/// </summary>
	public static void SetProperty(object obj, Hashtable ht, int zoom_multi) {
	    if(obj == null || ht == null) {
            Log.LogError("params error! obj:{0}, ht:{1}, diff:{2}", obj == null, ht == null, zoom_multi);
            return;
        }

        Type t = obj.GetType();
        foreach(DictionaryEntry kvp in ht)
        {
            string key = (string) kvp.Key;

            object value = kvp.Value != null && kvp.Value.GetType().IsValueType ? Convert.ToDouble(kvp.Value) * zoom_multi : kvp.Value;
            if(value == null) {
                continue;
            }

            Type vt = value.GetType();
            FieldInfoEx fi = TypeUtils.GetFieldEx(t, key);
            if(fi != null) {
                Type ft = fi.FieldType;
                if(vt != ft) {
                    value = ConvertUtils.ChangeType4Hashtable(value, ft);
                }
                fi.SetValue(obj, value);
            }
        }
	}
    
	/// <summary>
	/// Duplicate keys from get_key_func make Add throw ArgumentException, and a null list throws on
	/// enumeration.
	/// </summary>
	public static Dictionary<K, V> List2Dict<K, V>(List<V> list, Func<V, K> get_key_func) {
		Dictionary<K, V> dict = new Dictionary<K, V>();
		foreach(V v in list) {
			dict.Add(get_key_func(v), v);
		}
		return dict;
	}
	
	/// <summary>
	/// Gathers the non-null public fields of static type T by field name. With is_0_no_add, zeros
	/// are left out, e.g. {hp=0, atk=5} gives {atk:5}. Every field must then convert to double, so
	/// a non-numeric string field throws FormatException.
	/// </summary>
	public static Hashtable Object2Hashtable<T>(T from, bool is_0_no_add)
	{
	    Type t = typeof(T);
        Hashtable hashtable = new Hashtable();
	    FieldInfo[] fields = t.GetFields();
	    for (int i = 0; i < fields.Length; i++)
	    {
	        FieldInfo fi = fields[i];
	        object obj = fi.GetValue(from);
	        if (obj != null) {
	            if(!is_0_no_add || Convert.ToDouble(obj) != 0)
	                hashtable[fi.Name] = obj;
	        }
	    }
	    return hashtable;
	}

    public static Hashtable Object2Hashtable<T>(T from, Hashtable add_names)
    {
        Type t = typeof(T);
        Hashtable hashtable = new Hashtable();
        FieldInfo[] fields = t.GetFields();
        for (int i = 0; i < fields.Length; i++) {
            FieldInfo fi = fields[i];
            object obj = fi.GetValue(from);
            if (obj != null) {
                if(add_names.Contains(fi.Name) || Convert.ToDouble(obj) != 0)
                    hashtable[fi.Name] = obj;
            }
        }
        return hashtable;
    }
}
