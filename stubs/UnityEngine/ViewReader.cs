/*
 * Stand-in part that reads a view: a GameObject tree as text, one object a line, two spaces of
 * indent per depth, '#' comment lines and blank lines skipped:
 *     NAME[(prop=value, ...)] [COMPONENT[(field=value, ...)] ...]
 * Object props are active, layer, tag (and other settable GameObject members). A component is a
 * type name, full or short; short names are looked up in UnityEngine, UnityEngine.UI,
 * UnityEngine.EventSystems, the global namespace, mygui2, loading and resource. RectTransform
 * replaces the Transform. Values are "quoted" (escapes \" \\ \n) or bare tokens: numbers,
 * true/false, enum names (flags joined by '|'), x;y[;z[;w]] for vectors and colours, and @path
 * for the object at that path under the root (or its component of the field's type), resolved
 * once the whole tree exists. The tree is an asset: it gets no engine messages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Read makes one pass over the lines and keeps a stack of the latest object at each depth, so
    /// each new object is parented to the one just above its indent. Props and components are then
    /// set by reflection through Set, Assign and Convert. Assign does not resolve @ references on
    /// the spot: it queues them in refs, and Read runs them only after the last line, so a path may
    /// name an object declared further down. Objects marked inactive are switched off after that.
    /// FindType keeps its hits in a static cache that every read shares.
    /// </summary>
    internal static class ViewReader
    {
        /// <summary>
        /// DeclaredOnly keeps each lookup to one class, and Set walks BaseType itself. NonPublic
        /// lets private fields be set too.
        /// </summary>
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// The empty prefix gives the bare, global name. The order matters: a short name that
        /// exists in several namespaces resolves to the first one tried.
        /// </summary>
        static readonly string[] s_Namespaces = { "UnityEngine.", "UnityEngine.UI.", "UnityEngine.EventSystems.", "", "mygui2.", "loading.", "resource." };
        static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();

        struct Value { public string text; public bool quoted; }

        /// <summary>Throws FormatException, naming the line, on a malformed view.</summary>
        public static GameObject Read(string text)
        {
            GameObject root = null;
            var stack = new List<GameObject>();
            var refs = new List<Action>();
            var inactive = new List<GameObject>();
            // Dropping carriage returns makes CRLF and LF text split into the same lines.
            var lines = text.Replace("\r", "").Split('\n');
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n];
                string body = line.TrimStart(' ');
                if (body.Length == 0 || body[0] == '#') continue;
                // An odd indent rounds down: three spaces is depth 1.
                int depth = (line.Length - body.Length) / 2;
                try
                {
                    // Only the first object may sit at depth 0. Each later one must be between
                    // depth 1 and one level deeper than the line before. For example, right after
                    // the root the stack holds one object, so a line at depth 2 fails.
                    if (root == null ? depth != 0 : depth < 1 || depth > stack.Count)
                        throw new FormatException("bad indent");
                    int i = 0;
                    var go = new GameObject(ReadName(body, ref i), true);
                    if (root == null) root = go;
                    else go.transform.SetParent(stack[depth - 1].transform, false);
                    // Cutting the stack back to depth drops the previous sibling and its
                    // descendants, so stack[d] stays the latest object at depth d.
                    if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
                    stack.Add(go);
                    foreach (var kv in ReadArgs(body, ref i))
                    {
                        if (kv.Key == "active")
                        {
                            // Deactivation is held back so the object stays active while the rest
                            // of the tree and its references are built.
                            if (!bool.Parse(kv.Value.text)) inactive.Add(go);
                        }
                        else Set(go, kv.Key, kv.Value, root, refs);
                    }
                    while (i < body.Length)
                    {
                        if (body[i] == ' ') { i++; continue; }
                        string type_name = ReadName(body, ref i);
                        var type = FindType(type_name);
                        if (type == null) throw new FormatException("unknown component " + type_name);
                        // A component of exactly this type that is already on the object is
                        // reused. So naming a type twice sets fields on one instance.
                        var comp = go.m_Components.Find(c => c.GetType() == type) ?? go.AddComponent(type);
                        foreach (var kv in ReadArgs(body, ref i))
                            Set(comp, kv.Key, kv.Value, root, refs);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are rewrapped with the 1-based line and its trimmed text. Reference
                    // errors raised later, in the refs loop, are not wrapped this way.
                    throw new FormatException(string.Format("view line {0}: {1} ({2})", n + 1, ex.Message, line.Trim()));
                }
            }
            // Text with only blank or '#' lines has no root.
            if (root == null) throw new FormatException("empty view");
            // This runs once the whole tree exists, so every @path can be found.
            foreach (var r in refs) r();
            foreach (var go in inactive) go.SetActive(false);
            return root;
        }

        static string ReadName(string s, ref int i)
        {
            int start = i;
            while (i < s.Length && s[i] != '(' && s[i] != ' ') i++;
            // A name ends at '(' or a space. A line or component starting with '(' has an empty
            // name and is refused.
            if (i == start) throw new FormatException("name expected at " + start);
            return s.Substring(start, i - start);
        }

        /// <summary>Reads "(key=value, ...)" when it follows at i; nothing otherwise.</summary>
        static List<KeyValuePair<string, Value>> ReadArgs(string s, ref int i)
        {
            var list = new List<KeyValuePair<string, Value>>();
            if (i >= s.Length || s[i] != '(') return list;
            i++;
            while (true)
            {
                while (i < s.Length && s[i] == ' ') i++;
                // ')' closes the list here only before any pair is read, so "()" is empty. In
                // "(a=1, )" the ')' is not accepted and the parser looks for another '='.
                if (i < s.Length && s[i] == ')' && list.Count == 0) { i++; return list; }
                // IndexOf searches the rest of the line, so a pair that lacks '=' can take one
                // from a later argument.
                int eq = s.IndexOf('=', i);
                if (eq < 0) throw new FormatException("'=' expected at " + i);
                string key = s.Substring(i, eq - i).Trim();
                i = eq + 1;
                while (i < s.Length && s[i] == ' ') i++;
                var v = new Value();
                if (i < s.Length && s[i] == '"')
                {
                    var sb = new StringBuilder();
                    for (i++; i < s.Length && s[i] != '"'; i++)
                    {
                        char c = s[i];
                        // A backslash makes the next character literal, except that n gives a
                        // newline.
                        if (c == '\\' && i + 1 < s.Length) c = s[++i] == 'n' ? '\n' : s[i];
                        sb.Append(c);
                    }
                    if (i >= s.Length) throw new FormatException("unclosed quote");
                    i++;
                    v.text = sb.ToString();
                    v.quoted = true;
                }
                else
                {
                    int start = i;
                    while (i < s.Length && s[i] != ',' && s[i] != ')') i++;
                    v.text = s.Substring(start, i - start).Trim();
                }
                list.Add(new KeyValuePair<string, Value>(key, v));
                while (i < s.Length && s[i] == ' ') i++;
                if (i >= s.Length) throw new FormatException("')' expected");
                // Any character other than ')' here, normally ',', starts the next pair.
                if (s[i++] == ')') return list;
            }
        }

        /// <summary>Sets an instance field or settable property of obj's class or its bases.</summary>
        static void Set(object obj, string name, Value v, GameObject root, List<Action> refs)
        {
            // The search goes from the most derived class upward. The first class declaring a
            // field, or a property with a setter, of that name wins, and within a class the field
            // is checked first.
            for (var t = obj.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Inst);
                if (f != null)
                {
                    Assign(f.FieldType, v, root, refs, x => f.SetValue(obj, x));
                    return;
                }
                var p = t.GetProperty(name, Inst);
                // GetSetMethod(true) also accepts a private setter. A property with no setter is
                // passed over and the search continues in the base class.
                if (p != null && p.GetSetMethod(true) != null)
                {
                    Assign(p.PropertyType, v, root, refs, x => p.SetValue(obj, x));
                    return;
                }
            }
            throw new FormatException("no field " + name + " on " + obj.GetType().Name);
        }

        static void Assign(Type type, Value v, GameObject root, List<Action> refs, Action<object> set)
        {
            // A lone "@" names the root itself. Otherwise the path goes through
            // root.transform.Find.
            if (!v.quoted && v.text.StartsWith("@"))
            {
                string path = v.text.Substring(1);
                refs.Add(() =>
                {
                    var t = path.Length == 0 ? root.transform : root.transform.Find(path);
                    if (t == null) throw new FormatException("no object at @" + path);
                    object target = t.gameObject;
                    // A member of Component type receives the target's component of that type. Any
                    // other member type gets the GameObject.
                    if (typeof(Component).IsAssignableFrom(type))
                    {
                        target = t.gameObject.GetComponent(type);
                        if (target == null) throw new FormatException("no " + type.Name + " at @" + path);
                    }
                    set(target);
                });
                return;
            }
            set(Convert(type, v));
        }

        static object Convert(Type type, Value v)
        {
            var inv = CultureInfo.InvariantCulture;
            // Members typed object receive the raw text.
            if (type == typeof(string) || type == typeof(object)) return v.text;
            if (type.IsEnum)
            {
                // Flag names are ORed as Int64: names worth 1 and 4 written "A|B" give 5. An
                // unknown name throws from Enum.Parse.
                long bits = 0;
                foreach (var part in v.text.Split('|'))
                    bits |= System.Convert.ToInt64(Enum.Parse(type, part.Trim()), inv);
                return Enum.ToObject(type, bits);
            }
            // The invariant culture makes "1.5" read with a decimal point on every machine.
            if (type.IsPrimitive) return System.Convert.ChangeType(v.text, type, inv);
            if (type.IsValueType)
            {
                // Parts are matched to the first public constructor with that many parameters, and
                // each part is converted to its parameter's type. For example, "0.5;1" on a
                // Vector2 member calls Vector2(0.5f, 1f). A part that fails to convert throws
                // rather than trying the next constructor.
                var parts = v.text.Split(';');
                foreach (var ctor in type.GetConstructors())
                {
                    var ps = ctor.GetParameters();
                    if (ps.Length != parts.Length) continue;
                    var args = new object[ps.Length];
                    for (int k = 0; k < ps.Length; k++)
                        args[k] = System.Convert.ChangeType(parts[k].Trim(), ps[k].ParameterType, inv);
                    return ctor.Invoke(args);
                }
            }
            throw new FormatException("cannot read " + type.Name + " from '" + v.text + "'");
        }

        /// <summary>A Component type by full name, or by short name in the view namespaces.</summary>
        static Type FindType(string name)
        {
            Type found;
            if (s_TypeCache.TryGetValue(name, out found)) return found;
            // A dotted name is tried only as written. A short name is tried with each prefix in
            // s_Namespaces order.
            var names = name.Contains(".") ? new[] { name } : Array.ConvertAll(s_Namespaces, ns => ns + name);
            foreach (var full in names)
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var t = asm.GetType(full);
                    // Only concrete Component types count. Misses are not cached, so an unknown
                    // name is searched again each time.
                    if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                        return s_TypeCache[name] = t;
                }
            }
            return null;
        }
    }
}
