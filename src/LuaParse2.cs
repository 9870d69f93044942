/*
 * Parses Lua-style literal text into plain .NET values: a braced table becomes a Hashtable when
 * its entries have keys or an ArrayList when they do not, quoted text becomes a string, bare words
 * become strings, and digits become int or double. Parse resets a cursor over a char buffer and
 * calls GetValue. GetValue looks at the next non-space character and hands off to GetTable,
 * GetString, GetToken or GetNumber. GetTable calls GetValue again for each entry, so nested tables
 * are handled by recursion. Every reader leaves _idx just after what it consumed, and the next
 * reader relies on that.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

public class LuaParse2
{
    string _text;
    char[] _buff;
    int _len;
    /// <summary>
    /// _idx is the shared cursor into _buff, and only the reader methods move it.
    /// </summary>
    int _idx;

    /// <summary>
    /// Resets all state, so one instance can parse several texts in turn. Any failure, including a
    /// repeated key rejected by Hashtable.Add, is logged with the cursor position and the full text
    /// and then rethrown to the caller.
    /// </summary>
    public object Parse(string text)
    {
        _text = text;
        _buff = StringUtils.GetBuff(text, true);
        _len = text.Length;
        _idx = 0;

        try
        {
            return GetValue();
        }
        catch (Exception e)
        {
            Log.LogError("LuaParse2 错误, msg:{0}, idx:{1}, text:{2}, stack:{3}", e.Message, _idx, _text, e.StackTrace);
            throw;
        }
    }

    /// <summary>
    /// Skips only plain spaces; tabs and line breaks are not skipped, so they reach the error
    /// branch of GetValue. _idx is left on the returned character, not past it.
    /// </summary>
    char PeekNextChar()
    {
        var ch = _buff[_idx];
        while (ch == ' ')
            ch = _buff[++_idx];
        return ch;
    }

    void Error(string fmt, params object[] args)
    {
        var msg = string.Format(fmt, args);
        throw new Exception(msg);
    }

    /// <summary>
    /// Chooses a reader from the first character alone. A bare word such as true or nil comes back
    /// as the string "true" or "nil", not as a bool or null.
    /// </summary>
    object GetValue()
    {
        var ch = PeekNextChar();
        if (ch == '{')
        {
            return GetTable();
        }
        else if (ch == '"' || ch == '\'')
        {
            return GetString(ch);
        }
        else if (ch == '_' || Char.IsLetter(ch))
        {
            return GetToken();
        }
        else if (ch == '+' || ch == '-' || (ch >= '0' && ch <= '9'))
        {
            return GetNumber();
        }
        else
        {
            Error("GetValue, 未知的字符:{0}", ch);
        }
        return null;
    }

    /// <summary>
    /// Reads entries until the closing brace. Commas are simply skipped, so trailing or repeated
    /// commas are accepted. Keyed entries go to a Hashtable and positional ones to an ArrayList,
    /// each created on first use. A table that mixes both is an error, and an empty {} gives an
    /// empty ArrayList.
    /// </summary>
    object GetTable()
    {
        Hashtable ht = null;
        ArrayList list = null;

        // Steps over the opening brace that GetValue peeked at.
        _idx++;

        string key;
        while (true)
        {
            var ch = PeekNextChar();
            if (ch == '[')
            {
                _idx++;
                ch = PeekNextChar();
                // A bracketed key is always stored as a string. For example, ["a"] gives a, and
                // [1] goes through GetToken, which accepts digits, so it gives the string "1"
                // rather than an int.
                key = (ch == '"' || ch == '\'') ? GetString(ch) : GetToken();

                ch = PeekNextChar();
                if (ch != ']')
                {
                    Error("GetTable, [key] 中缺少 ]");
                }
                _idx++;

                ch = PeekNextChar();
                if (ch != '=')
                {
                    Error("GetTable, [key]= 中缺少 =");
                }
                _idx++;

                var value = GetValue();
                if (ht == null) ht = new Hashtable();
                // Hashtable.Add throws on a repeated key, so {a=1,a=2} fails instead of keeping
                // the last value.
                ht.Add(key, value);
            }
            else if (ch == '_' || Char.IsLetter(ch))
            {
                key = GetToken();
                ch = PeekNextChar();
                if (ch != '=')
                {
                    Error("GetTable, key= 中缺少 =");
                }
                _idx++;

                var value = GetValue();
                if (ht == null) ht = new Hashtable();
                ht.Add(key, value);
            }
            else if (ch == '}')
            {
                _idx++;
                break;
            }
            else if (ch == ',')
            {
                _idx++;
            }
            else
            {
                var value = GetValue();
                if (list == null) list = new ArrayList();
                list.Add(value);
            }
        }

        if (ht != null && list != null)
        {
            Error("GetTable, table/array 只支持一种格式");
        }
        if (ht != null) return ht;
        if (list != null) return list;
        return new ArrayList();
    }

    /// <summary>
    /// Starts after the opening quote and stops at the first unescaped end_ch, leaving _idx just
    /// past the closing quote. A backslash followed by t, n or r becomes the matching control
    /// character, and any other escaped character is kept as it is, so an escaped quote yields a
    /// quote. When no closing quote is found, everything up to the end of the text is taken.
    /// </summary>
    string GetString(char end_ch)
    {
        var start = _idx + 1;
        var idx = start;
        // s_sb is static and shared by every parser, so its contents are valid only until the next
        // GetString call; ToString copies the result out before returning.
        var sb = s_sb;
        sb.Length = 0;
        while (idx < _len)
        {
            var ch = _buff[idx];
            if (ch == '\\')
            {
                ch = _buff[++idx];
                switch (ch)
                {
                    case 't':
                        sb.Append('\t');
                        break;
                    case 'n':
                        sb.Append('\n');
                        break;
                    case 'r':
                        sb.Append('\r');
                        break;
                    default:
                        sb.Append(ch);
                        break;
                }
            }
            else if (ch == end_ch)
            {
                break;
            }
            else
            {
                sb.Append(ch);
            }
            ++idx;
        }
        _idx = idx + 1;
        return sb.ToString();
    }

    /// <summary>
    /// Collects ASCII letters, digits and underscores starting at _idx, and leaves _idx on the
    /// first other character.
    /// </summary>
    string GetToken()
    {
        var start = _idx;
        var idx = start;
        while (idx < _len)
        {
            var ch = _buff[idx];
            if (ch == '_' 
                || (ch >= '0' && ch <= '9')
                || (ch >= 'a' && ch <= 'z')
                || (ch >= 'A' && ch <= 'Z'))
            {
                ++idx;
                continue;
            }
            break;
        }
        var str = new string(_buff, start, idx - start);
        _idx = idx;
        return str;
    }

    /// <summary>
    /// Digits and plus and minus signs are accepted anywhere in the run, and a dot or an e switches
    /// the result to double, read in the invariant culture. For example, -12 gives the int -12, +5
    /// the int 5, 3.5 gives the double 3.5, and 102e4 gives the double 1020000.
    /// </summary>
    object GetNumber()
    {
        var is_double = false;
        var start = _idx;
        var idx = start;
        while (idx < _len)
        {
            var ch = _buff[idx];
            if (ch >= '0' && ch <= '9'
                || ch == '-' || ch == '+')
            {
                ++idx;
                continue;
            }
            if (ch == '.' || ch == 'e')
            {
                // 102e4
                is_double = true;
                ++idx;
                continue;
            }
            break;
        }
        var str = new string(_buff, start, idx - start);
        _idx = idx;
        if (is_double) return double.Parse(str, CultureInfo.InvariantCulture);
        return int.Parse(str);
    }

    /// <summary>
    /// Reused by GetString so that no new builder is allocated for each string.
    /// </summary>
    static StringBuilder s_sb = new StringBuilder();

    /// <summary>
    /// Uses a fresh parser for each call, so calls never share cursor state.
    /// </summary>
    public static object ParseString(string text)
    {
        return new LuaParse2().Parse(text);
    }
}
