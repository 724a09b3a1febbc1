/*
 * Detail dialog model that adds one fixed switch, set by its creator, that decides whether the
 * protect button is shown.
 */
using GeneratedCommon.Data;
using BrateVo.DotRike.Game.Children;
using UniRx;

namespace BrateVo.DotRike
{
    public class AdventureResultDetailDialogModel : AdventureResultDetailDialogModelBase
    {
        public bool ProtectButtonEnabled { get; private set; }

        public AdventureResultDetailDialogModel(MasterRepository masters, AdventureResult result, DungeonModel dungeonModel, bool protectButtonEnabled) : base(masters, result, dungeonModel)
        {
            ProtectButtonEnabled = protectButtonEnabled;
        }
    }
}
