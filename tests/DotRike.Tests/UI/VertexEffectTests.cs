/*
 * Tests for the project's mesh effects. Quad builds a four-corner VertexHelper, Stream flattens it
 * into a plain triangle list, and Effect<T> attaches the effect to a fresh object that also has an
 * Image. Each test runs ModifyMesh, then reads the stream back in blocks of six vertices, one
 * block per copy of the quad, to check the copies' order, offsets and colours. The last test calls
 * the static GradientOutline.CreateGradientOutline directly, with no component.
 */
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace DotRike.Tests.UI
{
    /// <summary>
    /// The project's mesh effects rewrite a graphic's triangles: shadow and outline add offset copies
    /// in the effect color under the original, the gradients recolor by position.
    /// </summary>
    public class VertexEffectTests
    {
        // A quad from (-50, -20) to (50, 20): two triangles, six stream vertices.
        private static VertexHelper Quad(Color32 color)
        {
            var vh = new VertexHelper();
            vh.AddVert(new Vector3(-50f, -20f), color, Vector2.zero);
            vh.AddVert(new Vector3(-50f, 20f), color, Vector2.up);
            vh.AddVert(new Vector3(50f, 20f), color, Vector2.one);
            vh.AddVert(new Vector3(50f, -20f), color, Vector2.right);
            // Triangles (0,1,2) and (2,3,0) make the stream (-50,-20), (-50,20), (50,20), (50,20),
            // (50,-20), (-50,-20), so stream index 0 is always the bottom-left corner.
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
            return vh;
        }

        private static List<UIVertex> Stream(VertexHelper vh)
        {
            var list = new List<UIVertex>();
            // GetUIVertexStream expands the index list into one entry per triangle corner, so the
            // four added vertices come back as six.
            vh.GetUIVertexStream(list);
            return list;
        }

        private static T Effect<T>() where T : BaseMeshEffect
        {
            // Each effect is built right after Engine.Reset, as the other tests here build their
            // objects.
            Engine.Reset();
            var go = new GameObject("Graphic", typeof(RectTransform));
            // The Image gives the effect a graphic on the same object to work on.
            go.AddComponent<Image>();
            return go.AddComponent<T>();
        }

        [Fact]
        public void ShadowPutsAnOffsetCopyInItsColorUnderTheOriginal()
        {
            var shadow = Effect<Shadow>();
            shadow.EffectDistance = new Vector2(3f, -2f);
            shadow.EffectColor = new Color32(10, 20, 30, 200);
            var vh = Quad(new Color32(255, 255, 255, 128));
            var original = Stream(vh);

            shadow.ModifyMesh(vh);

            var result = Stream(vh);
            // Twelve vertices means one offset copy of the six-vertex stream followed by the
            // unchanged original.
            Assert.Equal(12, result.Count);
            for (var i = 0; i < 6; i++)
            {
                // The first block is the shadow copy; the original block comes after it.
                Assert.Equal(original[i].position + new Vector3(3f, -2f), result[i].position);
                // The effect alpha is scaled by the vertex's alpha: 200 * 128 / 255.
                Assert.Equal(new Color32(10, 20, 30, 100), result[i].color);
                Assert.Equal(original[i].position, result[i + 6].position);
                Assert.Equal(original[i].color, result[i + 6].color);
            }
        }

        [Fact]
        public void ShadowKeepsItsOwnAlphaWithoutGraphicAlphaAndClampsItsDistance()
        {
            var shadow = Effect<Shadow>();
            // With UseGraphicAlpha off, the copy's alpha is not scaled by the vertex's 128, so it
            // stays at 200.
            shadow.UseGraphicAlpha = false;
            shadow.EffectColor = new Color32(0, 0, 0, 200);
            shadow.EffectDistance = new Vector2(1000f, -5f);
            var vh = Quad(new Color32(255, 255, 255, 128));

            shadow.ModifyMesh(vh);

            var copy = Stream(vh)[0];
            Assert.Equal(200, copy.color.a);
            // The x distance of 1000 is clamped to 600 when the mesh is modified, while -5 is
            // within range and kept.
            Assert.Equal(new Vector2(600f, -5f), shadow.EffectDistance);
            // Corner (-50, -20) moved by the clamped (600, -5) lands at (550, -25).
            Assert.Equal(new Vector3(550f, -25f), copy.position);
        }

        [Fact]
        public void OutlinePutsACopyAtEachDiagonalThenTheOriginal()
        {
            var outline = Effect<Outline>();
            outline.EffectDistance = new Vector2(2f, 1f);
            var vh = Quad(new Color32(255, 255, 255, 255));
            var original = Stream(vh);

            outline.ModifyMesh(vh);

            var result = Stream(vh);
            // Thirty vertices are five blocks: the four diagonal copies in the order of offsets
            // below, then the original.
            Assert.Equal(30, result.Count);
            var offsets = new[] { new Vector3(2f, 1f), new Vector3(2f, -1f), new Vector3(-2f, 1f), new Vector3(-2f, -1f), Vector3.zero };
            for (var copy = 0; copy < 5; copy++)
            {
                for (var i = 0; i < 6; i++)
                {
                    Assert.Equal(original[i].position + offsets[copy], result[copy * 6 + i].position);
                }
            }
            // Block 4 (index 24) is the original quad, which keeps its own colour.
            Assert.Equal(original[0].color, result[24].color);
        }

        [Fact]
        public void AnInactiveEffectLeavesTheMeshAlone()
        {
            var outline = Effect<Outline>();
            outline.enabled = false;
            var vh = Quad(new Color32(255, 255, 255, 255));

            outline.ModifyMesh(vh);

            // A disabled effect adds nothing, so the stream stays at six vertices.
            Assert.Equal(6, Stream(vh).Count);
        }

        [Fact]
        public void GradientRunsFromTheSecondColorAtTheBottomToTheFirstAtTheTop()
        {
            var gradient = Effect<BrateVo.DotRike.UI.Gradient>();
            gradient.SetGradation(new Color32(255, 0, 0, 255), new Color32(0, 0, 255, 255));
            var vh = Quad(new Color32(255, 255, 255, 128));

            gradient.ModifyMesh(vh);

            var result = Stream(vh);
            // A gradient only recolours; unlike shadow and outline it adds no vertices.
            Assert.Equal(6, result.Count);
            foreach (var v in result)
            {
                // The vertex's own alpha stays under the gradient.
                var expected = v.position.y > 0f ? new Color32(255, 0, 0, 128) : new Color32(0, 0, 255, 128);
                Assert.Equal(expected, v.color);
            }
        }

        [Fact]
        public void HorizontalGradientRecolorsAMeshFromLeftToRight()
        {
            var gradient = Effect<BrateVo.DotRike.UI.Gradient>();
            gradient.SetGradation(new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255), BrateVo.DotRike.UI.Gradient.Direction.Horizontal);
            var mesh = new Mesh();
            using (var vh = Quad(new Color32(255, 255, 255, 255)))
            {
                vh.FillMesh(mesh);
            }

            // This uses the Mesh overload of ModifyMesh, so the colours are read back from
            // mesh.colors32 rather than from a vertex stream.
            gradient.ModifyMesh(mesh);

            var vertices = mesh.vertices;
            var colors = mesh.colors32;
            Assert.Equal(6, vertices.Length);
            for (var i = 0; i < vertices.Length; i++)
            {
                Assert.Equal(vertices[i].x < 0f ? new Color32(255, 0, 0, 255) : new Color32(0, 255, 0, 255), colors[i]);
            }
        }

        [Fact]
        public void GradientOutlinePlacesRingsOfCopiesAroundTheOriginal()
        {
            var outline = Effect<GradientOutline>();
            outline.effectDistance = new Vector2(4f, 4f);
            // Two rings whose sample count starts at 4 and grows by 2 give 4 copies and then 6.
            outline.circleCount = 2;
            outline.firstSample = 4;
            outline.sampleIncrement = 2;
            outline.effectColor = new Color32(0, 0, 0, 255);
            var vh = Quad(new Color32(255, 255, 255, 255));
            var original = Stream(vh);

            outline.ModifyMesh(vh);

            var result = Stream(vh);
            // Ring 1 has 4 copies, ring 2 has 6, then the original.
            Assert.Equal(6 * (4 + 6 + 1), result.Count);
            for (var copy = 0; copy < 10; copy++)
            {
                var ring = copy < 4 ? 1 : 2;
                var offset = result[copy * 6].position - original[0].position;
                // With effectDistance 4 and two rings, ring 1 lies at radius 2 and ring 2 at
                // radius 4.
                Assert.Equal(2f * ring, offset.magnitude, 3);
                Assert.Equal(new Color32(0, 0, 0, 255), result[copy * 6].color);
            }
            // Ring 1 is turned by half a step (45 degrees), ring 2 starts on the x axis.
            var first = result[0].position - original[0].position;
            Assert.Equal(first.x, first.y, 3);
            var ring2 = result[24].position - original[0].position;
            // Ring 2 starts on the x axis at radius 4, so its first offset is exactly (4, 0).
            Assert.Equal(new Vector3(4f, 0f), ring2);
            // Ten copies of six vertices take indices 0 to 59, so the original quad follows them
            // from index 60 on.
            Assert.Equal(original.Select(v => v.position), result.Skip(60).Select(v => v.position));
        }

        [Fact]
        public void GradientOutlineCanTintItsCopiesByPosition()
        {
            var verts = Stream(Quad(new Color32(255, 255, 255, 255)));
            var copies = new List<UIVertex>();

            GradientOutline.CreateGradientOutline(verts, copies, new BrateVo.DotRike.UI.Range(verts), 2, 1, 1, new Vector2(0f, 0f),
                new Color32(255, 255, 255, 255), true, false, GradientOutline.Direction.Vertical,
                new Color32(255, 0, 0, 255), new Color32(0, 0, 255, 255));

            Assert.Equal(12, copies.Count);
            foreach (var v in copies)
            {
                // With the gradient flag set, the copies are coloured by position, red above y = 0
                // and blue below, in place of the white effect colour.
                Assert.Equal(v.position.y > 0f ? new Color32(255, 0, 0, 255) : new Color32(0, 0, 255, 255), v.color);
            }

            // Without the gradient or the graphic's alpha, the copies take the effect colour.
            copies.Clear();
            GradientOutline.CreateGradientOutline(verts, copies, new BrateVo.DotRike.UI.Range(verts), 2, 1, 1, new Vector2(0f, 0f),
                new Color32(0, 0, 0, 128), false, false, GradientOutline.Direction.Vertical, Color.white, Color.white);
            Assert.All(copies, v => Assert.Equal(new Color32(0, 0, 0, 128), v.color));
        }
    }
}
