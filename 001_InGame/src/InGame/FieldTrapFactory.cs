using BrateVo.DotRike;

namespace InGame {
	/// <summary>
	/// マップ上に配置される罠を生成する工場
	/// </summary>
	public static class FieldTrapFactory {
		/// <summary>
		/// 罠を生成して返す
		/// </summary>
		/// <param name="trapMaster">罠マスター</param>
		/// <param name="loc">座標</param>
		/// <returns>生成した罠</returns>
		public static FieldTrap Create(TrapMaster trapMaster, Loc loc) {
			var trap = new Trap(trapMaster);
			// The sprite starts inactive in SSTrap's constructor, so a fresh trap stays invisible
			// until it is discovered.
			var ssTrap = SSTrap.Create(trapMaster, loc.ToPosition());
			return new FieldTrap(trap, loc, ssTrap);
		}

		/// <summary>
		/// 中断セーブデータを復元して罠を生成して返す
		/// </summary>
		/// <param name="data">罠中断データ</param>
		/// <param name="trapMaster">罠マスター</param>
		/// <returns>生成した罠</returns>
		public static FieldTrap Create(TrapInterruptionData data, TrapMaster trapMaster) {
			var trap = Create(trapMaster, Loc.From(data.Loc));
			if (data.IsDiscovered) {
				// Passing false for blindness reveals a saved discovered trap at once, whatever
				// the player's state was at save time.
				trap.OnDiscovered(false);
			}
			return trap;
		}
	}
}
