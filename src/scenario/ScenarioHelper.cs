/*
 * Switches of the scripted scenes that the game plays; the settings set them each frame.
 */
namespace scenario
{
    public static class ScenarioHelper
    {
        public static bool EnableDrawing = true;
    }
}
