/*
 * Creates DungeonItem instances and gives each new one an id from a static counter shared by the
 * whole run. Initialize must run first to restore the counter from a save and set the AliasMaker
 * used to hide items, and GetItemIdCounter reads the counter back for saving. New items get their
 * value and bonus ability drawn here. Restored items keep their stored id and get curse, mimic,
 * identification and temporary ability reapplied after construction.
 */
using WelneLio.Randoms;
using BrateVo.DotRike;
using System.Collections.Generic;
using System.Linq;

namespace InGame
{
	public static class DungeonItemFactory
	{
		static int _itemIdCounter = 0;
		static AliasMaker _aliasMaker;

		public static void Initialize(int itemIdCounter, AliasMaker aliasMaker)
		{
			_itemIdCounter = itemIdCounter;
			_aliasMaker = aliasMaker;
		}

		public static int GetItemIdCounter()
		{
			return _itemIdCounter;
		}

		/// <summary>
		/// Post-increment: with the counter at 5 the item gets id 5 and the counter moves to 6.
		/// </summary>
		static DungeonItem CreateDungeonItem(ItemMaster itemMaster, int value, BonusAbility bonusAbility, ItemIdentificationType itemIdentificationFlags = ItemIdentificationType.All)
		{
			return CreateDungeonItemWithId(_itemIdCounter++, itemMaster, value, bonusAbility, itemIdentificationFlags);
		}

		/// <summary>
		/// Items whose skill is ItemEquipIdentity stay identified even when the flags hide their
		/// category.
		/// </summary>
		static DungeonItem CreateDungeonItemWithId(int id, ItemMaster itemMaster, int value, BonusAbility bonusAbility, ItemIdentificationType itemIdentificationFlags = ItemIdentificationType.All)
		{
			var result = new DungeonItem(id, itemMaster, bonusAbility, value);
			if (itemIdentificationFlags.IsUnidentified(result.Type))
			{
				if (!result.HasSkill(SkillType.ItemEquipIdentity))
				{
					result.SetUnidentified(ItemIdentificationState.Unidentified, _aliasMaker);
				}
			}
			return result;
		}

		public static DungeonItem Create(ItemMaster itemMaster, DungeonMaster dungeonMaster, int floor, RandomBase random, ItemIdentificationType itemIdentificationFlags)
		{
			// The bonus ability is drawn from the dungeon for this floor before the value is
			// drawn.
			BonusAbility bonusAbility = dungeonMaster.LotteryAbility(itemMaster, floor, random);
			return Create(itemMaster, bonusAbility, random, itemIdentificationFlags);
		}

		public static DungeonItem Create(ItemMaster itemMaster, BonusAbility bonusAbility, RandomBase random, ItemIdentificationType itemIdentificationFlags)
		{
			var value = ItemMasterExtensions.CalcItemValue(itemMaster, random);
			return CreateWithValue(itemMaster, value, bonusAbility, itemIdentificationFlags);
		}

		public static DungeonItem CreateFromInterruptionData(ItemInterruptionData itemInterruptionData, ItemMaster itemMaster)
		{
			Assert.IsNotNull(itemMaster);

			var i = itemInterruptionData.Item;
			// All marks every category identified, so the item is created identified. Here the saved
			// state is applied afterwards, so a saved Identified item stays identified.
			var result = CreateDungeonItemWithId(i.Id, itemMaster, i.Value, i.BonusAbility, ItemIdentificationType.All);
			// The item is still Identified here, so SetUnidentified's precondition holds; SetCurse
			// likewise relies on the fresh item being uncursed.
			switch (itemInterruptionData.ItemIdentificationState)
			{
				case ItemIdentificationState.Identified:
					break;
				case ItemIdentificationState.IndirectlyIdentified:
				case ItemIdentificationState.Unidentified:
					result.SetUnidentified(itemInterruptionData.ItemIdentificationState, _aliasMaker);
					break;
			}
			if (itemInterruptionData.MimicEnemyId.HasValue)
			{
				result.SetMimic(itemInterruptionData.MimicEnemyId.Value);
			}
			if (itemInterruptionData.Item.IsCursed)
			{
				result.SetCurse();
			}
			result.SetTemporaryAbility(itemInterruptionData.TemporaryAbility);
			return result;
		}

		/// <summary>
		/// Entries whose master id has no match in itemMasters are skipped, so the result can be
		/// shorter than data.Items.
		/// </summary>
		public static DungeonItem[] CreateFromInterruptionData(PlayerInterruptionData data, ItemMaster[] itemMasters)
		{
			var items = new List<DungeonItem>();
			foreach (var i in data.Items)
			{
				var itemId = i.Item.MasterId;
				var itemMaster = itemMasters.FirstOrDefault(x => x.Id == itemId);
				if (itemMaster != null)
				{
					items.Add(CreateFromInterruptionData(i, itemMaster));
				}
			}
			return items.ToArray();
		}

		/// <summary>
		/// Gets a new id and the default flags, not the source's id, curse or mimic.
		/// </summary>
		public static DungeonItem CreateWithValue(DungeonItem dungeonItem, int value)
		{
			return CreateDungeonItem(dungeonItem.Master, value, dungeonItem.BonusAbility);
		}

		public static DungeonItem CreateWithValue(ItemMaster itemMaster, int value, BonusAbility bonusAbility, ItemIdentificationType itemIdentificationFlags)
		{
			return CreateDungeonItem(itemMaster, value, bonusAbility, itemIdentificationFlags);
		}

		/// <summary>
		/// Keeps the stored id, so the counter is not advanced.
		/// </summary>
		public static DungeonItem CreateFromItem(Item item, ItemMaster itemMaster, ItemIdentificationType itemIdentificationFlags)
		{
			var result = CreateDungeonItemWithId(item.Id, itemMaster, item.Value, item.BonusAbility, itemIdentificationFlags);
			if (item.IsCursed)
			{
				result.SetCurse();
			}
			return result;
		}

		public static void Debug_SetUnidentified(DungeonItem item)
		{
			item.SetUnidentified(ItemIdentificationState.Unidentified, _aliasMaker);
		}
	}
}
