using System;
using System.Collections.Generic;
using System.Linq;
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Dungeon
{
    /// <summary>
    /// The items a finished run brings home, the worn ones marked; when a worn item is cursed the
    /// dialog says so.
    /// </summary>
    public class DungeonSalvagedItemDialogModel : BindableBase
    {
        public DungeonSalvagedItemContentModel[] ContentModels { get; private set; }

        public bool IsEquippedItemCursed { get; private set; }

        public DungeonSalvagedItemDialogModel(IEnumerable<Item> items, Func<Item, bool> isEquipped, bool isEquippedItemCursed)
        {
            ContentModels = items.Select(x => new DungeonSalvagedItemContentModel(x, isEquipped(x))).ToArray();
            IsEquippedItemCursed = isEquippedItemCursed;
        }
    }

    /// <summary>
    /// One row of the salvaged items, fixed once built.
    /// </summary>
    public class DungeonSalvagedItemContentModel
    {
        public Common.Thumbnail.ItemThumbnailContentModel Thumbnail { get; private set; }

        public string DisplayName { get; private set; }

        public DungeonSalvagedItemContentModel(Item item, bool isEquipped)
        {
            Thumbnail = new Common.Thumbnail.ItemThumbnailContentModel(item, isEquipped);
            DisplayName = item.GetDisplayNameWithColor();
        }
    }
}
