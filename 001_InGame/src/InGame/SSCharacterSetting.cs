using UnityEngine;

namespace InGame {
	/// <summary>
	/// キャラクターに固有の設定
	/// </summary>
	public struct SSCharacterSetting {
		/// <summary>
		/// 影オブジェクトの拡大倍率
		/// </summary>
		public float ShadowScale { get; private set; }

		/// <summary>
		/// 影オブジェクトの位置のオフセット
		/// </summary>
		public Vector3 ShadowPositionOffset { get; private set; }

		/// <summary>
		/// 停止時の位置のオフセット
		/// </summary>
		public Vector3 StandPositionOffset { get; private set; }

		/// <summary>
		/// 撃破時アニメーションのタイプ
		/// </summary>
		public bool IsQuad { get; private set; }

		/// <summary>
		/// 影オブジェクトのZ軸位置
		/// </summary>
		public float ShadowZ { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="shadowScale">影オブジェクトの拡大倍率</param>
		/// <param name="statusPositionOffset">停止時の位置のオフセット (null は 0)</param>
		/// <param name="isQuad">撃破時アニメーションのタイプ</param>
		/// <param name="shadowPositionOffset">影オブジェクトの位置のオフセット</param>
		/// <param name="shadowZ">影オブジェクトのZ軸位置</param>
		public SSCharacterSetting(float shadowScale, Vector3? statusPositionOffset, bool isQuad, Vector3? shadowPositionOffset = null, float shadowZ = 0.9999f) {
			var standPositionOffset = statusPositionOffset ?? Vector3.zero;
			ShadowScale = shadowScale;
			// With no explicit shadow offset the shadow follows the stand offset, so a character
			// only needs its own shadow offset when the shadow should sit elsewhere.
			ShadowPositionOffset = shadowPositionOffset != null ? shadowPositionOffset.Value : standPositionOffset;
			StandPositionOffset = standPositionOffset;
			IsQuad = isQuad;
			// The default of 0.9999 puts the shadow just under the Z of 1, keeping it behind the
			// character unless a caller overrides it.
			ShadowZ = shadowZ;
		}
	}
}
