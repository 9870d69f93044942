/*
 * Links owners into a tree and works out each node's visibility from its own LocalVisible and its
 * parent's result, or from DefaultVisible at a root. Changing links or flags recomputes visibility
 * down the subtree and tells owners through OnShow and OnHide. Add and remove calls notify both
 * sides, and a node belongs to one parent at a time.
 */
using System;
using System.Collections.Generic;

public class TreeNode
{
    ITreeNodeOwner _owner;
    TreeNode _parent;
    List<TreeNode> _children;
    bool _default_visible;
    bool _local_visible;
    bool _visible;

    public TreeNode( ITreeNodeOwner owner )
    {
        _owner = owner;
    }

    public void AddChild( ITreeNodeOwner owner )
    {
        AddChild( owner.TreeNode );
    }

    /// <summary>
    /// Detaches the node from any current parent first, which fires that parent's removal
    /// callbacks. It then notifies the child before the new parent and recomputes visibility.
    /// Adding a node that is already a child moves it to the end of the list. Adding this node or
    /// one of its ancestors throws, as that would close a loop.
    /// </summary>
    public void AddChild( TreeNode node )
    {
        for( TreeNode p = this; p != null; p = p._parent )
            if( p == node )
                throw new Exception( "node == this or an ancestor of this" );

        if( _children == null )
            _children = new List<TreeNode>();

        node.RemoveParent();

        node._parent = this;
        _children.Add( node );
        node._owner.OnBeAdded();
        _owner.OnAddedChild( node._owner );

        node.UpdateVisible();
    }

    public void RemoveChild( ITreeNodeOwner owner )
    {
        RemoveChild( owner.TreeNode );
    }

    /// <summary>
    /// Ignored unless node is a direct child. After removal, the node's visibility falls back to
    /// its own DefaultVisible and LocalVisible.
    /// </summary>
    public void RemoveChild(TreeNode node)
    {
        if( node._parent == this )
        {
            node._parent = null;
            _children.Remove( node );
            node._owner.OnBeRemoved();
            _owner.OnRemovedChild( node._owner );

            node.UpdateVisible();
        }
    }

    public void RemoveParent()
    {
        if( _parent != null )
        {
            _parent.RemoveChild( this );
        }
    }

    /// <summary>
    /// Starts false, so a new node stays hidden until LocalVisible is set true.
    /// </summary>
    public bool LocalVisible 
    { 
        get 
        { 
            return _local_visible; 
        }
        set
        {
            if( _local_visible != value )
            {
                _local_visible = value;
                UpdateVisible();
            }
        }
    }

    public bool DefaultVisible 
    { 
        get 
        {
            return _default_visible; 
        }
        set
        {
            if( _default_visible != value )
            {
                _default_visible = value;
                UpdateVisible();
            }
        }
    }

    public bool Visible { get { return _visible; } }

    void UpdateVisible()
    {
        // Example: a child with LocalVisible true under a hidden parent is hidden, and a root
        // needs both DefaultVisible and LocalVisible to be visible.
        bool visible = ( _parent != null ? _parent._visible : _default_visible ) && _local_visible;
        if( visible != _visible )
        {
            _visible = visible;
            // Callbacks run only on a change. OnShow fires before the children update and OnHide
            // fires after, so parents show first and hide last.
            if( _visible )
            {
                _owner.OnShow();
            }

            if( _children != null )
            {
                foreach( TreeNode node in _children )
                    node.UpdateVisible();
            }

            if( !_visible )
            {
                _owner.OnHide();
            }
        }
    }

    public List<TreeNode> Children { get { return _children; } }
    public TreeNode Parent { get { return _parent; } }
    public ITreeNodeOwner ParentOwner { get { return _parent != null ? _parent._owner : null; } }

    public TreeNode Root
    {
        get
        {
            TreeNode node = this;
            while( node._parent != null )
                node = node._parent;
            return node;
        }
    }

    public ITreeNodeOwner RootOwner
    {
        get
        {
            return Root._owner;
        }
    }

    public ITreeNodeOwner Owner { get { return _owner; } }

    public bool IsAlone { get { return _parent == null && ( _children == null || _children.Count == 0 ); } }

    public List<ITreeNodeOwner> GetAllOwner()
    {
        List<ITreeNodeOwner> list = new List<ITreeNodeOwner>();
        ForeachOwner( this, x => list.Add( x ) );
        return list;
    }

    /// <summary>
    /// Breadth-first from node itself; each child list is read when its node is dequeued.
    /// </summary>
    public static void ForeachOwner( TreeNode node, Action<ITreeNodeOwner> callback )
    {
        Queue<TreeNode> queue = new Queue<TreeNode>();
        queue.Enqueue( node );
        while( queue.Count > 0 )
        {
            node = queue.Dequeue();
            callback.Invoke( node._owner );

            if( node._children != null )
            {
                foreach( TreeNode x in node._children )
                    queue.Enqueue( x );
            }
        }
    }
}
