/*
 * Stand-in for the engine's TextEditor (old generation, with `content`): holds a text and a
 * selection; Copy puts the selected text on the clipboard, GUIUtility.systemCopyBuffer.
 */

namespace UnityEngine
{
    public class TextEditor
    {
        int m_Cursor;
        int m_Select;

        public GUIContent content { get; set; } = new GUIContent();

        string Text { get { return content.text ?? ""; } }

        public void SelectAll()
        {
            m_Select = 0;
            m_Cursor = Text.Length;
        }

        /// <summary>Copies the selection; with nothing selected the clipboard is left as it is.</summary>
        public void Copy()
        {
            int from = Mathf.Min(m_Select, m_Cursor), to = Mathf.Min(Mathf.Max(m_Select, m_Cursor), Text.Length);
            if (from < to)
                GUIUtility.systemCopyBuffer = Text.Substring(from, to - from);
        }
    }
}
