/*
 * Joins textures left to right into one new ARGB32 strip, as wide as their summed widths and as
 * tall as the tallest, copying pixel rows by index. The list is enumerated twice, so it must yield
 * the same textures in the same order both times.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TextureTools 
{
    public static Texture2D PackTexturesOneLine( IEnumerable<Texture2D> list )
    {
        int total_width = 0;
        int max_height = 0;
        foreach( var tex in list )
        {
            total_width += tex.width;
            if( tex.height > max_height )
                max_height = tex.height;
        }

        var new_tex = new Texture2D( total_width, max_height, TextureFormat.ARGB32, false );
        var cols = new Color32[total_width * max_height];

        int x = 0;
        int step = total_width;
        foreach( var tex in list )
        {
            var src = tex.GetPixels32();
            int byte_idx = x;
            int k = 0;
            // Skips the rest of the strip row. Shorter textures fill only the lowest rows and
            // leave the others as default Color32.
            int step_2 = step - tex.width;
            for( int h = 0; h < tex.height; ++h )
            {
                for( int w = 0; w < tex.width; ++w )
                {
                    cols[ byte_idx++ ] = src[ k++ ];
                }
                byte_idx += step_2;
            }
            x += tex.width;
        }

        new_tex.SetPixels32( cols );
        new_tex.Apply();

        return new_tex; 
    }  
}
