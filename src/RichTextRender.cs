/*
 * Text with chat faces: "#NNN" in the text is the face NNN, taking the width of as many
 * characters as the manager gives it.
 */
using System.Text.RegularExpressions;
using UnityEngine.UI;

public class RichTextRender : Text
{
    public static IRichTextManager manager;

    /// <summary>
    /// The text with each face replaced by spaces of its width, as it is laid out.
    /// </summary>
    public string layoutText
    {
        get
        {
            if (manager == null) return text;
            return Regex.Replace(text, "#([0-9]{3})", m => new string(' ', manager.GetCharNum(int.Parse(m.Groups[1].Value))));
        }
    }
}
