/*
 * Keeps the scene's main camera and renders a camera into a texture for screenshots.
 */
using UnityEngine;

public static class CameraUtils
{
    public static Camera main;

    public static void SetMainCamera(Camera cam)
    {
        main = cam;
    }

    public static void CaptureScreenshot(RenderTexture rt, Camera cam)
    {
        var old = cam.targetTexture;
        cam.targetTexture = rt;
        cam.Render();
        cam.targetTexture = old;
    }
}
