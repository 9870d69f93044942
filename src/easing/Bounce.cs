/*
 * Bounce easing: easeOut lands like a dropped ball, with bounces of falling height; easeIn plays
 * it backwards.
 */
namespace easing {
    public class Bounce {
        public static float easeOut (float t, float b, float c, float d) {
            // t/=d turns t into progress from 0 to 1. The first range rises to c at 1/2.75, and
            // each later range dips back to 0.75, 0.9375 and then 0.984375 of c before it reaches
            // c again.
            if ((t/=d) < (1/2.75f)) {
                return c*(7.5625f*t*t) + b;
            } else if (t < (2/2.75f)) {
                return c*(7.5625f*(t-=(1.5f/2.75f))*t + 0.75f) + b;
            } else if (t < (2.5f/2.75f)) {
                return c*(7.5625f*(t-=(2.25f/2.75f))*t + 0.9375f) + b;
            } else {
                return c*(7.5625f*(t-=(2.625f/2.75f))*t + 0.984375f) + b;
            }
        }
        public static float easeIn (float t, float b, float c, float d) {
            // Mirrors easeOut in time and value: at t=0, easeOut(d) gives c, so the result is b.
            return c - easeOut(d-t, 0, c, d) + b;
        }
        public static float easeInOut (float t, float b, float c, float d) {
            // Plays easeIn at double speed over the first half, scaled to c/2, then easeOut over
            // the second half, starting from b+c/2.
            if (t < d*0.5f) return easeIn(t*2, 0, c, d)*0.5f + b;
            return easeOut(t*2 - d, 0, c, d)*0.5f + c*0.5f + b;
        }
    }
}
