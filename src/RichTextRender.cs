/*
 * Text with chat faces ("#NNN" in the text is the face NNN), whose sprites the manager gives.
 */
using UnityEngine.UI;

public class RichTextRender : Text
{
    public static IRichTextManager manager;
}
