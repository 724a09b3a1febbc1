using UnityEngine;
using BrateVo.DotRike;

namespace InGame {
	/// <summary>
	/// SpriteStudioの罠オブジェクトに関するクラス
	/// </summary>
	public class SSTrap : SpriteStudioObject {
		/// <summary>
		/// onアニメーションのインデックス
		/// </summary>
		private int _animationIndexOn;

		/// <summary>
		/// offアニメーションのインデックス
		/// </summary>
		private int _animationIndexOff;

		/// <summary>
		/// SSTrapのインスタンスを返す
		/// </summary>
		/// <param name="gameObject"></param>
		public SSTrap(GameObject gameObject) : base(gameObject) {
			// 罠は初期状態では非表示なので、最初はfalseにしておく
			GameObject.SetActive(false);

			// アニメーションのインデックスを作成
			_animationIndexOn = Root.IndexGetAnimation("on");
			// Either index is -1 when the prefab lacks that animation; Play asserts on -1 only in
			// ASSERT builds.
			_animationIndexOff = Root.IndexGetAnimation("off");
		}

		/// <summary>
		/// Spritestudioから呼び出すインスタンス生成メソッド
		/// 罠はこのSSTrapのCreate()メソッドのみで生成する
		/// </summary>
		/// <param name="trapMaster">罠マスター</param>
		/// <param name="position">座標</param>
		/// <returns>罠のSSTrapのインスタンス</returns>
		public static SSTrap Create(TrapMaster trapMaster, Vector3 position) {
			var ss = new SSTrap(Utils.CreateSpriteStudioGameObject(Global.SpriteStudioView, BundlePath.GetTrap(trapMaster.ImageName), position));
			// Traps are pushed to the back so characters and items on the same cell are drawn over
			// them.
			ss.BringToBack();
			return ss;
		}

		/// <summary>
		/// アニメーションを再生する
		/// </summary>
		/// <param name="index">アニメーションのインデックス</param>
		/// <param name="playTimes">アニメーションを繰り返す回数</param>
		private void Play(int index, int playTimes) {
			Assert.IsTrue(index != -1);
			if (IsDisposed) {
				return;
			}
			// Wrapping the call in Assert means the animation still plays when ASSERT is off,
			// because the assert only logs the result.
			Assert.IsTrue(Root.AnimationPlay(index, playTimes, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, "", int.MinValue, "", int.MaxValue));
		}

		/// <summary>
		/// onアニメーションを再生する
		/// </summary>
		public void PlayOn() {
			// A play count of 0 is passed for "on", while "off" plays once; the library decides
			// what 0 repeats mean.
			Play(_animationIndexOn, 0);
		}

		/// <summary>
		/// offアニメーションを再生する
		/// </summary>
		public void PlayOff() {
			Play(_animationIndexOff, 1);
		}

		/// <summary>
		/// アニメーションを停止する
		/// </summary>
		public void Stop() {
			if (IsDisposed) {
				return;
			}
			Root.AnimationStop();
		}
	}
}
