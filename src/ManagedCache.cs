/*
 * A bounded cache of values by key (bundles by config name): a CachedDictionary that can also be
 * emptied at once.
 */
public class ManagedCache<K, V> : CachedDictionary<K, V>
{
    public ManagedCache(int max)
        : base(max)
    {
    }

    public void Clear()
    {
        _dict.Clear();
        _order.Clear();
    }
}
