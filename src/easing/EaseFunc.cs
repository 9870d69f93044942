/*
 * Shape of every easing function: t is the elapsed time of duration d, and the result runs from b
 * to b+c.
 */
namespace easing {
    public delegate float EaseFunc(float t, float b, float c, float d);
}
