/*
 * Easing directions, in the column order of EaseUtils' function table.
 */
namespace easing {
    public enum InOutType {
        In,
        Out,
        InOut
    }
}
