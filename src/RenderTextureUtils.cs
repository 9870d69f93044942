/*
 * Builds named offscreen render targets with an 8-bit depth buffer and no mipmaps, in the first
 * pixel format the device supports; returns null when the device has no render texture support, so
 * callers must check the result.
 */
using UnityEngine;


public static class RenderTextureUtils {

    private static readonly RenderTextureFormat[] s_fmts = new RenderTextureFormat [] {
        RenderTextureFormat.ARGB4444,
        RenderTextureFormat.ARGB32
    };
    private static readonly RenderTextureFormat s_fmt_truecolor = RenderTextureFormat.ARGB32;
    
    private static int GetSupportedDepth() {
        return 8;
    }
    
    /// <summary>
    /// Truecolor requests try ARGB32 first; otherwise ARGB4444 is preferred, then ARGB32, then the
    /// platform default.
    /// </summary>
    private static RenderTextureFormat GetSupportedFormat(bool truecolor) {
        if(truecolor && SystemInfo.SupportsRenderTextureFormat(s_fmt_truecolor)) {
            return s_fmt_truecolor;
        }
        foreach(RenderTextureFormat fmt in s_fmts) {
            if(SystemInfo.SupportsRenderTextureFormat(fmt)) {
                return fmt;
            }
        }
        return RenderTextureFormat.Default; // fallback
    }
    
    public static RenderTexture Create(string name, int width, int height, bool truecolor = false,  float scale = 1f, bool pow_of_two = false, bool useMipMap = false) {
        if(!SystemInfo.supportsRenderTextures) return null;
        
        width = Mathf.Max(1, (int)(width * scale));
        height = Mathf.Max(1, (int)(height * scale));
        if(pow_of_two) {
            // Non-power-of-two sizes are halved and then rounded up to a power of two, so 100
            // becomes NextPowerOfTwo(50) = 64.
            if(!Mathf.IsPowerOfTwo(width)) {
                width = Mathf.NextPowerOfTwo(width/2);
            }
            if(!Mathf.IsPowerOfTwo(height)) {
                height = Mathf.NextPowerOfTwo(height/2);
            }
        }
        
        int depth = GetSupportedDepth();
        RenderTextureFormat fmt = GetSupportedFormat(truecolor);
        RenderTexture rt = new RenderTexture(width, height, depth, fmt);
        rt.name = name;
        rt.generateMips = useMipMap;
		return rt;
    }
}
