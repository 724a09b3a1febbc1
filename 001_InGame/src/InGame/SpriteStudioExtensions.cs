/*
 * Adds a coroutine that waits, one frame at a time, while a SpriteStudio root's animation plays.
 */
using System.Collections;

namespace InGame {
	/// <summary>
	/// SpriteStudioの独自メソッドの拡張用Class
	/// </summary>
	public static class SpriteStudioExtensions {
		/// <summary>
		/// アニメーションの終了を検知して処理を待つコルーチン
		/// フレーム数を指定した場合は、その箇所になるまでコルーチンで待つ（停止したらコルーチン終了）
		/// </summary>
		/// <param name="frameCount">位置を調べるフレーム数</param>
		/// <returns>アニメーションのフレームが指定された場所になるまで待つコルーチン</returns>
		public static IEnumerator WaitAnimation(this Script_SpriteStudio_Root root, int frameCount = -1) {
			while(root.AnimationCheckPlay()) {
				// With -1 it waits until playback ends; any other value also stops at that frame,
				// so 10 exits once frame 10 is reached.
				if(frameCount != -1 && root.FrameNoNow >= frameCount) {
					break;
				}
				yield return null;
			}
		}
	}
}
