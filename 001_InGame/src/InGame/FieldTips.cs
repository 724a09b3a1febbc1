using BrateVo.DotRike;

namespace InGame {
	/// <summary>
	/// マップ上に配置されるTipsクラス
	/// </summary>
	public class FieldTips {
		/// <summary>
		/// Tipsマスター
		/// </summary>
		public TipsMaster TipsMaster { get; private set; }

		/// <summary>
		/// Tipsの座標
		/// </summary>
		public Loc Loc { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="tipsMaster">Tipsマスター</param>
		/// <param name="loc">座標</param>
		public FieldTips(TipsMaster tipsMaster, Loc loc) {
			TipsMaster = tipsMaster;
			Loc = loc;
		}

		/// <summary>
		/// 中断データを返す
		/// </summary>
		public TipsInterruptionData ToInterruptionData() {
			// Only the master ID and location are saved, and loading finds the master again by
			// that ID.
			return new TipsInterruptionData {
				TipsId = TipsMaster.Id,
				Loc = Loc.ToInterruptionData(),
			};
		}
	}
}
