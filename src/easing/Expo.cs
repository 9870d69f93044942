/*
 * Exponential easing: progress doubles every tenth of the duration; the ends are exact.
 */
namespace easing {
    using UnityEngine;

    public class Expo {
        public static float easeIn (float t, float b, float c, float d) {
            // 2^(10(p-1)) is about 0.001 at p=0, not 0, so t==0 returns b exactly. Progress
            // doubles with each tenth of d.
            return (t == 0) ? b : c*Mathf.Pow(2, 10*(t/d - 1)) + b;
        }
        public static float easeOut (float t, float b, float c, float d) {
            // Likewise 1-2^-10 falls short of 1 at t=d, so the end returns b+c exactly.
            return (t == d) ? b + c : c*(-Mathf.Pow(2, -10*t/d) + 1) + b;
        }
        public static float easeInOut (float t, float b, float c, float d) {
            if (t == 0) return b;
            if (t == d) return b + c;
            if ((t/=d*0.5f) < 1) return c*0.5f*Mathf.Pow(2, 10*(t - 1)) + b;
            // --t decrements before use, so the second half (t from 1 to 2) rises from c/2 to
            // nearly c.
            return c*0.5f*(-Mathf.Pow(2, -10*--t) + 2) + b;
        }
    }
}
