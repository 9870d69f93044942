/*
 * Checks that SortUtils.InsertionSort sorts a list in place and keeps items with equal keys in
 * their input order.
 */
namespace ClientTests;

using System.Collections.Generic;
using Xunit;

public class SortUtilsTest
{
    [Fact]
    public void InsertionSortKeepsEqualItemsInOrder()
    {
        var list = new List<KeyValuePair<int, string>> {
            new KeyValuePair<int, string>(2, "a"), new KeyValuePair<int, string>(1, "b"),
            new KeyValuePair<int, string>(2, "c"), new KeyValuePair<int, string>(1, "d") };
        SortUtils.InsertionSort(list, (x, y) => x.Key.CompareTo(y.Key));
        // The key 1 items b and d come before the key 2 items a and c, and each pair keeps its
        // input order.
        Assert.Equal(new[] { "b", "d", "a", "c" }, list.ConvertAll(x => x.Value).ToArray());
    }
}
