/*
 * Stand-in for the engine's PlayerPrefs: string, int and float values by key, kept in memory and
 * written by Save to the file PlayerPrefs.txt in Application.persistentDataPath, one value a line
 * as "type key value" separated by tabs (tab, newline and backslash escaped).
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Values load lazily from the file into one dictionary on first access, each Set marks them
    /// dirty, and Save rewrites the whole dictionary.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values;
        private static bool s_Dirty;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        /// <summary>Drops the values in memory, so the next access reads the file of the current folder.</summary>
        internal static void Reload() { s_Values = null; s_Dirty = false; }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return s_Values;
                foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
                {
                    var parts = line.Split('\t');
                    // Escape turns every tab inside a key or value into \t, so a well-formed line
                    // always splits into exactly three parts; other lines are skipped.
                    if (parts.Length != 3) continue;
                    var key = Unescape(parts[1]);
                    var v = Unescape(parts[2]);
                    if (parts[0] == "i") s_Values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                    else if (parts[0] == "f") s_Values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                    else s_Values[key] = v;
                }
                return s_Values;
            }
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                var c = s[++i];
                // Each backslash pair decodes to one character, which undoes Escape: "a\\tb" gives
                // a tab between a and b, and "\\\\" gives one backslash.
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            s_Dirty = true;
        }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void SetInt(string key, int value) { Set(key, value); }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        /// <summary>Writes the values to disk when any changed since the last save.</summary>
        public static void Save()
        {
            if (!s_Dirty) return;
            s_Dirty = false;
            var sb = new StringBuilder();
            foreach (var kv in Values)
            {
                var type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                // The "R" format lets a float read back through float.Parse as the same value.
                var v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }
    }
}
