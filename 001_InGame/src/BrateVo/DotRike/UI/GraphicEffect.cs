/*
 * Combines the ring outline of GradientOutline with the fill gradient of Gradient in one mesh
 * effect, so a single component can apply both. Settings sit in two serialized structs. ModifyMesh
 * first writes the outline copies into newVerts through GradientOutline.CreateGradientOutline. It
 * then appends the original vertices, tinted by Gradient.CreateGradient when the gradient is
 * enabled and unchanged otherwise, so the fill is drawn over the outline.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.UI
{
    [AddComponentMenu("UI/Effects/GraphicEffect")]
    public class GraphicEffect: BaseMeshEffect
    {
        [System.Serializable]
        struct OutlineParameters
        {
            [SerializeField] public Color EffectColor;
            [SerializeField] public Vector2 EffectDistance;
            [SerializeField] public int CircleCount;
            [SerializeField] public int FirstSample;
            [SerializeField] public int SampleIncrement;
            [SerializeField] public bool UseGraphicAlpha;
            [SerializeField] public bool UseGradientColor;
            [SerializeField] public GradientOutline.Direction Direction;
            [SerializeField] public Color Color1;
            [SerializeField] public Color Color2;
        }

        [System.Serializable]
        struct GradientParameters
        {
            [SerializeField] public bool Enabled;
            [SerializeField] public Gradient.Direction Direction;
            [SerializeField] public Color Color1;
            [SerializeField] public Color Color2;
        }

        /// <summary>
        /// Defaults equal GradientOutline's field defaults. These values reach
        /// CreateGradientOutline as stored, without the clamps that GradientOutline's properties
        /// apply.
        /// </summary>
        [SerializeField] OutlineParameters _outline = new OutlineParameters
        {
            EffectColor = new Color(1.0f, 1.0f, 1.0f, 1.0f),
            EffectDistance = new Vector2(2.0f, -2.0f),
            CircleCount = 1,
            FirstSample = 4,
            SampleIncrement = 2,
            UseGraphicAlpha = true,
            UseGradientColor = false,
            Direction = GradientOutline.Direction.Vertical,
            Color1 = Color.white,
            Color2 = Color.white
        };

        /// <summary>
        /// Disabled by default, which leaves the original vertices uncoloured by the gradient.
        /// </summary>
        [SerializeField] GradientParameters _gradient = new GradientParameters
        {
            Enabled = false,
            Direction = Gradient.Direction.Vertical,
            Color1 = Color.white,
            Color2 = Color.white
        };

        public bool GradientEnabled
        {
            get => _gradient.Enabled;
            set {
                // Marks the mesh dirty only when the flag actually changes.
                if (_gradient.Enabled != value)
                {
                    _gradient.Enabled = value;
                    if (graphic != null) graphic.SetVerticesDirty();
                }
            }
        }

        /// <summary>
        /// Only stores the colours and direction; they show only while GradientEnabled is true.
        /// </summary>
        public void SetGradation(Color color1, Color color2, Gradient.Direction direction = Gradient.Direction.Vertical)
        {
            _gradient.Color1 = color1;
            _gradient.Color2 = color2;
            _gradient.Direction = direction;
            if (graphic != null) graphic.SetVerticesDirty();
        }

        public override void ModifyMesh(Mesh mesh)
        {
            if (!IsActive())
            {
                return;
            }

            using (var vh = new VertexHelper(mesh))
            {
                ModifyMesh(vh);
                vh.FillMesh(mesh);
            }
        }
        
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }

            var verts = UIVertexListPool.Get();
            vh.GetUIVertexStream(verts);
            if (verts == null || verts.Count == 0)
            {
                return;
            }
            var range = new Range(verts);

            var newVerts = UIVertexListPool.Get();

            // Outline copies go in first so they sit beneath the original mesh in the triangle
            // stream.
            GradientOutline.CreateGradientOutline(verts, newVerts, range,
                                                  _outline.FirstSample,
                                                  _outline.CircleCount,
                                                  _outline.SampleIncrement,
                                                  _outline.EffectDistance,
                                                  _outline.EffectColor,
                                                  _outline.UseGradientColor,
                                                  _outline.UseGraphicAlpha,
                                                  _outline.Direction,
                                                  _outline.Color1,
                                                  _outline.Color2);

            if (_gradient.Enabled)
            {
                // Given a non-null target list, CreateGradient multiplies each vertex colour by
                // the lerped gradient colour and appends the result to newVerts, leaving verts
                // unchanged.
                Gradient.CreateGradient(verts, newVerts, range,
                                        _gradient.Direction,
                                        _gradient.Color1,
                                        _gradient.Color2);
            }
            else
            {
                newVerts.AddRange(verts);
            }

            // Released after its vertices have been copied into newVerts.
            UIVertexListPool.Release(verts);

            vh.Clear();
            vh.AddUIVertexTriangleStream(newVerts);
            UIVertexListPool.Release(newVerts);
        }
    }
}
