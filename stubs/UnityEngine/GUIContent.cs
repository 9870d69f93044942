/*
 * Stand-in for the engine's GUIContent: the text an immediate-mode GUI element shows.
 */

namespace UnityEngine
{
    public class GUIContent
    {
        public string text { get; set; }

        public GUIContent() : this("") { }

        public GUIContent(string text) { this.text = text; }
    }
}
