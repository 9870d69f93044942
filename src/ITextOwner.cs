/*
 * A component that holds the text of its UI element.
 */
public interface ITextOwner
{
    string text { get; set; }
}
