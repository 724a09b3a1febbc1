using System;
using GeneratedCommon.Data;
using InGame;

namespace BrateVo.DotRike.Pages.Dungeon
{
    /// <summary>
    /// What the player chose to do with the item shown in the item operation dialog.
    /// </summary>
    public enum DungeonItemOperationResultType
    {
        Close,
        Use,
        Throw,
        Put,
        Take,
        Swap,
        Decide,
    }

    /// <summary>
    /// One item of the bag or of the floor and what can be done with it. In the Normal mode the
    /// item is the player's to use, throw, put down or swap (isPutting, from the bag) or to use,
    /// throw or pick up (from the floor); in the other modes it is the target another item works
    /// on, and the only choice is to decide on it.
    /// </summary>
    public class DungeonItemOperationDialogModel : BindableBase
    {
        readonly Player _player;
        readonly Func<FieldItemContentModel> _getFootItem;

        public DungeonItemOperationMode Mode { get; private set; }

        public DungeonItem Item { get; private set; }

        /// <summary>
        /// True for an item of the bag, which is put down; false for the item underfoot, which is
        /// picked up.
        /// </summary>
        public bool IsPutting { get; private set; }

        public DungeonItemOperationDialogModel(DungeonItemOperationMode mode, Player player, DungeonItem item)
        {
            Mode = mode;
            _player = player;
            Item = item;
        }

        public DungeonItemOperationDialogModel(Player player, DungeonItem item, bool isPutting, Func<FieldItemContentModel> getFootItem)
        {
            Mode = DungeonItemOperationMode.Normal;
            _player = player;
            Item = item;
            IsPutting = isPutting;
            _getFootItem = getFootItem;
        }

        public string ItemName => Item.DisplayNameWithColor;

        public string Description => Item.Desc;

        public bool IsEquipped => _player.IsEquipItem(Item);

        public bool CanEquip => Item.CanEquip;

        /// <summary>
        /// An item of the bag goes down on an empty cell and is swapped with what lies there
        /// otherwise; the cell is read when asked, not when the dialog opens.
        /// </summary>
        public bool CanPut => IsPutting && _getFootItem() == null;

        public bool CanSwap => IsPutting && _getFootItem() != null;

        public bool CanTake => Mode == DungeonItemOperationMode.Normal && !IsPutting;
    }
}
