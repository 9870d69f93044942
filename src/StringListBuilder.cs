/*
 * Builds a reusable list of strings, such as the sprite names of a text's characters.
 */
using System;
using System.Collections.Generic;

public class StringListBuilder
{
    readonly List<string> _list;

    public StringListBuilder(int n)
    {
        _list = new List<string>(n);
    }

    public void Reset()
    {
        _list.Clear();
    }

    /// <summary>
    /// Appends one string per character of text: the format with the character.
    /// </summary>
    public void AppendCharList(string fmt, string text)
    {
        foreach (char c in text)
            _list.Add(string.Format(fmt, c));
    }

    public List<T> ConvertAll<T>(Func<string, T> conv)
    {
        return _list.ConvertAll(s => conv(s));
    }
}
