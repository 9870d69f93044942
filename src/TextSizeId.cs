/*
 * Size preset of a Text (its private m_SizeId); Default keeps the Text's own font size.
 */
public enum TextSizeId
{
    Default,
}
