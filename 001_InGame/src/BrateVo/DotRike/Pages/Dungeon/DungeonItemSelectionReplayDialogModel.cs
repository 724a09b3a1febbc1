/*
 * Supplies the replay dialog with the list to show and the underfoot entry, choosing crystals or
 * items by the category of the used item.
 */
using System.Collections.Generic;
using System.Linq;
using GeneratedCommon.Data;
using WelneLio.ComponentModel;
using UnityEngine;

namespace BrateVo.DotRike.Pages.Dungeon
{
	public class DungeonItemSelectionReplayDialogModel : DisposeOnDetachingBindableBase
	{
		InGame.Player _player;
		InGame.DungeonItem _footItem;
		InGame.DungeonItem _useItem;

		/// <summary>
		/// With no used item, as from the two-argument constructor, this is false and the items
		/// list is shown.
		/// </summary>
		public bool UseCrystal => _useItem != null && _useItem.Master.Type == ItemCategoryType.CrystalItem;

		public DungeonItemSelectionReplayDialogModel(InGame.Player player, InGame.DungeonItem footItem)
				: this(player, null, footItem)
		{
		}

		public DungeonItemSelectionReplayDialogModel(InGame.Player player, InGame.DungeonItem useItem, InGame.DungeonItem footItem)
		{
			_player = player;
			_useItem = useItem;
			_footItem = footItem;
		}

		public InGame.DungeonItem FootItem => _footItem;

		/// <summary>
		/// Where the used item stands in the shown list; -1 when nothing of the list was used.
		/// </summary>
		public int SelectedItemIndex => (UseCrystal ? _player.Crystals : _player.Items).ToList().FindIndex(IsSelectedItem);

		bool IsSelectedItem(InGame.DungeonItem item)
		{
			return _useItem != null && item.Id == _useItem.Id;
		}

		public IEnumerable<DungeonItemSelectionContentModel> CreateDungeonItemSelectionContentModels()
		{
			// ToArray copies the collection before iterating, and IsSelectedItem marks the entry
			// whose Id matches the used item.
			foreach (var item in (UseCrystal ? _player.Crystals : _player.Items).ToArray())
			{
				var isEquippedItem = _player.IsEquipItem(item);

				yield return new DungeonItemSelectionContentModel(item, isEquippedItem, IsSelectedItem(item));
			}
		}

		public DungeonItemSelectionContentModel CreateFootContentModelOrNull()
		{
			if (_footItem == null)
			{
				return null;
			}

			// The underfoot entry is shown only when it is in the same category as the list, or
			// when nothing was used. It is highlighted only if it is the very same instance as the
			// used item. For example, a crystal used while a non-crystal lies underfoot returns
			// null.
			if (_useItem != null && UseCrystal == _footItem.IsCrystal)
			{
				return new DungeonItemSelectionContentModel(_footItem, false, ReferenceEquals(_useItem, _footItem));
			}
			else if (_useItem == null)
			{
				return new DungeonItemSelectionContentModel(_footItem, false, false);
			}
			return null;
		}
	}
}
