/*
 * Effects a panel plays when it shows and hides (flags).
 */
[System.Flags]
public enum ShowEffect
{
    None = 0,
    Alpha = 1,
    Slide = 2,
    GirlTipPanel = 4,
}
