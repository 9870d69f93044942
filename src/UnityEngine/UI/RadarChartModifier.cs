/*
 * Reshapes an Image into a radar chart: SetValues turns one value per axis into a rim point inside
 * the rect, spaced evenly around the centre. ModifyVertices then replaces the image mesh with one
 * wedge per edge, mapping the same normalized points into both the rect and the sprite UVs so the
 * texture follows the shape. SetValues must run before the first rebuild.
 */
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Image))]
    public class RadarChartModifier : BaseVertexEffect
    {
        float[] _values;
        Vector2[] _rates;
        Color _color_inner;
        Color _color_outer;

        public RadarChartModifier()
        {
            _color_inner = Color.white;
            _color_outer = Color.white;
        }

        /// <summary>
        /// Point i lies at angle start_angle + i*2π/n and at radius value*0.5 of the rect, with sin
        /// on x and cos on y, so angle 0 points up and the angle grows clockwise. With 4 axes,
        /// start 0 and value 1 on axis 1 the point is (1, 0.5), the middle of the right edge.
        /// Clamp01 keeps points inside the rect.
        /// </summary>
        public void SetValues(float[] arr, float start_angle)
        {
            _values = arr;

            var num = arr.Length;
            var step = Mathf.PI * 2 / num;
            _rates = new Vector2[num];
            for(int i = 0; i < num; ++i)
            {
                var angle = step * i + start_angle;
                var dis = arr[i] * 0.5f;
                var x = Mathf.Clamp01(0.5f + Mathf.Sin(angle) * dis);
                var y = Mathf.Clamp01(0.5f + Mathf.Cos(angle) * dis);
                _rates[i].Set(x, y);
            }
            graphic.SetVerticesDirty();
        }

        public void SetColors(Color color_inner, Color color_outer)
        {
            _color_inner = color_inner;
            _color_outer = color_outer;
            graphic.SetVerticesDirty();
        }

        public override int order { get { return 0; } }

        /// <summary>
        /// Each edge from point i to the next (wrapping to 0) emits four vertices: the two rim
        /// points coloured by their values, then the centre twice, so each group of four closes as
        /// a triangle.
        /// </summary>
        public override void ModifyVertices(VertexBuff vbo)
        {
            if (!enabled) return;
            vbo.Clear();

            var img = graphic as Image;
            if (img == null) return;
            var spt = img.overrideSprite;
            if (spt == null) return;

            var rt = transform as RectTransform;
            var rc_dst = rt.rect;
            var pt_center = rc_dst.center;
            var rc = Sprites.DataUtility.GetOuterUV(spt);
            var rc_src = Rect.MinMaxRect(rc.x, rc.y, rc.z, rc.w);
            var pt_uv_center = rc_src.center;
            var num = _rates.Length;

            UIVertex vert = UIVertex.simpleVert;
            for (int i = 0; i < num; ++i)
            {
                var j = (i + 1) % num;
                var r1 = _rates[i];
                var r2 = _rates[j];
                var c1 = _values[i];
                var c2 = _values[j];

                vert.position = Lerp(rc_dst, r1);
                vert.uv0 = Lerp(rc_src, r1);
                vert.color = Color.Lerp(_color_inner, _color_outer, c1);
                vbo.Add(ref vert);
                vert.position = Lerp(rc_dst, r2);
                vert.uv0 = Lerp(rc_src, r2);
                vert.color = Color.Lerp(_color_inner, _color_outer, c2);
                vbo.Add(ref vert);

                vert.color = _color_inner;
                vert.position = pt_center;
                vert.uv0 = pt_uv_center;
                vbo.Add(ref vert);
                vbo.Add(ref vert);
            }
        }

        /// <summary>
        /// Maps a normalized 0..1 rate into the rect, e.g. rate (0.5, 0.5) gives the rect's centre.
        /// </summary>
        static Vector2 Lerp(Rect rc, Vector2 rate)
        {
            var x = rc.xMin + rc.width * rate.x;
            var y = rc.yMin + rc.height * rate.y;
            return new Vector2(x, y);
        }
    }
}
