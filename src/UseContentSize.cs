/*
 * How UIState sizes its rect: None leaves it to the layout, Size keeps the size that was set,
 * Both fits the content in width and height, Tmp marks a temporary object kept out of the layout.
 */
public enum UseContentSize
{
    None,
    Size,
    Both,
    Tmp,
}
