// Stand-in for the Unity engine: Mesh (vertex data and indices kept as given; the topology is not read here), MeshTopology.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Quads = 2,
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Color32[] m_Colors = new Color32[0];
        private Vector2[] m_Uv = new Vector2[0];
        private Vector2[] m_Uv2 = new Vector2[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private int[] m_Indices = new int[0];

        public Mesh()
        {
            name = "";
        }

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set => m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone();
        }

        public Color32[] colors32
        {
            get => (Color32[])m_Colors.Clone();
            set => m_Colors = (Color32[])(value ?? new Color32[0]).Clone();
        }

        public Vector2[] uv
        {
            get => (Vector2[])m_Uv.Clone();
            set => m_Uv = (Vector2[])(value ?? new Vector2[0]).Clone();
        }

        public Vector2[] uv2
        {
            get => (Vector2[])m_Uv2.Clone();
            set => m_Uv2 = (Vector2[])(value ?? new Vector2[0]).Clone();
        }

        public Vector3[] normals
        {
            get => (Vector3[])m_Normals.Clone();
            set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone();
        }

        public Vector4[] tangents
        {
            get => (Vector4[])m_Tangents.Clone();
            set => m_Tangents = (Vector4[])(value ?? new Vector4[0]).Clone();
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Colors = new Color32[0];
            m_Uv = new Vector2[0];
            m_Uv2 = new Vector2[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_Indices = new int[0];
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();

        public void SetColors(List<Color32> inColors) => colors32 = inColors.ToArray();

        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();

        public void SetTangents(List<Vector4> inTangents) => tangents = inTangents.ToArray();

        /// <summary>Channels 0 and 1 (uv, uv2) are kept; the others are not read here.</summary>
        public void SetUVs(int channel, List<Vector4> uvs)
        {
            // Casting each UV to Vector2 drops its z and w, which Unity keeps when SetUVs is given
            // Vector4 values.
            var kept = uvs.Select(v => (Vector2)v).ToArray();
            if (channel == 0)
            {
                m_Uv = kept;
            }
            else if (channel == 1)
            {
                m_Uv2 = kept;
            }
        }

        /// <summary>
        /// The submesh is ignored and no index is checked; Unity keeps one index list per submesh
        /// and rejects indices past the vertex count.
        /// </summary>
        public void SetTriangles(List<int> triangles, int submesh) => m_Indices = triangles.ToArray();

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            m_Indices = (int[])indices.Clone();
        }

        public int[] GetIndices(int submesh) => (int[])m_Indices.Clone();

        /// <summary>The bounds are not kept: nothing here reads them.</summary>
        public void RecalculateBounds()
        {
        }
    }
}
