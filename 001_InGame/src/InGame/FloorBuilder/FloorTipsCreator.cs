/*
 * Builds a tips object for a fixed map. It converts the tips id read from a Tiled property into a
 * tips master id, looks that master up, and returns a FieldTips at the given location, or null
 * when no master matches.
 */
using BrateVo.DotRike;

namespace InGame.FloorBuilder
{
    /// <summary>
    /// 事前配置ヒントの生成プロセス.
    /// </summary>
    public class FloorTipsCreator
    {
        private readonly MasterGetter _masterGetter;


        /// <param name="masterGetter">マスタ取得用のクラス</param>
        public FloorTipsCreator(MasterGetter masterGetter)
        {
            this._masterGetter = masterGetter;
        }


        /// <param name="tipsIdInTiled">Tiledのプロパティから取得したヒントID</param>
        /// <param name="loc">配置先</param>
        public FieldTips CreateOrNull(int tipsIdInTiled, Loc loc)
        {
            // The Tiled value is not used as a master id directly; HelpIdGetter maps it first.
            var id = HelpIdGetter.ToFixedMapTipsId(tipsIdInTiled);
            var master = _masterGetter.FindTipsMaster(id);
            if (master != null)
            {
                return new FieldTips(master, loc);
            }

            return null;
        }
    }
}
