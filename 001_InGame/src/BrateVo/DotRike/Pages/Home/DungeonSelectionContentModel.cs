/*
 * Wraps one dungeon master for a selection-list entry, passing its Id, name, new flag and type
 * straight through from the master. Achievement data and seal state are filled only for
 * non-ranking lists.
 */
using BrateVo.DotRike.Pages;
using System.Collections.Generic;
using BrateVo.DotRike.Game.Children;
using WelneLio.ComponentModel;

namespace BrateVo.DotRike.Pages.Home
{

    public partial class DungeonSelectionContentModel : WelneLio.ComponentModel.DisposeOnDetachingBindableBase
    {
        private BrateVo.DotRike.DungeonMaster _master;

        public BrateVo.DotRike.DungeonMaster Master
        {
            get
            {
                // Kept for the selection dialog, which passes this master to the detail-dialog
                // factory and returns it as the dialog result.
                return _master;
            }
        }

        public int DungeonMasterId
        {
            get
            {
                return Master.Id;
            }
        }

        public string DungeonName
        {
            get
            {
                return Master.DungeonName;
            }
        }

        public Dictionary<DungeonAchievementType, bool> Achievement { get; private set; }

        public bool IsNew
        {
            get
            {
                return Master.IsNew;
            }
        }

        public BrateVo.DotRike.DungeonType DungeonType
        {
            get
            {
                return Master.DungeonType;
            }
        }

        public SealType? Sealed { get; private set; }

        public DungeonSelectionContentModel
        (
        BrateVo.DotRike.Game.Children.DungeonModel dungeonModel,
        BrateVo.DotRike.DungeonMaster master, bool isRanking) : base()
        {
            _master = master;
            // For ranking lists, Achievement and Sealed stay null; DungeonSelectionContent then
            // skips its cleared-icon drawing.
            if (!isRanking)
            {
                this.Achievement = this._master.Achievement;
                // The seal comes from the dungeon model and the achievements from the master, so
                // both reflect state at construction only.
                this.Sealed = dungeonModel.GetSealed(master);
            }
        }
    }
}
