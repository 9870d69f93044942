/*
 * Easing families, in the row order of EaseUtils' function table.
 */
namespace easing {
    public enum EaseType {
        Linear,
        Back,
        Bounce,
        Circ,
        Cubic,
        Expo,
        Quad,
        Quart,
        Quint,
        Sine,
        Strong
    }
}
