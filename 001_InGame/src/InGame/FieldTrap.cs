using System;
using UnityEngine;
using BrateVo.DotRike;

namespace InGame {
	/// <summary>
	/// マップ上に配置される罠
	/// </summary>
	public class FieldTrap : IDisposable, ILocatable {
		/// <summary>
		/// SpriteStudioの罠オブジェクトへの参照
		/// </summary>
		private SSTrap _ssTrap;

		/// <summary>
		/// 罠
		/// </summary>
		public Trap Trap { get; private set; }

		/// <summary>
		/// 罠名
		/// </summary>
		public string Name { get { return Trap.Name; } }

		/// <summary>
		/// 罠の説明
		/// </summary>
		public string Desc { get { return Trap.Desc; } }

		/// <summary>
		/// 座標
		/// </summary>
		public Loc Loc { get; private set; }

		/// <summary>
		/// とげ罠かどうか
		/// </summary>
		public bool IsSpike { get { return Trap.IsSpike; } }

		/// <summary>
		/// 地雷罠かどうか
		/// </summary>
		public bool IsMine { get { return Trap.IsMine; } }

		/// <summary>
		/// 落とし穴かどうか
		/// </summary>
		public bool IsPit { get { return Trap.IsPit; } }

		/// <summary>
		/// 警報罠かどうか
		/// </summary>
		public bool IsAlerm { get { return Trap.IsAlerm; } }

		/// <summary>
		/// 爆睡罠かどうか
		/// </summary>
		public bool IsDeepSleep { get { return Trap.IsDeepSleep; } }

		/// <summary>
		/// 空腹罠かどうか
		/// </summary>
		public bool IsHunger { get { return Trap.IsHunger; } }

		/// <summary>
		/// 錆罠かどうか
		/// </summary>
		public bool IsRust { get { return Trap.IsRust; } }

		/// <summary>
		/// カビ罠かどうか
		/// </summary>
		public bool IsMold { get { return Trap.IsMold; } }

		/// <summary>
		/// 暗黒罠かどうか
		/// </summary>
		public bool IsBlindness { get { return Trap.IsBlindness; } }

		/// <summary>
		/// 足枷罠かどうか
		/// </summary>
		public bool IsShadowbind { get { return Trap.IsShadowbind; } }

		/// <summary>
		/// 広いオブジェクトかを返す
		/// 罠では常にfalseを返す
		/// </summary>
		public bool IsQuad { get { return false; } }

		/// <summary>
		/// プレイヤーから見えているかどうか
		/// </summary>
		public bool IsDiscovered { get; private set; }

		/// <summary>
		/// 罠が作動した最後のターン数
		/// </summary>
		public int? LastFiredTurn { get; set; }

		/// <summary>
		/// 可視性の取得と設定
		/// 罠が見えているかどうかを示す
		/// </summary>
		public bool Visible {
			get {
				return _ssTrap.Visible;
			}
			set {
				// Nothing happens when the value is unchanged, so setting the same visibility
				// again does not restart the animation.
				if (_ssTrap.Visible != value) {
					// 罠の可視性を変更する
					_ssTrap.Visible = value;
					if (_ssTrap.Visible) {
						// とげ罠と落とし穴の場合「off（作動していない状態）」を表示させる
						if (IsSpike || IsPit) {
							// Spike and pit traps show their resting "off" frame when revealed;
							// all other traps loop "on".
							_ssTrap.PlayOff();
						} else {
							_ssTrap.PlayOn();
						}
					} else {
						// Stopping the animation when hidden keeps an unseen trap from animating.
						_ssTrap.Stop();
					}
				}
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="trap">マスター情報を持った罠</param>
		/// <param name="loc">座標</param>
		/// <param name="ssTrap">SpriteStudioの罠オブジェクトへの参照</param>
		public FieldTrap(Trap trap, Loc loc, SSTrap ssTrap) {
			Trap = trap;
			Loc = loc;
			_ssTrap = ssTrap;
		}

		/// <summary>
		/// 中断データを返す
		/// </summary>
		public TrapInterruptionData ToInterruptionData() {
			return new TrapInterruptionData {
				TrapId = Trap.MasterId,
				Loc = Loc.ToInterruptionData(),
				IsDiscovered = IsDiscovered,
			};
		}

		/// <summary>
		/// 罠を破棄する
		/// </summary>
		public void Dispose() {
			_ssTrap.Dispose();
		}

		/// <summary>
		/// 罠を発見する
		/// プレイヤーが盲目中の場合は罠を表示しない
		/// </summary>
		/// <param name="isPlayerBlind">プレイヤーが盲目中かどうか</param>
		public void OnDiscovered(bool isPlayerBlind) {
			// The trap counts as discovered even when the player is blind, so ResetVisible can
			// show it later.
			IsDiscovered = true;
			if (!isPlayerBlind) {
				Visible = true;
			}
		}

		/// <summary>
		/// 罠を発見していない状態に初期化する
		/// </summary>
		public void ResetDiscovered() {
			IsDiscovered = false;
			Visible = false;
		}

		/// <summary>
		/// 罠の表示状態を初期化する
		/// </summary>
		public void ResetVisible() {
			// Hidden traps stay hidden, so an undiscovered trap cannot be shown through this call.
			Visible = IsDiscovered;
		}

		/// <summary>
		/// 罠のonアニメーションを再生する
		/// </summary>
		public void PlayOn() {
			_ssTrap.PlayOn();
		}

		/// <summary>
		/// 罠のoffアニメーションを再生する
		/// </summary>
		public void PlayOff() {
			_ssTrap.PlayOff();
		}
	}
}
