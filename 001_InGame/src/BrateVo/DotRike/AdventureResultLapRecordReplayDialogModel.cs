/*
 * Adds nothing to the base; the replay lap record dialog declares it as its data context.
 */
using GeneratedCommon.Data;
using UniRx;

namespace BrateVo.DotRike
{
    public class AdventureResultLapRecordReplayDialogModel : AdventureResultLapRecordDialogModelBase
    {
        public AdventureResultLapRecordReplayDialogModel(AdventureResult adventureResult) : base(adventureResult)
        {
        }
    }
}
