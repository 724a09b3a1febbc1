using System.Collections;
using BrateVo.DotRike;

namespace InGame {
	/// <summary>
	/// 罠
	/// </summary>
	public class Trap {
		/// <summary>
		/// 罠マスター
		/// </summary>
		private TrapMaster _master;

		/// <summary>
		/// 罠スキル
		/// </summary>
		private SkillBase _skill;

		/// <summary>
		/// 罠マスターのID
		/// </summary>
		public int MasterId { get { return _master.Id; } }

		/// <summary>
		/// 罠の名前
		/// </summary>
		public string Name { get { return _master.Name; } }
		/// <summary>
		/// 罠の説明
		/// </summary>
		public string Desc { get { return _master.Description; } }
		/// <summary>
		/// 罠の発動率
		/// </summary>
		public int FireProbability { get { return _master.FireProbability; } }
		/// <summary>
		/// 罠の発動失敗率
		/// </summary>
		public int FailureProbability { get { return _master.FailureProbability; } }
		/// <summary>
		/// 罠の画像ファイル名
		/// とげ罠・地雷罠・落とし穴・警報罠・発眠罠などは罠毎に画像ファイル名が必ず決まっている
		/// </summary>
		public string ImageName { get { return _master.ImageName; } }
		/// <summary>
		/// とげ罠かどうか
		/// </summary>
		public bool IsSpike { get { return _master.ImageName == "spike"; } }
		/// <summary>
		/// 地雷罠かどうか
		/// </summary>
		public bool IsMine { get { return _master.ImageName == "mine"; } }
		/// <summary>
		/// 落とし穴かどうか
		/// </summary>
		public bool IsPit { get { return _master.ImageName == "pit"; } }
		/// <summary>
		/// 警報罠かどうか
		/// </summary>
		public bool IsAlerm { get { return _master.ImageName == "alerm"; } }
		/// <summary>
		/// 発眠罠かどうか
		/// </summary>
		public bool IsDeepSleep { get { return _master.ImageName == "sleep"; } }
		/// <summary>
		/// 空腹罠かどうか
		/// </summary>
		public bool IsHunger { get { return _master.ImageName == "hunger"; } }
		/// <summary>
		/// 錆罠かどうか
		/// </summary>
		public bool IsRust { get { return _master.ImageName == "rust"; } }
		/// <summary>
		/// カビ罠かどうか
		/// </summary>
		public bool IsMold { get { return _master.ImageName == "mold"; } }
		/// <summary>
		/// 暗黒罠かどうか
		/// </summary>
		public bool IsBlindness { get { return _master.ImageName == "blindness"; } }
		/// <summary>
		/// 足枷罠かどうか
		/// </summary>
		public bool IsShadowbind { get { return _master.ImageName == "shadowbind"; } }
		/// <summary>
		/// フロア移動要求が出ているかどうか
		/// 落とし穴など上下移動の罠に使われる
		/// </summary>
		public bool IsMoveNextFloorRequested { get { return _skill.IsMoveNextFloorRequested; } }

		/// <summary>
		/// 罠を生成する
		/// </summary>
		/// <param name="master">罠マスター</param>
		public Trap(TrapMaster master) {
			_master = master;
			// The skill is built once per trap and reused on every trigger, so per-use state such
			// as IsMoveNextFloorRequested stays on this skill object.
			_skill = SkillFactory.Create(_master.Skill, new SkillOwner(SkillOwnerType.Trap, master.SkillId, null, null, master));
		}

		/// <summary>
		/// 罠を発動する
		/// </summary>
		/// <param name="sender">発動者。通常はプレイヤー</param>
		/// <param name="sys">MainSystem</param>
		/// <returns>罠の発動をするコルーチン</returns>
		public IEnumerator Use(CharacterBase sender, MainSystem sys) {
			// The returned coroutine does nothing until it is run.
			return _skill.Use(sender, sys);
		}
	}
}
