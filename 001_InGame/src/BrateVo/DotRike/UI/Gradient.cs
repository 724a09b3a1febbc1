using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.UI
{
	/// <summary> UIの背景に対してグラデーションをかける処理のクラス </summary>
	[AddComponentMenu("UI/Effects/Gradient")]
	[RequireComponent(typeof(Graphic))]
	public class Gradient: BaseMeshEffect
    {
		/// <summary> グラデーションの方向 </summary>
		public enum Direction
		{
            /// <summary> 縦グラデーション </summary>
			Vertical,
			/// <summary> 横グラデーション </summary>
			Horizontal
		}

		/// <summary>
		/// Color1 is used at the top or right of the mesh, color2 at the bottom or left.
		/// </summary>
		[SerializeField] private Color _color1 = Color.white;
		[SerializeField] private Color _color2 = Color.white;
		[SerializeField] private Direction _direction;

        /// <summary> グラデーションのパラメータをセットする </summary>
        /// <param name="color1"> 1色目 </param>
        /// <param name="color2"> 2色目 </param>
        /// <param name="direction"> グラデーションの方向 </param>
        public void SetGradation(Color color1, Color color2, Direction direction = Direction.Vertical)
        {
            // The graphic is marked dirty here, so the new colours show on the next mesh
            // rebuild.
            _color1 = color1;
            _color2 = color2;
            _direction = direction;
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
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
            // On an empty stream the method returns early and this pooled list is never released.
            List<UIVertex> verts = UIVertexListPool.Get();
            vh.GetUIVertexStream(verts);
            if (verts == null || verts.Count == 0)
            {
                return;
            }
            var range = new Range(verts);

            // Passing null recolours verts in place; no extra vertices are added.
            CreateGradient(verts, null, range, _direction, _color1, _color2);

            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
            UIVertexListPool.Release(verts);
        }

        /// <summary> UIをグラデーションにする </summary>
        /// <param name="verts"> 装飾前のメッシュ情報 </param>
        /// <param name="newVerts"> 装飾後のメッシュ情報(NULLの場合はvertsがre装飾される) </param>
        /// <param name="range"> メッシュの情報 </param>
        /// <param name="direction"> グラデーションの方向 </param>
        /// <param name="color1"> 1色目 </param>
        /// <param name="color2"> 2色目 </param>
        public static void CreateGradient(List<UIVertex> verts, List<UIVertex> newVerts, Range range, Direction direction, Color32 color1, Color32 color2)
		{
			var count = verts.Count;
            if (newVerts != null)
			{
				// Reserves room for the appended vertices up front, so the loop does not grow the
				// list while adding.
				var newCount = newVerts.Count + count;
				if (newVerts.Capacity < newCount)
					newVerts.Capacity = newCount;
			}

			for (var i = 0; i < count; i++)
			{
				var vert = verts[i];

				switch (direction)
				{
					case Direction.Vertical:
						// Vertical lerps from color2 at the bottom to color1 at the top;
						// horizontal goes from color1 on the left to color2 on the right.
						var newColor = Color.Lerp(color2, color1, range.GetHeightRate(vert.position.y));
						// Multiplying keeps the vertex's own tint and alpha under the gradient.
						vert.color = vert.color * newColor;
						break;
					case Direction.Horizontal:
						newColor = Color.Lerp(color1, color2, range.GetWidthRate(vert.position.x));
						vert.color = vert.color * newColor;
						break;
				}
                if (newVerts != null)
				{
					newVerts.Add(vert);
				}
				else
				{
					verts[i] = vert;
				}
			}
		}
	}
}
