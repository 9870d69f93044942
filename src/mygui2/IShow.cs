/*
 * Something that can be shown and hidden, such as a panel.
 */
namespace mygui2
{
    public interface IShow
    {
        void Show();
        void Hide();
        bool IsShow { get; }
    }
}
