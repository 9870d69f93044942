/*
 * A panel that can be closed by name through UIManager.
 */
public interface IPanelEx
{
    void Hide();
}
