/*
 * Wraps a SpriteStudio treasure box. The constructor looks up the open and close animation indices
 * once, Create places the object under the shared SpriteStudio view and pushes it behind others,
 * and each OneShot method plays its animation a single time.
 */
using UnityEngine;

namespace InGame {
	/// <summary>
	/// SpriteStudioの宝箱オブジェクトに関するクラス
	/// </summary>
	public class SSTreasureBox : SpriteStudioObject {
		/// <summary>
		/// 開けるアニメーションのインデックス
		/// </summary>
		private int _animationIndexOpen;

		/// <summary>
		/// 閉じるアニメーションのインデックス
		/// </summary>
		private int _animationIndexClose;

		/// <summary>
		/// SSTreasureBoxのインスタンスを返す
		/// </summary>
		/// <param name="gameObject"></param>
		public SSTreasureBox(GameObject gameObject) : base(gameObject) {
			// アニメーションのインデックスを作成
			_animationIndexOpen = Root.IndexGetAnimation("open");
			_animationIndexClose = Root.IndexGetAnimation("close");
		}

		/// <summary>
		/// Spritestudioから呼び出すインスタンス生成メソッド
		/// 宝箱はこのSSTreasureBoxのCreate()メソッドのみで生成する
		/// </summary>
		/// <param name="imageId">宝箱画像ID</param>
		/// <param name="position">座標</param>
		/// <returns>宝箱のSSTreasureBoxのインスタンス</returns>
		public static SSTreasureBox Create(int imageId, Vector3 position) {
			var ss = new SSTreasureBox(Utils.CreateSpriteStudioGameObject(Global.SpriteStudioView, BundlePath.GetTreasureBox(imageId), position));
			ss.BringToBack();
			return ss;
		}

		/// <summary>
		/// アニメーションを再生して、宝箱を開く
		/// </summary>
		public void OneShotOpen() {
			// Returns early so a disposed box is never asked to play; OneShotClose keeps the same
			// guard.
			if (IsDisposed) {
				return;
			}
			// The play call runs even without ASSERT, since only the check inside Assert.IsTrue is
			// compiled out; a failed play only logs.
			Assert.IsTrue(Root.AnimationPlay(_animationIndexOpen, 1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, "", int.MinValue, "", int.MaxValue));
		}

		/// <summary>
		/// アニメーションを再生して、宝箱を閉じる
		/// </summary>
		public void OneShotClose() {
			if (IsDisposed) {
				return;
			}
			Assert.IsTrue(Root.AnimationPlay(_animationIndexClose, 1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, "", int.MinValue, "", int.MaxValue));
		}
	}
}
