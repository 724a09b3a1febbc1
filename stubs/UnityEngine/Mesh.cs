// Stand-in for the Unity engine: Mesh (vertex data kept as given), MeshTopology.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5,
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
        private MeshTopology m_Topology = MeshTopology.Triangles;
        private Bounds m_Bounds;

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

        public int[] triangles
        {
            get => m_Topology == MeshTopology.Triangles ? (int[])m_Indices.Clone() : new int[0];
            set
            {
                m_Indices = (int[])(value ?? new int[0]).Clone();
                m_Topology = MeshTopology.Triangles;
            }
        }

        public void Clear() => Clear(true);

        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Colors = new Color32[0];
            m_Uv = new Vector2[0];
            m_Uv2 = new Vector2[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_Indices = new int[0];
            m_Topology = MeshTopology.Triangles;
            m_Bounds = default;
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();

        public void SetColors(List<Color32> inColors) => colors32 = inColors.ToArray();

        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();

        public void SetTangents(List<Vector4> inTangents) => tangents = inTangents.ToArray();

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0)
            {
                uv = uvs.ToArray();
            }
            else if (channel == 1)
            {
                uv2 = uvs.ToArray();
            }
        }

        public void SetUVs(int channel, List<Vector4> uvs) => SetUVs(channel, uvs.Select(v => (Vector2)v).ToList());

        public void SetTriangles(List<int> triangles, int submesh) => this.triangles = triangles.ToArray();

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            m_Indices = (int[])indices.Clone();
            m_Topology = topology;
        }

        public int[] GetIndices(int submesh) => (int[])m_Indices.Clone();

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = default;
                return;
            }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            m_Bounds = b;
        }
    }
}
