/*
 * Outlines a UI graphic by drawing offset copies of its mesh in rings around it, with the original
 * vertices appended last so they are drawn over the copies. ModifyMesh reads the vertex stream,
 * measures its bounds with Range and hands everything to CreateGradientOutline. For each of
 * circleCount rings, CreateGradientOutline places a growing number of copies on an ellipse scaled
 * from effectDistance, colouring each copy through ApplyShadow. Copies take the effect colour,
 * optionally tinted across the bounds by a two-colour gradient and optionally with alpha scaled by
 * the source vertex. Each property setter marks the vertices dirty so the mesh is rebuilt with the
 * new value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.UI
{
	/// <summary> グラデーションの縁取りをするためのコンポーネント </summary>
	[AddComponentMenu("UI/Effects/GradientOutline")]
	public class GradientOutline: BaseMeshEffect
	{
		/// <summary> 描画方向 </summary>
		public enum Direction
		{
			/// <summary> 縦に伸ばす </summary>
			Vertical,
			/// <summary> 横に伸ばす </summary>
			Horizontal
		}

		[SerializeField] private Color _effectColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		[SerializeField] private Vector2 _effectDistance = new Vector2(2.0f, -2.0f);
		[SerializeField] private int _circleCount = 1;
		[SerializeField] private int _firstSample = 4;
		[SerializeField] private int _sampleIncrement = 2;
		[SerializeField] private bool _useGraphicAlpha = true;

		[SerializeField] private bool _useGradientColor = false;
		[SerializeField] private Direction _direction;
		[SerializeField] private Color _color1 = Color.white;
		[SerializeField] private Color _color2 = Color.white;

		/// <summary> 縁の太さ。 1を渡すと最もタイトな縁取りになります </summary> 
		public int circleCount
		{
			get { return _circleCount; }
			set
			{
				// Kept at least 1, since CreateGradientOutline divides effectDistance by this
				// value.
				_circleCount = Mathf.Max(value, 1);
				if (graphic != null) graphic.SetVerticesDirty();
			}
		}

		/// <summary> 最初のサンプル数 </summary>
		public int firstSample
		{
			get { return _firstSample; }
			set
			{
				_firstSample = Mathf.Max(value, 2);
				if (graphic != null) graphic.SetVerticesDirty();
			}
		}

		/// <summary> サンプル数の増加量 </summary>
		public int sampleIncrement
		{
			get { return _sampleIncrement; }
			set
			{
				_sampleIncrement = Mathf.Max(value, 1);
				if (graphic != null) graphic.SetVerticesDirty();
			}
		}

		/// <summary> 縁の色 </summary>
		public Color effectColor
		{
			get { return _effectColor; }
			set
			{
				_effectColor = value;
				if (graphic != null) graphic.SetVerticesDirty();
			}
		}

		/// <summary> 縁の移動距離、負の値を入力すると反転します </summary>
		public Vector2 effectDistance
		{
			get
			{
				return _effectDistance;
			}
			set
			{
				// Each axis is clamped to -600..600. An unchanged value returns before marking the
				// mesh dirty.
				if (value.x > 600)
					value.x = 600;
				if (value.x < -600)
					value.x = -600;
				if (value.y > 600)
					value.y = 600;
				if (value.y < -600)
					value.y = -600;

				if (_effectDistance == value)
					return;

				_effectDistance = value;

				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}

		/// <summary> グラフィックのアルファ値を使用するフラグ </summary>
		public bool useGraphicAlpha
		{
			get { return _useGraphicAlpha; }
			set
			{
				_useGraphicAlpha = value;
				if (graphic != null) graphic.SetVerticesDirty();
			}
		}

        /// <summary> Outlineの装飾を加えて描画 </summary>
        /// <param name="verts"> 装飾前のメッシュ情報 </param>
        /// <param name="newVerts"> 装飾後のメッシュの情報 </param>
        /// <param name="range"> メッシュの範囲 </param>
        static void ApplyShadow(List<UIVertex> verts, List<UIVertex> newVerts, Color32 color, float x, float y, Range range, bool useGradientColor, bool useGraphicAlpha, Direction direction, Color32 color1, Color32 color2)
		{
			var count = verts.Count;

			// When both flags are off, every copy takes the effect colour as it is.
			var useGradient = useGradientColor || useGraphicAlpha;

			for (var i = 0; i < count; i++)
			{
				var vert = verts[i];

				var pos = vert.position;
				pos.x += x;
				pos.y += y;
				vert.position = pos;

				if (useGradient)
				{
					var newColor = color;

					// The bounds come from the original mesh, but the position is already offset,
					// so the rate can fall outside 0..1. Color.Lerp clamps it, so copies past an
					// edge get that end's colour.
					if (useGradientColor)
					{
						switch (direction)
						{
							case Direction.Vertical:
								var gradientColor = Color.Lerp(color2, color1, range.GetHeightRate(vert.position.y));
								vert.color = (Color)color * gradientColor;
								break;
							case Direction.Horizontal:
								gradientColor = Color.Lerp(color1, color2, range.GetWidthRate(vert.position.x));
								vert.color = (Color)color * gradientColor;
								break;
						}

						newColor = vert.color;
					}

					if (useGraphicAlpha)
						newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);

					vert.color = newColor;
				}
				else
				{
					vert.color = color;
				}

				newVerts.Add(vert);
			}
		}

		/// <summary> Meshに対して装飾処理を施す </summary>
		public override void ModifyMesh(Mesh mesh)
		{
			if (!IsActive())
				return;

			using (var vh = new VertexHelper(mesh))
			{
				ModifyMesh(vh);
				vh.FillMesh(mesh);
			}
		}

		/// <summary> UIをアウトライン化する </summary>
		/// <param name="vh"> 装飾処理を施す頂点群の情報 </param>
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			var verts = UIVertexListPool.Get();
			vh.GetUIVertexStream(verts);

			if (verts == null || verts.Count == 0)
				return;

			var range = new Range(verts);

			var newVerts = UIVertexListPool.Get();
			CreateGradientOutline(verts, newVerts, range, _firstSample, _circleCount, _sampleIncrement, effectDistance, effectColor, _useGradientColor, _useGraphicAlpha, _direction, _color1, _color2);
			
			// Appended after the copies so the original is drawn on top of the outline.
			newVerts.AddRange(verts);
			UIVertexListPool.Release(verts);

			vh.Clear();
			vh.AddUIVertexTriangleStream(newVerts);
			UIVertexListPool.Release(newVerts);
		}

		/// <summary> グラデーションアウトライン処理を行うUIを作成 </summary>
		/// <param name="verts"> 装飾処理(アウトライン処理)前の頂点群情報 </param>
		/// <param name="newVerts"> 装飾処理(アウトライン処理)を施した後の頂点群情報 </param>
		/// <param name="firstSample"> サンプル数の初期化 </param>
		/// <param name="circleCount"> 縁の太さ。 1を渡すと最もタイトな縁取りになります </param>
		/// <param name="sampleIncrement"> サンプル数の増加量 </param>
		/// <param name="effectDistance"> アウトラインのサイズ </param>
		/// <param name="effectColor"> 縁の色 </param>
		/// <param name="useGradientColor"> グラデーションの色を使用するフラグ </param>
		/// <param name="useGraphicAlpha"> グラフィックのアルファ値を使用するフラグ </param>
		/// <param name="direction"> グラデーションの方向 </param>
		/// <param name="color1"> 1色目 </param>
		/// <param name="color2"> 2色目 </param>
		public static void CreateGradientOutline(List<UIVertex> verts, List<UIVertex> newVerts, Range range, int firstSample, int circleCount, int sampleIncrement, Vector2 effectDistance, Color32 effectColor, bool useGradientColor, bool useGraphicAlpha, Direction direction, Color32 color1, Color32 color2)
		{
			var sample = firstSample;
			
			// The distance is split evenly across the rings: (2, -2) with circleCount 2 gives a
			// step of (1, -1), so ring 1 has radii (1, -1) and ring 2 has radii (2, -2).
			var x = effectDistance.x / circleCount;
			var y = effectDistance.y / circleCount;

			var maxCapacity = CalculateMaxCapacity(verts.Count, firstSample, circleCount, sampleIncrement);
			if (newVerts.Capacity < maxCapacity)
				newVerts.Capacity = maxCapacity;

			for (var i = 1; i <= circleCount; i++)
			{
				var rx = x * i;
				var ry = y * i;

				var radian = (Mathf.PI * 2.0f) / sample;
				// Odd rings start half a step around, so their copies sit between those of even
				// rings. With 4 samples the step is π/2 and ring 1 starts at π/4, on the
				// diagonals.
				var radianOffset = (i % 2) * radian * 0.5f;

				for (var j = 0; j < sample; j++)
				{
					// Each copy is offset by (rx cos θ, ry sin θ); a negative ry only mirrors the
					// ellipse vertically.
					ApplyShadow(verts, newVerts, effectColor, rx * Mathf.Cos(radianOffset), ry * Mathf.Sin(radianOffset), range, useGradientColor, useGraphicAlpha, direction, color1, color2);
					radianOffset += radian;
				}

				sample += sampleIncrement;
			}
		}

		/// <summary>
		/// Counts the original vertices plus one copy of them per sample per ring, matching what
		/// ModifyMesh puts in newVerts. Example: 6 vertices with firstSample 4, sampleIncrement 2
		/// and 2 rings give 6 + 6*4 + 6*6 = 66.
		/// </summary>
		static int CalculateMaxCapacity(int original, int firstSample, int circleCount, int sampleIncrement)
		{
			var count = original;
			var currentSample = firstSample;
			for (var i = 0; i < circleCount; i++)
			{
				count += original * currentSample;
				currentSample += sampleIncrement;
			}
			return count;
		}
	}
}
