/*
 * Stand-in for the engine's on-screen keyboard: Open hands back a keyboard that holds the text
 * being edited and stays active until it is closed.
 */

namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public string text { get; set; }

        public bool active { get; set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            return new TouchScreenKeyboard { text = text ?? "", active = true };
        }
    }
}
