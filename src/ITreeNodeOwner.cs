/*
 * An object that owns a TreeNode: it hands out its node and hears when the node is linked,
 * unlinked, shown or hidden.
 */
public interface ITreeNodeOwner
{
    TreeNode TreeNode { get; }

    void OnBeAdded();
    void OnBeRemoved();
    void OnAddedChild(ITreeNodeOwner child);
    void OnRemovedChild(ITreeNodeOwner child);
    void OnShow();
    void OnHide();
}
