/*
 * Strong easing: the same fifth-power curves as Quint.
 */
namespace easing {
    public class Strong {
        public static float easeIn (float t, float b, float c, float d) {
            // Each method passes its arguments unchanged to Quint, so Strong and Quint give the
            // same value for the same t, b, c and d, and any change to Quint changes Strong as
            // well.
            return Quint.easeIn(t, b, c, d);
        }
        public static float easeOut (float t, float b, float c, float d) {
            return Quint.easeOut(t, b, c, d);
        }
        public static float easeInOut (float t, float b, float c, float d) {
            return Quint.easeInOut(t, b, c, d);
        }
    }
}
