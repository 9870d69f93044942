/*
 * Stand-in for the engine's GUIStyle: how immediate-mode GUI text is laid out in its box.
 */

namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            font = other.font;
        }

        public TextAnchor alignment { get; set; }

        /// <summary>null uses the skin's font.</summary>
        public Font font { get; set; }
    }
}
