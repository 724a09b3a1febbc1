/*
 * Adds nothing to the base; the lap record dialog declares it as its data context.
 */
using GeneratedCommon.Data;
using UniRx;

namespace BrateVo.DotRike
{
    public class AdventureResultLapRecordDialogModel : AdventureResultLapRecordDialogModelBase
    {
        public AdventureResultLapRecordDialogModel(AdventureResult adventureResult) : base(adventureResult)
        {
        }
    }
}
