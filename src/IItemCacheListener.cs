/*
 * A component told when the list item it is on goes back to the item pool.
 */
public interface IItemCacheListener
{
    void OnFreeItem();
}
