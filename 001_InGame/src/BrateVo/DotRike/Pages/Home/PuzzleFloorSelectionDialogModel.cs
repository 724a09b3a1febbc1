/*
 * Builds the floor list for one dungeon and moves carried items to the storehouse. The constructor
 * finds the dungeon by id with First, which throws if there is no match. It then creates one
 * content model per floor from 1 to FloorCount.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WelneLio.ComponentModel;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike.Pages.Home
{
    public class PuzzleFloorSelectionDialogModel : GeneratedCommon.Data.BindableBase
    {
        private ItemModel _itemModel;

        public bool ExistsBaggageItems => _itemModel.BaggageItems.Items.Any();

        #region PropertyChangedEventArgs

        static readonly PropertyChangedEventArgs ContentModelsProperty = new PropertyChangedEventArgs("ContentModels");

        #endregion

        private struct NotifyRecord
        {
            public PuzzleFloorSelectionContentModel[] ContentModels;
        }

        private NotifyRecord _value;

        public PuzzleFloorSelectionContentModel[] ContentModels
        {
            get => _value.ContentModels;
            set => SetProperty(ref _value.ContentModels, value, ContentModelsProperty);
        }

        public PuzzleFloorSelectionDialogModel(int dungeonMasterId, DungeonModel dungeonModel, ItemModel itemModel)
        {
            _itemModel = itemModel;
            var dungeon = dungeonModel.DungeonItems.First(x => x.Id == dungeonMasterId);
            var completedFloorNumber = dungeonModel.GetCompletedFloorNumber(dungeonMasterId);

            var list = new List<PuzzleFloorSelectionContentModel>();
            for (int i = 1; i <= dungeon.FloorCount; i++)
            {
                // A floor is locked when it lies beyond the floor after the highest completed one.
                // With 3 floors completed, floors 1 to 4 are open and 5 onward are locked; with 0
                // completed, only floor 1 is open. A FloorCount of 0 gives an empty list.
                var locked = i > completedFloorNumber + 1;
                list.Add(new PuzzleFloorSelectionContentModel(i, locked));
            }
            ContentModels = list.ToArray();
        }

        /// <summary>
        /// Takes the ids into an array first, so the loop does not enumerate BaggageItems while
        /// MoveToStorehouse may change it. Items move one id at a time, and the method returns
        /// false at the first failure; items moved before that stay in the storehouse. With no
        /// baggage it returns true.
        /// </summary>
        public bool MoveAllBaggageItems()
        {
            foreach (var id in _itemModel.BaggageItems.Items.Select(x => x.Id).ToArray())
            {
                if (!_itemModel.MoveToStorehouse(new[] { id }))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
