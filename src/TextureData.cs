/*
 * Holds a Color buffer the size of a new ARGB32 texture without mipmaps. Callers can fill it or
 * cut a soft-edged transparent circle into its alpha. The buffer is copied to the texture only
 * when Apply runs, so edits made through Buff, FillColor or ClearCircle do not show on Texture
 * until then. Destroy releases the texture and drops the buffer.
 */
using UnityEngine;

public class TextureData
{
    private Color[]          _arr;
    private int              _width;
    private int              _height;
    private Texture2D        _tex;

    public TextureData( int width, int height )
    {
        _arr = new Color[ width * height ];
        _width = width;
        _height = height;
        _tex = new Texture2D( width, height, TextureFormat.ARGB32, false, false );
    }

    public int Width { get { return _width; } }
    public int Height { get { return _height; } }
    public Color[] Buff { get { return _arr; } }

    public void Destroy()
    {
        _arr = null;
        if( _tex != null )
        {
            GameObject.Destroy( _tex );
            _tex = null;
        }
    }

    public void FillColor( Color c )
    {
        for( int i = 0; i < _arr.Length; ++i )
            _arr[ i ] = c;
    }

    /// <summary>
    /// Alpha inside radius inner becomes 0 and rises linearly to 1 at inner + edge, while Min keeps
    /// any lower alpha already there. Example: inner 10, edge 5, distance 12 gives (12 - 10) / 5 =
    /// 0.4.
    /// </summary>
    public void ClearCircle( int cx, int cy, int inner, int edge )
    {
        int r = inner + edge;
        int x0 = cx - r;
        if( x0 < 0 )
            x0 = 0;
        int x1 = cx + r;
        if( x1 > _width )
            x1 = _width;
        int y0 = cy - r;
        if( y0 < 0 )
            y0 = 0;
        int y1 = cy + r;
        if( y1 > _height )
            y1 = _height;
        // Row-major index of (x0, y0). The box is clamped to the buffer, with exclusive upper
        // bounds, so each row only advances by _width.
        int offset = y0 * _width + x0;
        for( int y = y0; y < y1; ++y )
        {
            int dy = y - cy;
            int k = offset;
            for( int x = x0; x < x1; ++x, ++k )
            {
                int dx = x - cx;
                float dis = FastSqrt.Sqrt( dy * dy + dx * dx );

                if( dis > r )
                    continue;

                float clear = (dis - inner) / edge;
                clear = Mathf.Clamp01( clear );

                Color c = _arr[ k ];
                c.a = Mathf.Min( c.a, clear );
                _arr[ k ] = c;
            }

            offset += _width;
        }
    }

    public void Apply()
    {
        _tex.SetPixels( _arr );
        _tex.Apply( false, false );
    }

    public Texture2D Texture { get { return _tex; } }
}
