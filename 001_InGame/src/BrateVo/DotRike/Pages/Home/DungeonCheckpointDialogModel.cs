/*
 * Read-only view model for the checkpoint dialog: it looks up the dungeon master once by id to
 * expose its name as the title, and holds the checkpoint whose floor number and start level the
 * dialog shows.
 */
using UniRx;
using BrateVo.DotRike.Game.Children;
using WelneLio;
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Home {
    public class DungeonCheckpointDialogModel : BindableBase {
        public string Title => _dungeonMaster.DungeonName;
        public Checkpoint Checkpoint { get; private set; }

        private DungeonMaster _dungeonMaster;

        public DungeonCheckpointDialogModel(MasterRepository masters, int dungeonMasterId, Checkpoint checkpoint) {
            _dungeonMaster = masters.GetDungeon(dungeonMasterId);
            Checkpoint = checkpoint;
        }
    }
}
