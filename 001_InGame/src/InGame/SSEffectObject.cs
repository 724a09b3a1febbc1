using System;
using System.Collections;
using UnityEngine;

namespace InGame {
	/// <summary>
	/// エフェクトのGameObjectとそのルートへの参照を保持する
	/// </summary>
	public class SSEffectObject : IDisposable {
		/// <summary>
		/// エフェクトのGameObject
		/// </summary>
		private GameObject _gameObject;

		/// <summary>
		/// エフェクトのGameObjectのルート
		/// </summary>
		private Script_SpriteStudio_Root _root;

		/// <summary>
		/// エフェクトのGameObjectとそのルートのラッパークラスのコンストラクタ
		/// エフェクトオブジェクトは、Dispose()で破棄する
		/// </summary>
		/// <param name="gameObject">GameObject。使い終わったエフェクトオブジェクトは、なるべくDispose()で破棄する</param>
		public SSEffectObject(GameObject gameObject) {
			_gameObject = gameObject;
			// The root is looked up once, so later calls assume the effect's hierarchy is not
			// rebuilt.
			_root = Library_SpriteStudio.Utility.Parts.RootGetChild(gameObject);
		}

		/// <summary>
		/// エフェクトを破棄する
		/// </summary>
		public void Dispose() {
			// ゲームオブジェクトを削除
			GameObject.Destroy(_gameObject);
		}

		/// <summary>
		/// エフェクトを再生する
		/// </summary>
		/// <param name="no">再生インデックス</param>
		/// <param name="speed">再生スピード</param>
		public void Play(int no = -1, float speed = 0f) {
			// The default speed of 0 is passed straight to the library, the same value Effect uses
			// for normal playback.
			_root.AnimationPlay(no, 1, -1, speed, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, "", int.MinValue, "", int.MaxValue);
		}

		/// <summary>
		/// 透明度を設定する
		/// </summary>
		/// <param name="a">透明度</param>
		public void SetAlpha(float a) {
			_root.RateOpacity = a;
		}

		/// <summary>
		/// スケール倍率を設定する
		/// </summary>
		/// <param name="scale">スケール倍率</param>
		public void SetScale(float scale) {
			var scale2 = _gameObject.transform.localScale;
			// Only X and Y are multiplied and the result builds on the current scale, so calling
			// SetScale(2) twice gives four times the size.
			_gameObject.transform.localScale = new Vector3(scale2.x * scale, scale2.y * scale, scale2.z);
		}

		/// <summary>
		/// Z軸位置を設定する
		/// </summary>
		/// <param name="z">Z軸位置</param>
		public void SetPositionZ(float z) {
			_root.transform.position = Utils.SubstituteZ(_root.transform.position, z);
		}

		/// <summary>
		/// XY座標に指定したベクトルを代入する。Z軸は現在のものを使用する
		/// </summary>
		/// <param name="position"></param>
		public void SetPositionXY(Vector3 position) {
			var z = _root.transform.position.z;
			_root.transform.position = new Vector3(position.x, position.y, z);
		}

		/// <summary>
		/// フレーム数を指定してアニメーションが停止するまでコルーチンで待つ（停止したらコルーチン終了）
		/// </summary>
		/// <param name="frameCount">アニメーションのフレーム数</param>
		/// <returns>アニメーションのフレームが指定された場所になるまで待つ</returns>
		public IEnumerator WaitAnimation(int frameCount = -1) {
			while (_root.AnimationCheckPlay()) {
				// A frameCount of -1 waits until playback stops; otherwise the wait also ends once
				// the current frame reaches frameCount, for example 10 ends on frame 10.
				if (frameCount != -1 && _root.FrameNoNow >= frameCount) {
					break;
				}
				yield return null;
			}
		}
	}
}
