/*
 * Stand-in for the engine's immediate-mode GUI: nothing is drawn; each Box and Label of the latest
 * frame that drew any is recorded in GUI.drawn, a plain list the player can print, one line per
 * element: kind, rect, quoted text and, when not white, the colour.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        static int s_Frame = -1;

        /// <summary>Host extra: what the latest frame with any OnGUI drawing drew.</summary>
        public static readonly List<string> drawn = new List<string>();

        public static Color color { get; set; } = Color.white;

        public static void Box(Rect position, string text) { Record("Box", position, text); }

        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text); }

        static void Record(string kind, Rect position, string text)
        {
            if (s_Frame != Time.frameCount)
            {
                s_Frame = Time.frameCount;
                drawn.Clear();
            }
            drawn.Add(string.Format("{0} ({1}, {2}, {3}, {4}) \"{5}\"{6}", kind, position.x, position.y, position.width, position.height,
                text, color != Color.white ? " color=" + color : ""));
        }
    }
}
