using UnityEngine;

namespace InGame {
	/// <summary>
	/// SpriteStudioの階段オブジェクト
	/// </summary>
	public class SSStairs : SpriteStudioObject {
		/// <summary>
		/// SSStairsのインスタンスを返す
		/// </summary>
		/// <param name="gameObject"></param>
		public SSStairs(GameObject gameObject) : base(gameObject) {
		}

		/// <summary>
		/// Spritestudioから呼び出すインスタンス生成メソッド
		/// 階段はこのSSStairsのCreate()メソッドのみで生成する
		/// </summary>
		/// <param name="position">座標</param>
		public static SSStairs Create(Vector3 position) {
			// The stairs are raised a quarter chip and placed at the character Z threshold so they
			// are layered against characters.
			var offset = new Vector3(0, Config.ActualMapChipSize / 4f, SSCharacter.GetThresholdZ());
			return new SSStairs(Utils.CreateSpriteStudioGameObject(Global.SpriteStudioView, BundlePath.GetStairsInBottomFloor(), position + offset));
		}
	}
}
