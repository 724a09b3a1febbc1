/*
 * Adds nothing to the base model; the replay detail dialog declares this type as its data context.
 */
using GeneratedCommon.Data;
using BrateVo.DotRike.Game.Children;
using UniRx;

namespace BrateVo.DotRike
{
    public class AdventureResultDetailReplayDialogModel : AdventureResultDetailDialogModelBase
    {
        public AdventureResultDetailReplayDialogModel(MasterRepository masters, AdventureResult result, DungeonModel dungeonModel) : base(masters, result, dungeonModel)
        {
        }
    }
}
