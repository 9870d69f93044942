/*
 * Sine easing: progress follows a quarter (or half, for in-out) of a sine wave.
 */
namespace easing {
    using UnityEngine;

    public class Sine {
        public static float easeIn (float t, float b, float c, float d) {
            return -c*Mathf.Cos(t/d*(Mathf.PI*0.5f)) + c + b;
        }
        public static float easeOut (float t, float b, float c, float d) {
            return c*Mathf.Sin(t/d*(Mathf.PI*0.5f)) + b;
        }
        public static float easeInOut (float t, float b, float c, float d) {
            return -c*0.5f*(Mathf.Cos(Mathf.PI*t/d) - 1) + b;
        }
    }
}
