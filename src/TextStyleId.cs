/*
 * Named text styles; TextStyleUtils gives their colours.
 */
public enum TextStyleId
{
    None,
    Title,
    Small_White_Bold,
}
