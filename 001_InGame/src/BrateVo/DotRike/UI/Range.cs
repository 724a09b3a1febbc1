using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.UI
{
	/// <summary> メッシュの範囲にアクセスするためのクラス </summary>
	public struct Range
	{
		/// <summary>
		/// Axis-aligned bounds of the vertex positions, used to turn a coordinate into a 0..1 rate.
		/// </summary>
		float _minX, _minY, _maxX, _maxY;
		float _width, _height;

        /// <summary> メッシュの範囲情報を格納しているリスト内全ての頂点を比較してメッシュの範囲を決定する </summary>
        /// <param name="verts"> 格納してるメッシュ情報、点情報全て格納 </param>
        public Range(List<UIVertex> verts)
		{
            // 最小値の初期値としてFloatの最大値を入れる
            _minX = float.MaxValue;
			_minY = float.MaxValue;
            // 最大値の初期値としてFloatの最小値を入れる
            _maxX = float.MinValue;
			_maxY = float.MinValue;

            // vertsに格納されている数で繰り返している
			for (var i = 0; i < verts.Count; i++)
			{
                // 格納されている頂点座標を取得
				var pos = verts[i].position;
				var x = pos.x;
				var y = pos.y;

                // 最小値より取得した値が小さかったら、最小値を書き換える
                if (_minX > x)
                {
                    _minX = x;
                }
				if (_minY > y)
				{
					_minY = y;
				}

				// 最大値より取得した値が大きかったら、最大値を書き換える
				if (_maxX < x)
				{
					_maxX = x;
				}
				if (_maxY < y)
				{
					_maxY = y;
				}
			}

			// For a single vertex, or a flat mesh along one axis, width or height is 0 and the
			// rates below divide by zero.
			_width = _maxX - _minX;
			_height = _maxY - _minY;
		}

        /// <summary> xからみた場合の幅をfloatで返す </summary>
        /// <param name="x"> UIVertex型から取れるxだからfloatに,必ずしもUIの横の長さではない </param>
        /// <returns> サイズ差を返す </returns>
        public float GetWidthRate(float x)
		{
			// For example, with bounds -50..50, x = 0 gives 0.5.
			return (x - _minX) / _width;
		}

        /// <summary> yから見た場合の高さをfloatで返す </summary>
        /// <param name="y"> UIVertex型から取れるyだからfloatに、必ずしもUIの高さではない </param>
        /// <returns> サイズ差を返す </returns>
        public float GetHeightRate(float y)
		{
			return (y - _minY) / _height;
		}
	}
}
