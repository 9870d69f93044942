/*
 * How a target reacts to a skill's hit.
 */
namespace BuildDefine
{
    public enum WoundType
    {
        Body,
    }
}
