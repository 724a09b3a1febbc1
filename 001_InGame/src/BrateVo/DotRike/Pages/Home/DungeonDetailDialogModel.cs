/*
 * Exposes one dungeon's details for the detail dialog. Name, type, description, floor count and
 * record-group visibility are read live from the dungeon master. Clear count, play count,
 * achievements, item bringing and seal state are captured once in the constructor from the dungeon
 * model and master.
 */
using BrateVo.DotRike.Pages;
using System.Collections.Generic;
using BrateVo.DotRike.Game.Children;
using WelneLio.ComponentModel;

namespace BrateVo.DotRike.Pages.Home
{

    public partial class DungeonDetailDialogModel : WelneLio.ComponentModel.DisposeOnDetachingBindableBase
    {
        private BrateVo.DotRike.DungeonMaster _dungeonMaster;

        public string DungeonName
        {
            get
            {
                return _dungeonMaster.DungeonName;
            }
        }

        public BrateVo.DotRike.DungeonType DungeonType
        {
            get
            {
                return _dungeonMaster.DungeonType;
            }
        }

        public string DungeonDescription
        {
            get
            {
                return _dungeonMaster.Description;
            }
        }

        public int DungeonFloorCount
        {
            get
            {
                return _dungeonMaster.FloorCount;
            }
        }

        /// <summary>
        /// Taken from the dungeon model's achieved count for this dungeon's Id when the model is
        /// built; it is not refreshed later.
        /// </summary>
        public int DungeonClearCount { get; private set; }

        /// <summary>
        /// The same dictionary instance the dungeon master holds; the dialog reads it to draw its
        /// toggles and passes it to the achievement dialog.
        /// </summary>
        public Dictionary<DungeonAchievementType, bool> DungeonAchievement { get; private set; }

        public int DungeonTotalPlayCount { get; private set; }

        public bool DungeonRecordGroupEnabled
        {
            get
            {
                // The record group is shown for every dungeon that is not a puzzle.
                return !_dungeonMaster.IsPuzzle;
            }
        }

        public bool CanBringItem { get; }

        public SealType? Sealed { get; private set; }

        public DungeonDetailDialogModel
        (
        BrateVo.DotRike.Game.Children.DungeonModel dungeonModel,
        BrateVo.DotRike.DungeonMaster dungeonMaster) : base()
        {
            _dungeonMaster = dungeonMaster;
            this.DungeonClearCount = dungeonModel.GetAchievedCount(dungeonMaster.Id);
            this.DungeonAchievement = dungeonMaster.Achievement;
            this.DungeonTotalPlayCount = dungeonModel.GetTotalPlayCount(dungeonMaster.Id);
            this.CanBringItem = dungeonMaster.CanBringItem;
            // May be null; the dialog then hides its sealed-detail button and shows the gold icon.
            this.Sealed = dungeonModel.GetSealed(dungeonMaster);
        }
    }
}
