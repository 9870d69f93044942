/*
 * Stand-in for the engine's MeshFilter: the mesh an object draws. Reading `mesh` gives the filter
 * its own copy of a shared mesh first, as the engine does; `sharedMesh` is the mesh as assigned.
 */

namespace UnityEngine
{
    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Owned;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; m_Owned = false; }
        }

        public Mesh mesh
        {
            get
            {
                if (!m_Owned)
                {
                    m_Mesh = m_Mesh == null ? new Mesh() : Object.Instantiate(m_Mesh);
                    m_Owned = true;
                }
                return m_Mesh;
            }
            set { sharedMesh = value; }
        }

        internal override Component CloneComponent()
        {
            var copy = (MeshFilter)base.CloneComponent();
            copy.m_Owned = false;
            return copy;
        }
    }
}
