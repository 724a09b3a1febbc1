using UnityEngine;

namespace InGame {
	/// <summary>
	/// 直線の始点と終点の座標を持つクラス
	/// </summary>
	public struct Line {
		/// <summary>
		/// 線分の始点座標
		/// </summary>
		public Vector3 Start { get; private set; }

		/// <summary>
		/// 線分の終点座標
		/// </summary>
		public Vector3 End { get; private set; }

		public Line(Vector3 start, Vector3 end) : this() {
			Start = start;
			End = end;
		}
	}
}
