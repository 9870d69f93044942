/*
 * Stand-in for the engine's GUISkin: the font and the label style of the immediate-mode GUI.
 */

namespace UnityEngine
{
    public class GUISkin : Object
    {
        public Font font { get; set; }

        public GUIStyle label { get; set; } = new GUIStyle();
    }
}
