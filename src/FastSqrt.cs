/*
 * Approximates a square root by reading a float's IEEE 754 bits as an int and halving the
 * exponent, trading accuracy for speed.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class FastSqrt
{
    //高效版：
    [StructLayout(LayoutKind.Explicit)]
    private struct FloatIntUnion
    {
        [FieldOffset(0)]
        public float f;

        [FieldOffset(0)]
        public int tmp;
    }
    
    public static float Sqrt(float z)
    {
        // Zero returns early and exactly, without going through the bit arithmetic.
        if (z == 0f)
            return 0f;

        FloatIntUnion u;
        u.tmp = 0;
        u.f = z;
        // For z = 4 the bits 0x40800000 become 0x40000000, then 0x20000000, then 0x40000000, which
        // is exactly 2.
        u.tmp -= 1 << 23; /* Subtract 2^m.                            */
        u.tmp >>= 1; /* Divide by 2.                             */
        u.tmp += 1 << 29; /* Add ((b + 1) / 2) * 2^m.                 */
        return u.f;
    }
}
