/*
 * Back easing curves move past their start or end before settling, mapping t from 0 to d onto b to
 * b+c.
 */
namespace easing {
    public class Back {
        static float s = 1.70158f;
        
        public static float easeIn (float t, float b, float c, float d) {
            var s = Back.s;
            // E.g. t=0.5, c=1, d=1 gives about -0.088, below the start.
            return c*(t/=d)*t*((s+1)*t - s) + b;
        }
        public static float easeOut (float t, float b, float c, float d) {
            var s = Back.s;
            return c*((t=t/d-1)*t*((s+1)*t + s) + 1) + b;
        }
        public static float easeInOut (float t, float b, float c, float d) {
            var s = Back.s;
            // Scaling the local copy of s leaves the shared Back.s unchanged.
            if ((t/=d*0.5f) < 1) return c*0.5f*(t*t*(((s*=(1.525f))+1)*t - s)) + b;
            return c*0.5f*((t-=2)*t*(((s*=(1.525f))+1)*t + s) + 2) + b;
        }
    }
}
