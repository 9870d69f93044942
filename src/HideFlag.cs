/*
 * What a shown panel hides, scaled by its hideAlpha (flags): HideOtherPanel fades the panels below
 * it; HideGlobalUI and Other cover the scene, so it need not be drawn.
 */
[System.Flags]
public enum HideFlag
{
    None = 0,
    HideGlobalUI = 1,
    HideOtherPanel = 2,
    Other = 4,
}
