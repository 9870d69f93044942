/*
 * A panel as UIChain sees it: its panel info, depth and show mode, its alphas and hide flags, and
 * its answers to the back key.
 */
public interface IPanel
{
    PanelInfo info { get; }
    int depth { get; set; }
    ShowMode showMode { get; }
    HideFlag hideFlag { get; set; }
    float hideAlpha { get; set; }
    float selfAlpha { get; set; }
    bool ignore_hide_ui { get; set; }
    bool OnPressBack();
}
