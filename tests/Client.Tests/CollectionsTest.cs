/*
 * Checks two helpers. ArrayUtils.FindDiff gives the values found only in its second array as added
 * and those only in its first as removed, and returns false when the arrays match. TreeNode calls
 * its owners' attach and visibility callbacks in a fixed order as the tree changes.
 */
namespace ClientTests;

using System.Collections.Generic;
using Xunit;

public class CollectionsTest
{
    /// <summary>
    /// Each owner writes its add, remove, show and hide callbacks by name into a shared log so the
    /// test can check their order; the parent's child callbacks are left empty.
    /// </summary>
    class Owner : ITreeNodeOwner
    {
        public List<string> log;
        public string name;
        public TreeNode TreeNode { get; }

        public Owner(string name, List<string> log)
        {
            this.name = name;
            this.log = log;
            TreeNode = new TreeNode(this);
        }

        public void OnBeAdded() { log.Add(name + " added"); }
        public void OnBeRemoved() { log.Add(name + " removed"); }
        public void OnAddedChild(ITreeNodeOwner child) { }
        public void OnRemovedChild(ITreeNodeOwner child) { }
        public void OnShow() { log.Add(name + " show"); }
        public void OnHide() { log.Add(name + " hide"); }
    }

    [Fact]
    public void FindDiffListsAddedAndRemoved()
    {
        List<int> add, remove;
        // Both arrays hold 2, so only 3 counts as added and only 1 as removed.
        Assert.True(ArrayUtils.FindDiff(new[] { 1, 2 }, new[] { 2, 3 }, out add, out remove));
        Assert.Equal(new[] { 3 }, add);
        Assert.Equal(new[] { 1 }, remove);
        Assert.False(ArrayUtils.FindDiff(new[] { 1 }, new[] { 1 }, out add, out remove));
    }

    [Fact]
    public void TreeVisibilityFollowsParentAndLocalFlags()
    {
        var log = new List<string>();
        var root = new Owner("root", log);
        var child = new Owner("child", log);
        root.TreeNode.AddChild(child);
        child.TreeNode.LocalVisible = true;
        // The child asks to be visible, but the root has not been made visible yet, so the child
        // stays hidden.
        Assert.False(child.TreeNode.Visible);

        root.TreeNode.DefaultVisible = true;
        root.TreeNode.LocalVisible = true;
        Assert.True(child.TreeNode.Visible);
        // An ancestor cannot become a child: that would close a loop.
        Assert.Throws<System.Exception>(() => child.TreeNode.AddChild(root));
        Assert.Same(root.TreeNode, child.TreeNode.Root);
        root.TreeNode.LocalVisible = false;
        child.TreeNode.RemoveParent();
        // Adding the child logs its add. Showing the root shows the root and then the child.
        // Hiding the root hides the child first, then the root. Detaching logs the child's
        // removal.
        Assert.Equal(new[] { "child added", "root show", "child show", "child hide", "root hide", "child removed" }, log);
        Assert.True(child.TreeNode.IsAlone);
    }
}
