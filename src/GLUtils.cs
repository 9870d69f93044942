/*
 * Draws a texture or a material as one quad filling the whole viewport, using immediate-mode GL in
 * an orthographic projection. The texture path creates one hidden material on first use, keeps it
 * in a static field and only swaps its main texture on later calls.
 */
using UnityEngine;

public static class GLUtils {
    static private UnityEngine.Material _mat_dfst = null;

    /// <summary>
    /// 绘制一张全屏显示的贴图
    /// </summary>
    /// <param name="tex"></param>
    static public void DrawFullScreenTexture(UnityEngine.Texture tex) {
        if (tex == null) return;

        var mat = _mat_dfst;
        if (mat == null) {
            mat = _mat_dfst = new UnityEngine.Material(Shader.Find("Set Texture"));
            mat.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable;
        }
        // SetTexture has to come before SetPass so that the pass being bound already samples the
        // new texture.
        mat.SetTexture("_MainTex", tex);
        mat.SetPass(0);
        GL.PushMatrix();
        GL.LoadOrtho();
        GL.Begin(GL.QUADS);
        GL.TexCoord2(0f, 1f);
        GL.Vertex3(0f, 1f, 0f);
        GL.TexCoord2(1f, 1f);
        GL.Vertex3(1f, 1f, 0f);
        GL.TexCoord2(1f, 0f);
        GL.Vertex3(1f, 0f, 0f);
        GL.TexCoord2(0f, 0f);
        GL.Vertex3(0f, 0f, 0f);
        GL.End();
        GL.PopMatrix();
    }

    /// <summary>
    /// 绘制全屏显示的材质（正交模式）
    /// </summary>
    /// <param name="mat"></param>
    static public void DrawFullScreenMaterial(UnityEngine.Material mat) {
        mat.SetPass(0);
        GL.PushMatrix();
        GL.LoadOrtho();
        GL.Begin(GL.QUADS);
        GL.Vertex3(0f, 1f, 0f);
        GL.Vertex3(1f, 1f, 0f);
        GL.Vertex3(1f, 0f, 0f);
        GL.Vertex3(0f, 0f, 0f);
        GL.End();
        GL.PopMatrix();
    }
}
