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
        public DungeonItemRetrievalContentModel[] ContentModels { get; private set; }

        public bool IsEquippedItemCursed { get; private set; }

        public DungeonSalvagedItemDialogModel(IEnumerable<Item> items, Func<Item, bool> isEquipped, bool isEquippedItemCursed)
        {
            ContentModels = items.Select(x => new DungeonItemRetrievalContentModel(x, isEquipped(x))).ToArray();
            IsEquippedItemCursed = isEquippedItemCursed;
        }
    }
}
