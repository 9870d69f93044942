/*
 * What a screenshot backdrop captures: the scene only, or the scene with the UI.
 */
public enum ScreenshotType
{
    Scene,
    SceneOrUI,
}
