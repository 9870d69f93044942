/*
 * Stand-in for the engine's GUIUtility: holds the process-wide clipboard text (systemCopyBuffer),
 * which TextEditor.Copy fills and anything else may read.
 */

namespace UnityEngine
{
    public class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
