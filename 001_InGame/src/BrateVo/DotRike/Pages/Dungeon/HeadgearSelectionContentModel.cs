/*
 * Holds a headgear item for a selection button, whether it is equipped, and a display name
 * computed once at construction with GetDisplayName(0). No setter is public.
 */
using GeneratedCommon.Data;
using UniRx;
using UO = UnityEngine.Object;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{
    public class HeadgearSelectionContentModel : BindableBase
    {
        public ItemMaster Item { get; private set; }
        public bool IsEquipped { get; private set; }
        public string ItemName { get; private set; }

        public HeadgearSelectionContentModel(ItemMaster item, bool isEquipped)
        {
            Item = item;
            IsEquipped = isEquipped;
            ItemName = item.GetDisplayName(0);
        }
    }
}
