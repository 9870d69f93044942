/*
 * Stand-in for the engine's immediate-mode GL: keeps the matrix stack and the vertices of the
 * primitive being built between Begin and End. Nothing is rasterised here.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GL
    {
        public const int QUADS = 7;

        static readonly Stack<bool> s_Stack = new Stack<bool>();
        static bool s_Ortho;
        static int s_Mode = -1;
        static Vector2 s_TexCoord;
        static readonly List<KeyValuePair<Vector3, Vector2>> s_Vertices = new List<KeyValuePair<Vector3, Vector2>>();

        public static void PushMatrix() { s_Stack.Push(s_Ortho); }

        public static void PopMatrix()
        {
            if (s_Stack.Count == 0)
                Debug.LogError("GL.PopMatrix: matrix stack is empty");
            else
                s_Ortho = s_Stack.Pop();
        }

        /// <summary>Projects (0,0) to the bottom-left and (1,1) to the top-right of the viewport.</summary>
        public static void LoadOrtho() { s_Ortho = true; }

        public static void Begin(int mode)
        {
            s_Mode = mode;
            s_Vertices.Clear();
        }

        public static void TexCoord2(float x, float y) { s_TexCoord = new Vector2(x, y); }

        /// <summary>Adds a vertex, with the last texture coordinate, to the open primitive.</summary>
        public static void Vertex3(float x, float y, float z)
        {
            if (s_Mode >= 0)
                s_Vertices.Add(new KeyValuePair<Vector3, Vector2>(new Vector3(x, y, z), s_TexCoord));
        }

        public static void End()
        {
            s_Mode = -1;
            s_Vertices.Clear();
        }
    }
}
