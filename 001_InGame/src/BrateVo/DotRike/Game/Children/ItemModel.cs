/*
 * Keeps the player's home holdings in the shared save data and mirrors them into observable
 * inventories and amounts that the screens read. The public methods that change holdings edit
 * Data, call _game.Save, then republish, most of them through Refresh, which attaches the masters
 * to every stored item and pushes bag, storehouse, equipment, headgear, gold and medals. The
 * equipment getters search the published bag, so they reflect Data only as of the last Refresh.
 * Receive, NewItem and AddToBaggage are internal helpers for gifts, products and the shop; they
 * neither save nor refresh, so their callers do both afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

namespace BrateVo.DotRike.Game.Children
{
    /// <summary>
    /// The items, gold and medals the player has at home: the bag taken into dungeons, the
    /// storehouse, the equipped weapon and shield, and the headgear each character wears.
    /// </summary>
    public class ItemModel
    {
        readonly GameModel _game;
        /// <summary>
        /// Emits the new CanAcquisitionBread value after AddBread; no other method here pushes to
        /// it.
        /// </summary>
        readonly Subject<bool> _canAcquisitionBreadChanged = new Subject<bool>();

        public Inventory<Item> BaggageItems { get; private set; }

        public Inventory<Item> StorehouseItems { get; private set; }

        public Inventory<int?> EquippedItemIds { get; private set; }

        public Inventory<EquippedHeadgear> EquippedHeadgears { get; private set; }

        public InventoryItem<int> Gold { get; private set; }

        public InventoryItem<int> Medal { get; private set; }

        /// <summary>
        /// The mirrors start from null lists and zero amounts until the first Refresh fills them
        /// from Data.
        /// </summary>
        internal ItemModel(GameModel game)
        {
            _game = game;
            BaggageItems = new Inventory<Item>(null);
            StorehouseItems = new Inventory<Item>(null);
            EquippedItemIds = new Inventory<int?>(null);
            EquippedHeadgears = new Inventory<EquippedHeadgear>(null);
            Gold = new InventoryItem<int>(0);
            Medal = new InventoryItem<int>(0);
        }

        MasterRepository Masters => _game.Masters;

        SyncResult Data => _game.Data;

        public Item EquippedWeapon => GetEquipped(ItemCategoryType.Weapon);

        public Item EquippedShield => GetEquipped(ItemCategoryType.Shield);

        public ProductMaster ExtendStorehouseCapacityProductMaster => Masters.HomeSettingMaster.ExtendStorehouseCapacityProductMaster;

        /// <summary>
        /// Chosen by the saved IsStorehouseExtended flag, which OnProductPurchased sets; masters
        /// giving 50 and 100 mean 50 before the extension purchase and 100 after it.
        /// </summary>
        public int StorehouseCapacity => Data.IsStorehouseExtended
            ? Masters.HomeSettingMaster.ExtendedStorehouseCapacity
            : Masters.HomeSettingMaster.StorehouseCapacity;

        /// <summary>
        /// False once extended, and also when the masters offer no extension product.
        /// </summary>
        public bool CanExtendStorehouse => !Data.IsStorehouseExtended && ExtendStorehouseCapacityProductMaster != null;

        /// <summary>
        /// The fairy gives bread once a day.
        /// </summary>
        public bool CanAcquisitionBread => Masters.DungeonSettingMaster.BreadItemMaster != null
            && (Data.LastBreadDate == null || Data.LastBreadDate.Value.ToLocalTime().Date != DateTimeOffset.Now.Date);

        public IObservable<bool> CanAcquisitionBreadChanged => _canAcquisitionBreadChanged;

        public void AddGold(int value)
        {
            // Clamped at zero, so a debit larger than the balance empties it: 30 gold with
            // AddGold(-50) leaves 0. The mirror is set directly rather than through Refresh.
            Data.Gold = Math.Max(0, Data.Gold + value);
            _game.Save();
            Gold.Set(Data.Gold);
        }

        public void AddMedal(int value)
        {
            // Same zero clamp as AddGold; ProductModel pays medal prices through this with a
            // negative value after checking the balance.
            Data.Medal = Math.Max(0, Data.Medal + value);
            _game.Save();
            Medal.Set(Data.Medal);
        }

        public void AddBread(int characterMasterId)
        {
            var bread = Masters.DungeonSettingMaster.BreadItemMaster;
            // The bread goes into the bag with value 0 and a fresh id from NewItem.
            Data.BaggageItems.Add(NewItem(bread, 0));
            // Stamping now makes CanAcquisitionBread false until the local date changes, and the
            // emit below tells listeners so.
            Data.LastBreadDate = DateTimeOffset.Now;
            _game.Save();
            Refresh();
            _canAcquisitionBreadChanged.OnNext(CanAcquisitionBread);
        }

        /// <summary>
        /// Equips a weapon or shield of the bag, or takes it off when it is equipped. A cursed
        /// item does not come off.
        /// </summary>
        public void Equip(Item item)
        {
            var ids = Data.EquippedItemIds;
            // Already equipped: the call toggles it off, except a cursed item, which stays on; the
            // call still saves and refreshes.
            if (ids.Contains(item.Id))
            {
                if (!item.IsCursed)
                {
                    ids.Remove(item.Id);
                }
            }
            else
            {
                // Not equipped yet: one item per category, so the current weapon or shield of the
                // same type is taken off first.
                var current = GetEquipped(item.ItemMaster.Type);
                if (current != null)
                {
                    // A cursed current item blocks the swap and the method returns before saving,
                    // so equipping shield B over cursed shield A changes nothing.
                    if (current.IsCursed)
                    {
                        return;
                    }
                    ids.Remove(current.Id);
                }
                // Equipping sword B over an uncursed sword A ends with only B's id for that
                // category.
                ids.Add(item.Id);
            }
            _game.Save();
            Refresh();
        }

        /// <summary>
        /// Puts headgear on a character; null takes it off.
        /// </summary>
        public void EquipHeadgear(int characterMasterId, int? itemMasterId)
        {
            // Removing first keeps at most one headgear per character; with a null id the removal
            // alone takes the headgear off.
            Data.EquippedHeadgears.RemoveAll(x => x.CharacterMasterId == characterMasterId);
            if (itemMasterId.HasValue)
            {
                Data.EquippedHeadgears.Add(new EquippedHeadgear { CharacterMasterId = characterMasterId, ItemMasterId = itemMasterId.Value });
            }
            _game.Save();
            Refresh();
        }

        public ItemMaster GetEquippedHeadgear(int characterMasterId)
        {
            var equipped = Data.EquippedHeadgears.FirstOrDefault(x => x.CharacterMasterId == characterMasterId);
            // Null when the character wears nothing or the saved master id no longer resolves.
            return equipped == null ? null : Masters.GetItem(equipped.ItemMasterId);
        }

        /// <summary>
        /// The headgear a character can wear: every headgear the player owns.
        /// </summary>
        public IEnumerable<ItemMaster> GetHeadgearItems(int characterMasterId)
        {
            // The character is not used; every character chooses from the same owned list.
            return GetHeadgearItemsForAllCharacters();
        }

        public IEnumerable<ItemMaster> GetHeadgearItemsForAllCharacters()
        {
            // Owned headgear is kept as master ids; ids with no master are dropped.
            return Data.HeadgearItemMasterIds.Select(id => Masters.GetItem(id)).Where(x => x != null).ToArray();
        }

        public bool IsBaggageFull(int characterMasterId)
        {
            // The capacity depends on the character and comes from CharacterModel.
            return Data.BaggageItems.Count >= _game.CharacterModel.GetBaggageCapacity(characterMasterId);
        }

        /// <summary>
        /// Moves storehouse items into the bag; false, moving nothing, when they do not fit.
        /// </summary>
        public bool MoveToBaggage(int characterMasterId, int[] ids)
        {
            // Ids not found in the storehouse are ignored, so only real matches count toward the
            // capacity.
            var items = Data.StorehouseItems.Where(x => ids.Contains(x.Id)).ToArray();
            // All-or-nothing: a bag of 8 with capacity 10 and 3 items to move gives 11 > 10, so
            // the result is false and nothing moves.
            if (Data.BaggageItems.Count + items.Length > _game.CharacterModel.GetBaggageCapacity(characterMasterId))
            {
                return false;
            }
            foreach (var item in items)
            {
                Data.StorehouseItems.Remove(item);
                Data.BaggageItems.Add(item);
            }
            _game.Save();
            Refresh();
            return true;
        }

        /// <summary>
        /// Moves bag items into the storehouse; false, moving nothing, when they do not fit. Moved
        /// equipment is taken off.
        /// </summary>
        public bool MoveToStorehouse(params int[] ids)
        {
            // Same all-or-nothing check against StorehouseCapacity; only ids actually in the bag
            // are counted.
            var items = Data.BaggageItems.Where(x => ids.Contains(x.Id)).ToArray();
            if (Data.StorehouseItems.Count + items.Length > StorehouseCapacity)
            {
                return false;
            }
            foreach (var item in items)
            {
                Data.BaggageItems.Remove(item);
                Data.StorehouseItems.Add(item);
                // Only bag items count as equipped (GetEquipped searches the bag), so storing an
                // item also takes it off.
                Data.EquippedItemIds.Remove(item.Id);
            }
            _game.Save();
            Refresh();
            return true;
        }

        /// <summary>
        /// Takes back the bag of a finished run.
        /// </summary>
        public void MovePlayerBaggageFromDungeonToHome(int[] equippedItemIds, Item[] baggageItems)
        {
            // The run's bag replaces the home bag outright; null inputs become empty lists.
            Data.BaggageItems = (baggageItems ?? new Item[0]).ToList();
            Data.EquippedItemIds = (equippedItemIds ?? new int[0]).Select(x => (int?)x).ToList();
            foreach (var item in Data.BaggageItems)
            {
                // Items made during the run may carry ids above the counter; raising it to the
                // highest id keeps NewItem from reusing one. With counter 40 and a returned item
                // 57 the counter becomes 57, so the next new item gets 58.
                Data.ItemIdCounter = Math.Max(Data.ItemIdCounter, item.Id);
            }
            _game.Save();
            Refresh();
        }

        /// <summary>
        /// Sells items of the bag or the storehouse; items that cannot be sold stay.
        /// </summary>
        public void SellItem(params int[] ids)
        {
            // Prices are summed across both lists and added once; ids found in neither list, items
            // without a master and items marked unsellable are skipped.
            var gold = 0;
            foreach (var list in new[] { Data.BaggageItems, Data.StorehouseItems })
            {
                // ToArray copies the matches so the list can be edited inside the loop.
                foreach (var item in list.Where(x => ids.Contains(x.Id)).ToArray())
                {
                    var master = Masters.GetItem(item.MasterId);
                    if (master == null || master.IsDisableSale)
                    {
                        continue;
                    }
                    // The price comes from the master and depends on the item's value.
                    gold += master.GetSellingPrice(item.Value);
                    list.Remove(item);
                    // Sold items are also dropped from the equipped ids.
                    Data.EquippedItemIds.Remove(item.Id);
                }
            }
            // Unlike AddGold this adds without a clamp; Refresh then republishes the total.
            Data.Gold += gold;
            _game.Save();
            Refresh();
        }

        /// <summary>
        /// Orders the bag or the storehouse by kind, then by name and value.
        /// </summary>
        public void Sort(ItemStorageType storageType)
        {
            // Items whose master is missing get null keys, which sort before all others; items
            // equal on every key keep their order since OrderBy is stable, and a higher value
            // comes first within the same master.
            Func<List<Item>, List<Item>> sort = list => list
                .OrderBy(x => Masters.GetItem(x.MasterId)?.Type)
                .ThenBy(x => Masters.GetItem(x.MasterId)?.Order)
                .ThenBy(x => x.MasterId)
                .ThenByDescending(x => x.Value)
                .ToList();
            // Any storage type other than Storehouse sorts the bag.
            if (storageType == ItemStorageType.Storehouse)
            {
                Data.StorehouseItems = sort(Data.StorehouseItems);
            }
            else
            {
                Data.BaggageItems = sort(Data.BaggageItems);
            }
            _game.Save();
            Refresh();
        }

        /// <summary>
        /// The character a character record item stands for.
        /// </summary>
        public bool TryGetCharacterMaster(int itemMasterId, out CharacterMaster characterMaster)
        {
            // The first character whose RecordItemMasterId equals the item master id wins.
            characterMaster = Masters.Characters.FirstOrDefault(x => x.RecordItemMasterId == itemMasterId);
            return characterMaster != null;
        }

        /// <summary>
        /// Gives a reward: gold, medals and tickets are counted, headgear is owned once, anything
        /// else goes into the storehouse.
        /// </summary>
        internal void Receive(RewardItem reward, bool isPurchased)
        {
            // Amounts go straight into the save without a clamp, and nothing is saved or refreshed
            // here; Receive(gift) and ProductModel's Grant save afterwards.
            var master = reward.ItemMaster;
            switch (master.Type)
            {
                case ItemCategoryType.Gold:
                    Data.Gold += reward.Value;
                    break;
                case ItemCategoryType.Medal:
                    Data.Medal += reward.Value;
                    break;
                case ItemCategoryType.Ticket:
                    // Tickets from a store purchase and free tickets are counted apart.
                    if (isPurchased)
                    {
                        Data.PurchasedExpeditionTicket += reward.Value;
                    }
                    else
                    {
                        Data.FreeExpeditionTicket += reward.Value;
                    }
                    break;
                case ItemCategoryType.Headgear:
                    // Headgear is owned once; a second copy adds nothing.
                    if (!Data.HeadgearItemMasterIds.Contains(master.Id))
                    {
                        Data.HeadgearItemMasterIds.Add(master.Id);
                    }
                    break;
                default:
                    // Every other kind becomes a new storehouse item with a fresh id and the
                    // reward's value.
                    Data.StorehouseItems.Add(NewItem(master, reward.Value));
                    break;
            }
        }

        /// <summary>
        /// Gives a gift's items and saves.
        /// </summary>
        internal void Receive(GiftMaster gift)
        {
            // A gift without items still saves and refreshes.
            foreach (var reward in gift.Items ?? Enumerable.Empty<RewardItem>())
            {
                Receive(reward, isPurchased: false);
            }
            _game.Save();
            Refresh();
        }

        /// <summary>
        /// Opens a gift once: its id is kept in the list of opened gifts and its items are given.
        /// </summary>
        internal void OpenGift(List<int> opened, int giftMasterId)
        {
            if (opened.Contains(giftMasterId))
            {
                return;
            }
            // The id is marked opened before the lookup, so an unknown gift id is still recorded
            // and saved, and that id is not opened again.
            opened.Add(giftMasterId);
            var gift = Masters.GetGift(giftMasterId);
            if (gift != null)
            {
                Receive(gift);
            }
            else
            {
                _game.Save();
            }
        }

        internal Item NewItem(ItemMaster master, int value)
        {
            // Pre-increment: with a counter of 41 the new item gets id 42, and the counter holds
            // the last id handed out.
            Data.ItemIdCounter++;
            // SetRepository links the item to the masters so its ItemMaster resolves.
            return new Item(Data.ItemIdCounter, master.Id, value, null, false).SetRepository(Masters);
        }

        internal void AddToBaggage(Item item)
        {
            // Neither saves nor refreshes; the caller does both.
            Data.BaggageItems.Add(item);
        }

        internal void OnProductPurchased(ProductMaster product)
        {
            // Compared as the same master object; only the storehouse extension changes data here,
            // and any other product only refreshes.
            if (product == ExtendStorehouseCapacityProductMaster)
            {
                Data.IsStorehouseExtended = true;
                _game.Save();
            }
            Refresh();
        }

        Item GetEquipped(ItemCategoryType type)
        {
            var ids = Data.EquippedItemIds;
            // Searches the published bag, not Data, so an equipped id of an item in the storehouse
            // never counts, and the answer follows Data only after Refresh.
            return BaggageItems.Items.FirstOrDefault(x => ids.Contains(x.Id) && x.ItemMaster != null && x.ItemMaster.Type == type);
        }

        internal void Refresh()
        {
            // The masters are attached to every stored item before the lists are published, so
            // listeners can read each item's master.
            foreach (var item in Data.BaggageItems.Concat(Data.StorehouseItems))
            {
                item.SetRepository(Masters);
            }
            BaggageItems.Set(Data.BaggageItems);
            StorehouseItems.Set(Data.StorehouseItems);
            EquippedItemIds.Set(Data.EquippedItemIds);
            EquippedHeadgears.Set(Data.EquippedHeadgears);
            Gold.Set(Data.Gold);
            Medal.Set(Data.Medal);
        }
    }
}
