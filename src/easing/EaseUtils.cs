/*
 * Maps an ease family and direction to an easing function and turns elapsed time into an eased
 * progress rate.
 */
namespace easing {
    using UnityEngine;
    
    public static class EaseUtils {
        /// <summary>
        /// Rows follow EaseType order and columns follow In, Out, InOut. Out-of-range enum values
        /// throw IndexOutOfRangeException.
        /// </summary>
        private static EaseFunc[,] func_arr = new EaseFunc[,] {
            { Linear.easeIn, Linear.easeOut, Linear.easeInOut },
            { Back.easeIn, Back.easeOut, Back.easeInOut },
            { Bounce.easeIn, Bounce.easeOut, Bounce.easeInOut },
            { Circ.easeIn, Circ.easeOut, Circ.easeInOut },
            { Cubic.easeIn, Cubic.easeOut, Cubic.easeInOut },
            { Expo.easeIn, Expo.easeOut, Expo.easeInOut },
            { Quad.easeIn, Quad.easeOut, Quad.easeInOut },
            { Quart.easeIn, Quart.easeOut, Quart.easeInOut },
            { Quint.easeIn, Quint.easeOut, Quint.easeInOut },
            { Sine.easeIn, Sine.easeOut, Sine.easeInOut },
            { Strong.easeIn, Strong.easeOut, Strong.easeInOut }
        };

        public static EaseFunc GetEaseFunc(EaseType type1, InOutType type2) {
            return func_arr[(int)type1, (int)type2];
        }

        /// <summary>
        /// Time is clamped to 0..1 and passed as t with b=0, c=1, d=1, e.g. 0.5 of 2 gives 0.25
        /// before easing. A duration of 0 or less returns 1 at once.
        /// </summary>
        public static float GetRate(float time_pass, float duration, EaseFunc func) {
            if(duration <= 0)
                return 1;
            
            float rate = Mathf.Clamp01(time_pass / duration);
            if(func != null)
                rate = func(rate, 0, 1, 1);
            return rate;
        }
    }
}
