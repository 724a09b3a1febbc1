/*
 * Draws four copies of the graphic's mesh, each shifted diagonally by EffectDistance toward one
 * quadrant, and then the original on top. It reuses Shadow's settings and vertex copying. A
 * distance of (1, -1) gives offsets (1, -1), (1, 1), (-1, -1) and (-1, 1).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.UI
{
	/// <summary>
	/// Adds a coloured outline to a UI graphic.
	/// </summary>
	[AddComponentMenu("UI/Effects/OcOutline")]
	public class Outline : Shadow
	{

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			var verts = UIVertexListPool.Get();
			vh.GetUIVertexStream(verts);

			// Room for four shadow copies plus the original.
			var neededCapacity = verts.Count * 5;
			var newVerts = UIVertexListPool.Get();
			if (newVerts.Capacity < neededCapacity)
				newVerts.Capacity = neededCapacity;

			ApplyShadow(verts, newVerts, EffectColor, EffectDistance.x, EffectDistance.y, UseGraphicAlpha);
			ApplyShadow(verts, newVerts, EffectColor, EffectDistance.x, -EffectDistance.y, UseGraphicAlpha);
			ApplyShadow(verts, newVerts, EffectColor, -EffectDistance.x, EffectDistance.y, UseGraphicAlpha);
			ApplyShadow(verts, newVerts, EffectColor, -EffectDistance.x, -EffectDistance.y, UseGraphicAlpha);

			newVerts.AddRange(verts);

			vh.Clear();
			vh.AddUIVertexTriangleStream(newVerts);
			UIVertexListPool.Release(verts);
			UIVertexListPool.Release(newVerts);
		}
	}
}
