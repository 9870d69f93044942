/*
 * Kind of badge a logic puts on a child: red dot, red dot with a number, full, new.
 */
public enum FlagType
{
    RedDot,
    RedDotNumber,
    Full,
    New,
}
