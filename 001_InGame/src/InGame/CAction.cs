/*
 * Unity coroutine helpers that animate positions, alpha, the camera and arrows over time. Most
 * loops advance elapsed by Time.deltaTime, turn it into a ratio elapsed/duration, and feed that
 * ratio to Utils.Lerp, Mathf.Lerp or UTween.Ease. Several then write the end value once more so
 * the target lands exactly on it. Move(GameObject, Loc, Loc), EaseFade and DeadEnemy yield Run or
 * Lerp as nested coroutines and resume when those finish. CoroutineWrapper starts a routine on
 * MainSystem and exposes IsFinished so callers can poll for completion.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace InGame {
	public static class CAction {
		/// <summary> duration中、action()を毎フレーム呼ぶ </summary>
		public static IEnumerator Run(float duration, Action<float> action) {
			float elapsed = 0;
			// The <= test means action always sees elapsed 0 on the first frame. Unlike Lerp and
			// Ease, it gets no final call with the exact end time.
			while (elapsed <= duration) {
				action(elapsed);
				elapsed += Time.deltaTime;
				yield return null;
			}
		}

		/// <summary> fm→toのマスへ移動し終えるまで待つ </summary>
		public static IEnumerator Move(GameObject target, Loc fm, Loc to) {
			var src = fm.ToPosition();
			var dst = to.ToPosition();
			// Speed is in world units per second, and diagonal steps move faster. A straight
			// distance of 150 at 1125 gives about 0.133 s.
			var speed = fm.IsDiagonal(to) ? 1350f : 1125f;
			var duration = Vector3.Distance(src, dst) / speed;
			yield return Lerp(duration, src, dst, pos => {
				target.transform.position = pos;
			});
			// Sets dst again after the nested Lerp, so the object ends on the destination cell.
			target.transform.position = dst;
		}

		/// <summary> src→dstを移動する </summary>
		public static IEnumerator Move(GameObject obj, float duration, Vector3 src, Vector3 dst) {
			yield return Lerp(duration, src, dst, p => {
				obj.transform.position = p;
			});
		}

		/// <summary> キャラ, 所要時間, dst </summary>
		public static IEnumerator Move(CharacterBase character, float duration, Vector3 dst) {
			var src = character.Position;
			var z = dst.z;
			float elapsed = 0;
			while (elapsed <= duration) {
				var r = elapsed / duration;
				character.Position = Utils.Lerp(src, dst, r, z);
				elapsed += Time.deltaTime;
				yield return null;
			}
			character.Position = dst;
		}

		/// <summary> プレイヤーのみカメラを追従させる </summary>
		public static IEnumerator MoveCharacterWithSyncCamera(CharacterBase target, Loc fm, Loc to, CancellationToken ct = default) {
			var player = target as Player;
			var d = fm.Toward(to);
			target.PlayWalk(d);
			var src = fm.ToPosition();
			var dst = to.ToPosition();
			var z = target.PositionZ;
			var elapsed = 0f;
			// Duration comes from the larger axis difference, so a diagonal step takes as long as
			// a straight one. For dx=100 and dy=100, 100/290 gives about 0.345 s.
			var duration = Mathf.Max(Mathf.Abs(dst.x - src.x), Mathf.Abs(dst.y - src.y)) / 290f;
			// Here elapsed grows before the ratio is taken, and the loop uses <, unlike the other
			// helpers.
			while (elapsed < duration && !ct.IsCancellationRequested) {
				elapsed += Time.deltaTime;
				var r = elapsed / duration;
				target.Position = Utils.Lerp(src, dst, r, z);
				if (player != null) {
					player.SyncCameraPosition();
				}
				yield return null;
			}
			// This also runs after cancellation, so the cell is updated to `to` even if the walk
			// stopped early.
			target.UpdateLoc(to);
			// Restores the z captured before the loop.
			target.SetPositionZ(z);
		}

		/// <summary> プレイヤーのみ使用する </summary>
		public static IEnumerator MoveWithEase(CharacterBase player, float duration, Vector3 pos, EaseType easeType) {
			var src = player.Position;
			// Only x and y are eased, and z stays at pos.z. Nothing snaps to pos after the loop.
			var v = new Vector3(0, 0, pos.z);
			float elapsed = 0;
			while (elapsed <= duration) {
				var r = elapsed / duration;
				v.x = UTween.Ease(easeType, src.x, pos.x, r);
				v.y = UTween.Ease(easeType, src.y, pos.y, r);
				player.Position = v;
				elapsed += Time.deltaTime;
				yield return null;
			}
		}

		public static IEnumerator EaseFade(GameObject obj, EaseType easeType, float fm, float to, float duration) {
			var rd = obj.GetComponent<SpriteRenderer>();
			// Color is a struct, so each change must be assigned back to rd.color to take effect.
			var color = rd.color;
			color.a = fm;
			rd.color = color;
			yield return Run(duration, elapsed => {
				var r = elapsed / duration;
				color.a = UTween.Ease(easeType, fm, to, r);
				rd.color = color;
			});
			color.a = to;
			rd.color = color;
		}

		public static IEnumerator Ease(EaseType easeType, float duration, Vector3 src, Vector3 dst, Action<Vector3> action) {
			// The z of v stays 0 during the loop. Only the final action(dst) carries dst's z.
			var v = Vector3.zero;
			float elapsed = 0;
			while (elapsed <= duration) {
				var r = elapsed / duration;
				v.x = UTween.Ease(easeType, src.x, dst.x, r);
				v.y = UTween.Ease(easeType, src.y, dst.y, r);
				action(v);
				elapsed += Time.deltaTime;
				yield return null;
			}
			action(dst);
		}

		public static IEnumerator Ease(EaseType easeType, float duration, float src, float dst, Action<float> action) {
			float elapsed = 0;
			while (elapsed <= duration) {
				var r = elapsed / duration;
				var c = UTween.Ease(easeType, src, dst, r);
				action(c);
				elapsed += Time.deltaTime;
				yield return null;
			}
			action(dst);
		}

		public static IEnumerator Lerp(float duration, Vector3 src, Vector3 dst, Action<Vector3> action) {
			var v = Vector3.zero;
			float elapsed = 0;
			while (elapsed <= duration) {
				// Passes the previous result's z, which starts at 0 from Vector3.zero.
				v = Utils.Lerp(src, dst, elapsed / duration, v.z);
				action(v);
				elapsed += Time.deltaTime;
				yield return null;
			}
			action(dst);
		}

		public static IEnumerator Lerp(float duration, float fm, float to, Action<float> action, CancellationToken ct = default) {
			float elapsed = 0;
			while (elapsed <= duration) {
				var r = elapsed / duration;
				action(Mathf.Lerp(fm, to, r));
				elapsed += Time.deltaTime;
				yield return null;
			}
			action(to);
		}

		public static IEnumerator DeadEnemy(Enemy targetEnemy) {
			// The shake offsets are multiples of ActualMapChipSize/18.
			var quaterChipSize = Config.ActualMapChipSize / 18;
			var position = targetEnemy.Loc.ToPosition();
			float ox = position.x;
			// These 11 offsets swing left and right with shrinking amplitude, 0.015 s apart, for
			// about 0.165 s. A 0.2 s pause and a 0.24 s fade from alpha 1 to 0 follow.
			foreach (var x in new float[] {1f, 2f, 0f, -2f, 0f, 0.5f, 0f, -0.5f, 0f, 0.25f, 0f}) {
				position.x = ox + x * quaterChipSize;
				targetEnemy.Position = position;
				yield return new WaitForSeconds(0.015f);
			}
			yield return new WaitForSeconds(0.20f);
			yield return Lerp(0.24f, 1f, 0f, a => {
				targetEnemy.SetAlpha(a);
			});
		}

		public static IEnumerator ShootArrow(Vector3 src, Vector3 dst, BrateVo.DotRike.Dir arrowDir, int arrowImageId) {
			var arrow = UnityUtils.Create(BundlePath.GetArrow(arrowImageId), null);
			arrow.transform.position = src;
			arrow.ScaleBy(0.5f);
			arrow.transform.Rotate(UnityUtils.GetArrowImageRotationAngle(arrowDir));
			const float k = 1100f;
			// Flight speed is 1100 units per second, and the arrow is destroyed when the flight
			// ends.
			var duration = Vector3.Distance(src, dst) / k;
			var pos = src;
			float elapsed = 0;
			while (elapsed < duration) {
				elapsed += Time.deltaTime;
				var r = elapsed / duration;
				pos = Utils.Lerp(src, dst, r, pos.z);
				arrow.transform.position = pos;
				yield return null;
			}
			UnityEngine.Object.Destroy(arrow);
		}

		public static IEnumerator QuakeScreen(float duration) {
			var quaterChipSize = Config.ActualMapChipSize / 25;
			// Seven offsets at ActualMapChipSize/25, with diagonal jolts alternating with the
			// centre position.
			float[,] offsets = { { -quaterChipSize, quaterChipSize }, { 0, 0 }, { quaterChipSize, -quaterChipSize }, { 0, 0 }, { quaterChipSize, quaterChipSize }, { 0, 0 }, { -quaterChipSize, -quaterChipSize } };
			float elapsed = 0;
			var mainCamera = Camera.main;
			var transform = mainCamera.transform;
			var src = transform.position;
			while (elapsed < duration) {
				for (int i = 0; i < offsets.GetLength(0); ++i) {
					// The check sits inside the cycle, so the shake can stop mid-cycle. elapsed
					// grows by deltaTime, not by the 0.016 s wait.
					if (elapsed >= duration) {
						break;
					}
					transform.position = new Vector3(src.x + offsets[i, 0], src.y + offsets[i, 1], src.z);
					yield return new WaitForSeconds(0.016f);
					elapsed += Time.deltaTime;
				}
			}
			// Puts the camera back at the position it had before the shake.
			transform.position = src;
		}

		public static IEnumerator Warp(CharacterBase target) {
			float elapsed = 0;
			var srcPosition = target.Position;
			var duration = 0.5f;
			while (elapsed <= duration) {
				var r = elapsed / duration;
				var srcY = srcPosition.y;
				// The target rises one view height with cubic ease-in, and z is forced to 0.
				var warpToY = srcY + Config.ViewHeight;
				var y = UTween.Ease(EaseType.InCubic, srcY, warpToY, r);

				target.Position = new Vector3(srcPosition.x, y, 0.0f);
				elapsed += Time.deltaTime;
				yield return null;
			}
		}
	}

	public class CoroutineWrapper {
		public bool IsFinished { get; private set; }

		public CoroutineWrapper(IEnumerator g, MainSystem sys) {
			// The wrapped routine starts as soon as the constructor runs.
			sys.StartCoroutine(Run(g));
		}

		IEnumerator Run(IEnumerator g) {
			yield return g;
			// Set only after g has fully run, and read through IsFinished.
			this.IsFinished = true;
		}

		public static IEnumerator DoCallWaitForSeconds(float seconds, System.Action act) {
			// act runs once, after the delay.
			yield return new WaitForSeconds(seconds);
			act.Invoke();
		}
	}
}
