/*
 * Builds a prearranged trap at a location from a trap master id through FieldTrapFactory,
 * returning null when no trap master has that id, so callers must handle null.
 */
namespace InGame.FloorBuilder
{
    /// <summary>
    /// 事前配置罠の生成プロセス.
    /// </summary>
    public class FloorTrapCreator
    {
        private readonly MasterGetter _masterGetter;


        /// <param name="masterGetter">マスタ取得用のクラス</param>
        public FloorTrapCreator(MasterGetter masterGetter)
        {
            this._masterGetter = masterGetter;
        }


        /// <param name="masterId">罠マスタのId</param>
        /// <param name="loc">配置先</param>
        public FieldTrap CreateOrNull(int masterId, Loc loc)
        {
            var master = _masterGetter.FindTrapMaster(masterId);
            if (master != null)
            {
                return FieldTrapFactory.Create(master, loc);
            }

            return null;
        }
    }
}
