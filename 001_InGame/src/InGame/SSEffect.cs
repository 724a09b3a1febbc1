using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InGame {
	/// <summary>
	/// エフェクトを再生するためのクラス
	/// </summary>
	public static class SSEffect {
		/// <summary>
		/// キャラクターに対してのエフェクトの座標を取得する
		/// </summary>
		/// <param name="target">目標となるキャラクター</param>
		/// <param name="isCellPosition">セルの左上から対応していない座標のエフェクトの場合はtrue、対応している場合はfalse</param>
		/// <returns>エフェクトの座標</returns>
		private static Vector3 GetEffectPosition(CharacterBase target, bool isCellPosition = false) {
			// 大きいエフェクトはマップチップの中央にエフェクトを表示させる
			if (target.IsQuad) {
				// Quad characters span more than one cell, so the effect is moved half a map chip
				// right and half a chip down (negative Y) from Position to land on the centre of
				// the quad.
				return target.Position + new Vector3(Config.ActualMapChipSize / 2f, -Config.ActualMapChipSize / 2f);
			}
			// セルの左上から対象していないエフェクトの場合はマス座標そのままを使って中央座標を返す
			// それ以外の場合は左下から対象しているエフェクトなのでActualPositionを使う
			return isCellPosition ? target.Position : target.ActualPosition;
		}

		// ゲームオブジェクト化とプロパティの設定を行う
		public static GameObject GetEffectGameObject(string effectName, Vector3 position) {
			// すべてのエフェクトは共通のパスから読み込む
			var path = string.Format("SpriteStudio/effect_specials/Prefab/effect_{0}", effectName);
			// A missing prefab only logs through Assert.Fail, which does nothing unless ASSERT is
			// defined; Instantiate below then receives null.
			var go = AssetBundleAssetLoader.Load<GameObject>(path);
			if (go == null) {
				Assert.Fail("リソースが見つかりません: {0}", path);
			}
			var go2 = GameObject.Instantiate(go);
			// Every effect is parented to the shared SpriteStudio view and given its scale, so
			// effects line up with characters drawn in the same view.
			go2.transform.SetParent(Global.SpriteStudioView);
			go2.transform.localScale = Utils.GetSpriteStudioScale();
			// Z is forced to 0 here; Effect and SSEffectObject.SetPositionZ override it afterwards
			// when an effect has to sit in front of or behind something.
			go2.transform.position = Utils.SubstituteZ(position, 0f);
			return go2;
		}

		/// <summary>
		/// Effect Prefabから複製したGameObjectを再生し、アニメーションが終わったら削除するコルーチンを返す
		/// すべてのエフェクトは共通のパスから読み込むので、effectNameを指定することで再生するエフェクトを決定する
		/// </summary>
		/// <param name="effectName">エフェクト名</param>
		/// <param name="position">エフェクトの位置</param>
		/// <param name="z">エフェクトのz座標</param>
		/// <returns>エフェクト再生のコルーチン</returns>
		private static IEnumerator Effect(string effectName, Vector3 position, float? z = null) {
			// エフェクト名が空の場合は何もしない
			if (effectName.Length == 0) {
				// An empty name ends the coroutine at once, without loading or creating anything.
				yield break;
			}
			// ゲームオブジェクト化・プロパティ設定
			var go = GetEffectGameObject(effectName, position);

			// ルートの取得・座標補正
			var root = Library_SpriteStudio.Utility.Parts.RootGetChild(go);
			if (z.HasValue) {
				// Only the root is moved to the requested Z; the outer GameObject keeps Z 0.
				root.transform.position = Utils.SubstituteZ(position, z.Value);
			}

			// そのまま再生
			root.AnimationPlay(-1, 1, -1, 0f, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, "", int.MinValue, "", int.MaxValue);

			// 再生が終わるまで待つ
			while (root.AnimationCheckPlay()) {
				// One frame is yielded per loop until playback stops, so callers that wait on this
				// coroutine resume only after the effect is gone.
				yield return null;
			}

			// 削除する
			GameObject.Destroy(go);
		}

		/// <summary>
		/// 煙
		/// </summary>
		public static IEnumerator Smoke(Loc loc) {
			return Smoke(loc.ToPosition());
		}

		/// <summary>
		/// 煙
		/// </summary>
		public static IEnumerator Smoke(Vector3 position) {
			return Effect("smoke", position);
		}

		/// <summary>
		/// 眠り煙
		/// </summary>
		public static IEnumerator SmokeSleep(CharacterBase target) {
			return Effect("smoke_sleep", GetEffectPosition(target));
		}

		/// <summary>
		/// カビ煙
		/// </summary>
		public static IEnumerator SmokeMold(CharacterBase target) {
			return Effect("smoke_mold", GetEffectPosition(target));
		}

		/// <summary>
		/// サビ煙
		/// </summary>
		public static IEnumerator SmokeRust(CharacterBase target) {
			return Effect("smoke_rust", GetEffectPosition(target));
		}

		/// <summary>
		/// サビ煙
		/// </summary>
		public static IEnumerator SmokeRust(Vector3 position) {
			return Effect("smoke_rust", position);
		}

		/// <summary>
		/// 回復キラキラ
		/// </summary>
		public static IEnumerator Heal(CharacterBase target) {
			return Effect("heal", GetEffectPosition(target));
		}

		/// <summary>
		/// 魔法命中
		/// </summary>
		public static IEnumerator HitMagic(Vector3 position) {
			return Effect("hit_magic", position);
		}

		/// <summary>
		/// 壺命中
		/// </summary>
		public static IEnumerator HitPotion(Vector3 position) {
			// The asset name is spelled "hit_portion"; the string must match the prefab name, not
			// the method name.
			return Effect("hit_portion", position);
		}

		/// <summary>
		/// 爆発
		/// </summary>
		private static IEnumerator EffectBlast(Loc loc) {
			return Effect("explosion", loc.ToPosition());
		}

		/// <summary>
		/// 爆風範囲（自分を中心に8方向と自分）の爆発を行う
		/// </summary>
		/// <remarks>
		/// <see cref="Blast"/>参照
		/// </remarks>
		private static IEnumerator[] BlastInternal(Loc src, MainSystem sys) {
			// Wall cells are dropped so no explosion is drawn inside walls; the centre cell is
			// always added last even when it is a wall.
			var neighbors = src.Neighbors().Where(e => !sys.IsWallCell(e)).ToArray();
			var ret = new List<IEnumerator>();
			for (int i = 0; i < neighbors.Length; ++i) {
				// The index is copied into a local, which keeps each EffectBlast call tied to its
				// own cell.
				var index = i;
				ret.Add(EffectBlast(neighbors[index]));
			}
			ret.Add(EffectBlast(src));
			return ret.ToArray();
		}

		/// <summary>
		/// マスから爆発のマスを出して、そこに爆発エフェクトを出す
		/// 非同期処理はあらかじめパラレル化され、すべて終了したら処理が完了する
		/// </summary>
		/// <param name="src">爆発のマス</param>
		/// <param name="sys">MainSystem</param>
		public static IEnumerator Blast(Loc src, MainSystem sys) {
			var xss = BlastInternal(src, sys);
			// BlastInternal always adds the centre cell, so this empty check never ends the
			// coroutine early in practice.
			if (xss.Length == 0) {
				yield break;
			}
			// All cells explode at the same time, and Blast ends only after the slowest of them
			// finishes.
			yield return sys.Parallel(xss);
		}

		/// <summary>
		/// 魔王スラッシュ攻撃
		/// </summary>
		public static IEnumerator MaouSlash(Vector3 position) {
			return Effect("maouslash", position);
		}

		/// <summary>
		/// 重力波
		/// </summary>
		/// <param name="position">重力波の座標</param>
		/// <returns>重力波ゲームオブジェクト</returns>
		public static GameObject GetGravityBallGameObject(Vector3 position) {
			// The caller owns the returned GameObject and must destroy it; nothing here removes
			// it.
			return GetEffectGameObject("gravityball", position);
		}

		/// <summary>
		/// 重力波
		/// </summary>
		/// <param name="position">重力波の座標</param>
		/// <returns>重力波のオブジェクト</returns>
		public static SSEffectObject GetGravityBall(Vector3 position) {
			return new SSEffectObject(GetEffectGameObject("gravityball", position));
		}

		/// <summary>
		/// 魔王ビームチャージ
		/// </summary>
		public static IEnumerator MaoubeamCharge(Vector3 position, float z) {
			// The Z argument lets the beam charge be drawn in front of or behind other sprites,
			// unlike effects left at Z 0.
			return Effect("maoubeam_charge", position, z);
		}

		/// <summary>
		/// 炎
		/// </summary>
		/// <param name="position">炎を出す座標</param>
		/// <returns>炎オブジェクト</returns>
		public static GameObject GetFireGameObject(Vector3 position) {
			return GetEffectGameObject("fire", position);
		}

		/// <summary>
		/// 炎
		/// </summary>
		/// <param name="target">炎を出すキャラクター</param>
		/// <returns>炎オブジェクト</returns>
		public static SSEffectObject GetFire(CharacterBase target) {
			// Fire and ice pass true to use the raw cell Position, since their prefabs are not
			// anchored at the lower left like the others.
			return new SSEffectObject(GetEffectGameObject("fire", GetEffectPosition(target, true)));
		}

		/// <summary>
		/// 氷塊
		/// </summary>
		/// <param name="position">氷塊を出す座標</param>
		/// <returns>氷塊のオブジェクト</returns>
		public static GameObject GetIceballGameObject(Vector3 position) {
			return GetEffectGameObject("iceball", position);
		}

		/// <summary>
		/// 氷塊
		/// </summary>
		/// <param name="target">氷塊を出すキャラクター</param>
		/// <returns>氷塊オブジェクト</returns>
		public static SSEffectObject GetIce(CharacterBase target) {
			return new SSEffectObject(GetEffectGameObject("ice", GetEffectPosition(target, true)));
		}

		/// <summary>
		/// 稲妻
		/// </summary>
		public static IEnumerator Lightning(Vector3 position) {
			return Effect("lightning", position);
		}

		/// <summary>
		/// 稲妻2
		/// </summary>
		public static IEnumerator Lightning2(Vector3 position) {
			return Effect("lightning2", position);
		}

		/// <summary>
		/// 稲妻
		/// </summary>
		/// <param name="position">稲妻を出す座標</param>
		/// <returns>稲妻オブジェクト</returns>
		public static SSEffectObject GetLightning(Vector3 position) {
			return new SSEffectObject(GetEffectGameObject("lightning", position));
		}

		/// <summary>
		/// 稲妻2
		/// </summary>
		/// <param name="position">稲妻2を出す座標</param>
		/// <returns>稲妻2オブジェクト</returns>
		public static SSEffectObject GetLightning2(Vector3 position) {
			return new SSEffectObject(GetEffectGameObject("lightning2", position));
		}

		/// <summary>
		/// マーキング退場
		/// </summary>
		public static IEnumerator Exit(Vector3 position, float z) {
			return Effect("exit", position, z);
		}

		/// <summary>
		/// 退去
		/// </summary>
		/// <param name="position">退去を出す座標</param>
		/// <returns>退去オブジェクト</returns>
		public static SSEffectObject GetRemover(Vector3 position) {
			return new SSEffectObject(GetEffectGameObject("remover", position));
		}

		/// <summary>
		/// 呪い
		/// </summary>
		/// <param name="target">呪い状態にするキャラクター</param>
		/// <returns>呪いオブジェクト</returns>
		public static SSEffectObject GetCurse(CharacterBase target) {
			return new SSEffectObject(GetEffectGameObject("curse", GetEffectPosition(target)));
		}

		/// <summary>
		/// 呪い
		/// </summary>
		public static IEnumerator Curse(CharacterBase target) {
			return Effect("curse", GetEffectPosition(target));
		}

		/// <summary>
		/// 状態回復
		/// </summary>
		/// <param name="target">回復状態にするキャラクター</param>
		/// <returns>回復オブジェクト</returns>
		public static SSEffectObject GetHeal(CharacterBase target) {
			return new SSEffectObject(GetEffectGameObject("heal", GetEffectPosition(target)));
		}

		/// <summary>
		/// 暗闇（薄暗い）
		/// </summary>
		public static IEnumerator Blindness(CharacterBase target) {
			return Effect("blindness", GetEffectPosition(target));
		}

		/// <summary>
		/// ステータス上昇
		/// </summary>
		public static IEnumerator Rise(Vector3 position) {
			return Effect("rise", position);
		}

		/// <summary>
		/// ステータス上昇
		/// </summary>
		public static IEnumerator Rise(CharacterBase target) {
			return Rise(GetEffectPosition(target));
		}

		/// <summary>
		/// ステータス下降
		/// </summary>
		public static IEnumerator Lower(CharacterBase target) {
			return Effect("lower", GetEffectPosition(target));
		}

		/// <summary>
		/// 混乱
		/// </summary>
		public static IEnumerator Confusion(CharacterBase target) {
			return Effect("confusion", GetEffectPosition(target));
		}

		/// <summary>
		/// 禁縛
		/// </summary>
		public static IEnumerator Seal(CharacterBase target) {
			return Effect("seal", GetEffectPosition(target));
		}

		/// <summary>
		/// 毒
		/// </summary>
		public static IEnumerator PersistentPoison(CharacterBase target) {
			using (var effect = new SSEffectObject(GetEffectGameObject("poison", GetEffectPosition(target)))) {
				// Playback speed 1.6 runs the poison animation faster, and the using block
				// destroys the effect even when the coroutine is stopped early.
				effect.Play(-1, 1.6f);
				yield return effect.WaitAnimation();
			}
		}

		/// <summary>
		/// 爆睡
		/// </summary>
		public static IEnumerator DeepSleep(CharacterBase target) {
			return Effect("sleep", GetEffectPosition(target));
		}

		/// <summary>
		/// 時限爆弾
		/// </summary>
		public static IEnumerator TimeBomb(CharacterBase target) {
			return Effect("destruct", GetEffectPosition(target));
		}

		/// <summary>
		/// 変災
		/// </summary>
		public static IEnumerator Adversity(CharacterBase target) {
			return Effect("updown", GetEffectPosition(target));
		}

		/// <summary>
		/// 無敵
		/// </summary>
		public static IEnumerator Invincible(CharacterBase target) {
			return Effect("invincible", GetEffectPosition(target));
		}

		/// <summary>
		/// 敵の結晶
		/// </summary>
		/// <param name="position">結晶の座標</param>
		/// <returns>結晶のオブジェクト</returns>
		public static GameObject GetEnemyCrystalGameObject(Vector3 position) {
			// The asset name is spelled "monstorcrystal" and must stay matched to the prefab.
			return GetEffectGameObject("monstorcrystal", position);
		}

		/// <summary>
		/// 斬撃
		/// </summary>
		/// <param name="position">斬撃を出す座標</param>
		/// <param name="effectType">使用するエフェクトの種類</param>
		/// <returns>斬撃のオブジェクト</returns>
		public static SSEffectObject GetCrystalHardSlash(Vector3 position, int effectType) {
			// Any effectType is clamped to the range 1 to 4; 1 maps to the plain "hardslash" and 3
			// maps to "hardslash3", so out-of-range values fall back to an existing variant.
			var type = Utils.Clamp(effectType, 1, 4);
			return new SSEffectObject(GetEffectGameObject("hardslash" + (type == 1 ? string.Empty : type.ToString()), position));
		}

		/// <summary>
		/// 分断
		/// </summary>
		/// <param name="position">分断を出す座標</param>
		/// <param name="effectType">使用するエフェクトの種類</param>
		/// <returns>分断のオブジェクト</returns>
		public static GameObject GetCrystalWideSlash(Vector3 position, int effectType) {
			// Wide slashes have only three variants, so values are clamped to the range 1 to 3; 0
			// or a negative value gives "wideslash".
			var type = Utils.Clamp(effectType, 1, 3);
			return GetEffectGameObject("wideslash" + (type == 1 ? string.Empty : type.ToString()), position);
		}

		/// <summary>
		/// 入替
		/// </summary>
		/// <param name="position">入替を出す座標</param>
		/// <returns>入替のオブジェクト</returns>
		public static SSEffectObject GetReplacement(Vector3 position) {
			return new SSEffectObject(GetEffectGameObject("replacement", position));
		}

		/// <summary>
		/// 交換
		/// </summary>
		/// <param name="position">交換を出す座標</param>
		/// <returns>交換のオブジェクト</returns>
		public static SSEffectObject GetExchange(Vector3 position) {
			return new SSEffectObject(GetEffectGameObject("exchange", position));
		}

		/// <summary>
		/// 装備封じ
		/// </summary>
		public static IEnumerator Capture(CharacterBase target) {
			return Effect("capture", GetEffectPosition(target));
		}
	}
}
