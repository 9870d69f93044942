/*
 * Stand-in for the engine's Matrix4x4: a transform matrix built from position, rotation and scale.
 */
namespace UnityEngine
{
    /// <summary>
    /// A transform matrix kept as 16 row-major floats in one array: TRS builds it, MultiplyPoint3x4
    /// applies it to a point, * composes two and inverse undoes one.
    /// </summary>
    public struct Matrix4x4
    {
        /// <summary>
        /// A default Matrix4x4 holds no array, so reading any entry throws NullReferenceException,
        /// unlike the engine, whose default matrix is all zeros.
        /// </summary>
        private readonly float[] m; // row-major, 16 values

        private Matrix4x4(float[] values) { m = values; }

        public float this[int row, int column] { get { return m[row * 4 + column]; } }

        public static Matrix4x4 identity { get { return new Matrix4x4(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); } }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            var r = new float[16];
            Vector3 c0 = q * new Vector3(s.x, 0, 0), c1 = q * new Vector3(0, s.y, 0), c2 = q * new Vector3(0, 0, s.z);
            r[0] = c0.x; r[1] = c1.x; r[2] = c2.x; r[3] = pos.x;
            r[4] = c0.y; r[5] = c1.y; r[6] = c2.y; r[7] = pos.y;
            r[8] = c0.z; r[9] = c1.z; r[10] = c2.z; r[11] = pos.z;
            r[15] = 1;
            return new Matrix4x4(r);
        }

        public Vector3 MultiplyPoint3x4(Vector3 v)
        {
            return new Vector3(
                m[0] * v.x + m[1] * v.y + m[2] * v.z + m[3],
                m[4] * v.x + m[5] * v.y + m[6] * v.z + m[7],
                m[8] * v.x + m[9] * v.y + m[10] * v.z + m[11]);
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a.m[i * 4 + k] * b.m[k * 4 + j];
            return new Matrix4x4(r);
        }

        /// <summary>The inverse, by Gauss-Jordan elimination; the identity when not invertible.</summary>
        public Matrix4x4 inverse
        {
            get
            {
                var a = (float[])m.Clone();
                var inv = identity.m;
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++) if (System.Math.Abs(a[r * 4 + c]) > System.Math.Abs(a[p * 4 + c])) p = r;
                    if (System.Math.Abs(a[p * 4 + c]) < 1e-12f) return identity;
                    for (int k = 0; k < 4; k++)
                    {
                        float t = a[c * 4 + k]; a[c * 4 + k] = a[p * 4 + k]; a[p * 4 + k] = t;
                        t = inv[c * 4 + k]; inv[c * 4 + k] = inv[p * 4 + k]; inv[p * 4 + k] = t;
                    }
                    float d = a[c * 4 + c];
                    for (int k = 0; k < 4; k++) { a[c * 4 + k] /= d; inv[c * 4 + k] /= d; }
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c) continue;
                        float f = a[r * 4 + c];
                        for (int k = 0; k < 4; k++) { a[r * 4 + k] -= f * a[c * 4 + k]; inv[r * 4 + k] -= f * inv[c * 4 + k]; }
                    }
                }
                return new Matrix4x4(inv);
            }
        }
    }
}
