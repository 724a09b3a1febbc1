// Stand-in for the Unity engine: UnityEngine.UI Graphic, MaskableGraphic and the mesh types the effects use
// (VertexHelper, UIVertex, BaseMeshEffect). Nothing is drawn or rebuilt: a Graphic keeps its color and material, and
// its CanvasRenderer the color a cross-fade reaches frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Vertices and triangle indices being built for a Graphic.</summary>
    public class VertexHelper : IDisposable
    {
        private readonly List<Vector3> m_Positions = new List<Vector3>();
        private readonly List<Color32> m_Colors = new List<Color32>();
        private readonly List<Vector4> m_Uv0S = new List<Vector4>();
        private readonly List<Vector4> m_Uv1S = new List<Vector4>();
        private readonly List<Vector4> m_Uv2S = new List<Vector4>();
        private readonly List<Vector4> m_Uv3S = new List<Vector4>();
        private readonly List<Vector3> m_Normals = new List<Vector3>();
        private readonly List<Vector4> m_Tangents = new List<Vector4>();
        private readonly List<int> m_Indices = new List<int>();

        public VertexHelper()
        {
        }

        /// <summary>Starts from the mesh's vertices and triangles.</summary>
        public VertexHelper(Mesh m)
        {
            var positions = m.vertices;
            var colors = m.colors32;
            var uv = m.uv;
            var uv2 = m.uv2;
            var normals = m.normals;
            var tangents = m.tangents;
            for (var i = 0; i < positions.Length; i++)
            {
                m_Positions.Add(positions[i]);
                m_Colors.Add(i < colors.Length ? colors[i] : new Color32(255, 255, 255, 255));
                m_Uv0S.Add(i < uv.Length ? (Vector4)uv[i] : Vector4.zero);
                m_Uv1S.Add(i < uv2.Length ? (Vector4)uv2[i] : Vector4.zero);
                m_Uv2S.Add(Vector4.zero);
                m_Uv3S.Add(Vector4.zero);
                m_Normals.Add(i < normals.Length ? normals[i] : Vector3.back);
                m_Tangents.Add(i < tangents.Length ? tangents[i] : new Vector4(1f, 0f, 0f, -1f));
            }
            m_Indices.AddRange(m.GetIndices(0));
        }

        public void Clear()
        {
            m_Positions.Clear();
            m_Colors.Clear();
            m_Uv0S.Clear();
            m_Uv1S.Clear();
            m_Uv2S.Clear();
            m_Uv3S.Clear();
            m_Normals.Clear();
            m_Tangents.Clear();
            m_Indices.Clear();
        }

        public void Dispose() => Clear();

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex.position = m_Positions[i];
            vertex.color = m_Colors[i];
            vertex.uv0 = m_Uv0S[i];
            vertex.uv1 = m_Uv1S[i];
            vertex.uv2 = m_Uv2S[i];
            vertex.uv3 = m_Uv3S[i];
            vertex.normal = m_Normals[i];
            vertex.tangent = m_Tangents[i];
        }

        public void FillMesh(Mesh mesh)
        {
            // No vertex limit is checked here, unlike Unity, whose FillMesh throws an
            // ArgumentException when the helper holds 65000 or more vertices.
            mesh.Clear();
            mesh.SetVertices(m_Positions);
            mesh.SetColors(m_Colors);
            mesh.SetUVs(0, m_Uv0S);
            mesh.SetUVs(1, m_Uv1S);
            mesh.SetNormals(m_Normals);
            mesh.SetTangents(m_Tangents);
            mesh.SetTriangles(m_Indices, 0);
            mesh.RecalculateBounds();
        }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector4 uv2, Vector4 uv3, Vector3 normal, Vector4 tangent)
        {
            m_Positions.Add(position);
            m_Colors.Add(color);
            m_Uv0S.Add(uv0);
            m_Uv1S.Add(uv1);
            m_Uv2S.Add(uv2);
            m_Uv3S.Add(uv3);
            m_Normals.Add(normal);
            m_Tangents.Add(tangent);
        }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) =>
            AddVert(position, color, uv0, Vector4.zero, Vector4.zero, Vector4.zero, Vector3.back, new Vector4(1f, 0f, 0f, -1f));

        public void AddVert(UIVertex v) => AddVert(v.position, v.color, v.uv0, v.uv1, v.uv2, v.uv3, v.normal, v.tangent);

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        /// <summary>Each three vertices of the stream make a triangle.</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            var start = m_Positions.Count;
            for (var i = 0; i < verts.Count; i++)
            {
                AddVert(verts[i]);
                m_Indices.Add(start + i);
            }
        }

        /// <summary>The triangles as a stream: one vertex per index.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (var i in m_Indices)
            {
                var v = new UIVertex();
                PopulateUIVertex(ref v, i);
                stream.Add(v);
            }
        }
    }

    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;
        private static Texture2D s_WhiteTexture;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        public virtual Material material
        {
            get => (object)m_Material != null
                ? m_Material
                : s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" });
            set => m_Material = value;
        }

        public virtual Texture mainTexture => s_WhiteTexture ?? (s_WhiteTexture = Texture2D.whiteTexture);

        /// <summary>Nothing is rebuilt here, so marking the mesh out of date does nothing.</summary>
        public virtual void SetVerticesDirty()
        {
        }

        /// <summary>Nothing is drawn here, so no mesh is ever built and nothing calls this.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) =>
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);

        /// <summary>Fades the renderer's color (not the graphic's) over the duration, frame by frame.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha)
            {
                return;
            }
            var renderer = canvasRenderer;
            var from = renderer.GetColor();
            var to = new Color(useRGB ? targetColor.r : from.r, useRGB ? targetColor.g : from.g, useRGB ? targetColor.b : from.b,
                useAlpha ? targetColor.a : from.a);
            StartTween(renderer, from, to, duration, ignoreTimeScale);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var renderer = canvasRenderer;
            var from = renderer.GetColor();
            StartTween(renderer, from, new Color(from.r, from.g, from.b, alpha), duration, ignoreTimeScale);
        }

        [NonSerialized] private Coroutine m_Tween;

        private void StartTween(CanvasRenderer renderer, Color from, Color to, float duration, bool ignoreTimeScale)
        {
            if (m_Tween != null)
            {
                StopCoroutine(m_Tween);
                m_Tween = null;
            }
            // A disabled Graphic also jumps straight to the end color here. Unity's tween runner
            // jumps only when the object is inactive in the hierarchy, so there a disabled Graphic
            // on an active object still fades.
            if (duration <= 0f || !isActiveAndEnabled)
            {
                renderer.SetColor(to);
                return;
            }
            m_Tween = StartCoroutine(Tween(renderer, from, to, duration, ignoreTimeScale));
        }

        private static IEnumerator Tween(CanvasRenderer renderer, Color from, Color to, float duration, bool ignoreTimeScale)
        {
            var elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                renderer.SetColor(Color.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            renderer.SetColor(to);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        /// <summary>
        /// Always returns the base material unchanged, while Unity's MaskableGraphic swaps in a
        /// stencil material when the graphic is maskable and sits under a Mask.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;
    }

    [ExecuteInEditMode]
    public abstract class BaseMeshEffect : UIBehaviour
    {
        [NonSerialized] private Graphic m_Graphic;

        protected Graphic graphic => m_Graphic ?? (m_Graphic = GetComponent<Graphic>());

        public virtual void ModifyMesh(Mesh mesh)
        {
            using (var vh = new VertexHelper(mesh))
            {
                ModifyMesh(vh);
                vh.FillMesh(mesh);
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;
        public Vector4 uv1;
        public Vector4 uv2;
        public Vector4 uv3;
    }
}
