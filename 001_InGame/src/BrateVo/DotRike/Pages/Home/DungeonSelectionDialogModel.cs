/*
 * Builds the list models for a dungeon selection dialog. The constructor keeps only the unlocked
 * items of a dungeon model, sorts them by Order and stores them once as an array in a
 * change-notifying property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GeneratedCommon.Data;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike.Pages.Home
{
    public class DungeonSelectionDialogModel : BindableBase
    {
        private NotifyRecord _value;

        public DungeonSelectionDialogModel(DungeonModel dungeonModel)
        {
            // ToArray runs the query once, so an item unlocked later appears only if ContentModels
            // is assigned again.
            ContentModels = CreateContentModels(dungeonModel).ToArray();
        }
        IEnumerable<DungeonSelectionContentModel> CreateContentModels(DungeonModel dungeonModel)
        {
            return dungeonModel.DungeonItems.Where(x => x.IsUnlocked).OrderBy(x => x.Order).Select(x => new DungeonSelectionContentModel(dungeonModel, x, false));
        }

        public DungeonSelectionContentModel[] ContentModels
        {
            get { return _value.ContentModels; }
            set { SetProperty(ref _value.ContentModels, value, ContentModelsProperty); }
        }
        private static readonly PropertyChangedEventArgs ContentModelsProperty = new PropertyChangedEventArgs("ContentModels");

        private struct NotifyRecord
        {
            public DungeonSelectionContentModel[] ContentModels;
        }
    }
}
