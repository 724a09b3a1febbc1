/*
 * Adds a drop shadow to a UI graphic by copying its mesh triangles once, moved by EffectDistance
 * and recoloured with EffectColor, and drawing the original after the copy so it sits on top.
 * Setting any property marks the graphic's vertices dirty, so Unity calls ModifyMesh again. Both
 * vertex lists are borrowed from UIVertexListPool and returned to it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.UI
{
	[AddComponentMenu("UI/Effects/OcShadow")]
	public class Shadow : BaseMeshEffect
	{
		[SerializeField]
		private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		[SerializeField]
		private Vector2 m_EffectDistance = new Vector2(1f, -1f);

		[SerializeField]
		private bool m_UseGraphicAlpha = true;

		private const float kMaxEffectDistance = 600f;

		public Shadow() { }

		public Color EffectColor
		{
			get { return m_EffectColor; }
			set
			{
				m_EffectColor = value;
				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}

		public Vector2 EffectDistance
		{
			get { return m_EffectDistance; }
			set
			{
				// Limits each axis to ±600; values set in the inspector go straight to the field
				// and bypass this clamp.
				value.x = Mathf.Clamp(value.x, -kMaxEffectDistance, kMaxEffectDistance);
				value.y = Mathf.Clamp(value.y, -kMaxEffectDistance, kMaxEffectDistance);
				// Skips the redraw when the clamped value is unchanged.
				if (m_EffectDistance == value) return;
				m_EffectDistance = value;
				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}

		public bool UseGraphicAlpha
		{
			get { return m_UseGraphicAlpha; }
			set
			{
				m_UseGraphicAlpha = value;
				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}

		/// <summary>
		/// Appends one shifted, recoloured copy of every vertex to newVerts and leaves verts
		/// unchanged. With useGraphicAlpha, the shadow's alpha is scaled by each vertex's alpha: a
		/// colour alpha of 200 on a vertex with alpha 128 gives 200 * 128 / 255 = 100.
		/// </summary>
		public static void ApplyShadow(IList<UIVertex> verts, List<UIVertex> newVerts, Color32 color, float x, float y, bool useGraphicAlpha)
		{
			var count = verts.Count;
			for (var i = 0; i < count; i++)
			{
				var vt = verts[i];
				var pos = vt.position;
				pos.x += x;
				pos.y += y;
				vt.position = pos;
				var newColor = color;
				if (useGraphicAlpha)
					newColor.a = (byte)((newColor.a * vt.color.a) / 255);
				vt.color = newColor;
				newVerts.Add(vt);
			}
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			var verts = UIVertexListPool.Get();
			vh.GetUIVertexStream(verts);

			// Room for one shadow copy plus the original.
			var neededCapacity = verts.Count * 2;
			var newVerts = UIVertexListPool.Get();
			if (newVerts.Capacity < neededCapacity)
				newVerts.Capacity = neededCapacity;

			ApplyShadow(verts, newVerts, EffectColor, EffectDistance.x, EffectDistance.y, m_UseGraphicAlpha);

			// Added after the shadow, so the original triangles draw over it.
			newVerts.AddRange(verts);

			vh.Clear();
			vh.AddUIVertexTriangleStream(newVerts);
			UIVertexListPool.Release(verts);
			UIVertexListPool.Release(newVerts);
		}
	}
}
