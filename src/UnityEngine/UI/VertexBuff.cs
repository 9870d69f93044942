/*
 * The vertices of a UI graphic's mesh, as the project's vertex effects modify them.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexBuff
    {
        readonly List<UIVertex> _verts = new List<UIVertex>();

        public int Count { get { return _verts.Count; } }

        public UIVertex this[int i] { get { return _verts[i]; } }

        public void Add(ref UIVertex v)
        {
            _verts.Add(v);
        }

        public void Clear()
        {
            _verts.Clear();
        }
    }
}
