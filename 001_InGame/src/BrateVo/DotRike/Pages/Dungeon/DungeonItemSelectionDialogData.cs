/*
 * Backs the in-dungeon item selection dialog: a bindable model lists the player's items or
 * crystals as content models, and a small result struct reports how the dialog ended. The counts
 * and the first list are built in OnFirstAttaching, not in the constructor, so ContentModels stays
 * null until the model is attached. SetIsCrystal and SortItems both lead into Invalidate, which
 * replaces the whole ContentModels array from the current player state. Neither of them refreshes
 * ItemCount or CrystalCount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GeneratedCommon.Data;
using WelneLio.Common;
using WelneLio.ComponentModel;

namespace BrateVo.DotRike.Pages.Dungeon
{
	public class DungeonItemSelectionDialogModel : DisposeOnDetachingBindableBase
	{
		/// <summary>
		/// Backing storage for the notifying properties below; each setter passes a ref to one of
		/// these fields.
		/// </summary>
		struct NotifyRecord
		{
			public DungeonItemSelectionContentModelBase[] ContentModels;

			public bool IsCrystal;

			public Fraction<int> ItemCount;

			public Fraction<int> CrystalCount;
		}

		NotifyRecord _value;
		InGame.Player _player;
		MasterRepository _masters;

		public float ScrollPosition { get; private set; }

		/// <summary>
		/// True only when the item count equals ItemMaxCount exactly; a count above the maximum
		/// reads as not full.
		/// </summary>
		public bool IsItemFull => _player.Items.Count() == _player.ItemMaxCount;
		
		public bool IsEnemyCaptuableDungeon { get; private set; }

		public DungeonItemSelectionDialogModel(InGame.Player player, bool isCrystal, float scrollPosition,
				bool isEnemyCaptuableDungeon, MasterRepository masters)
		{
			_player = player;
			_masters = masters;
			IsCrystal = isCrystal;
			ScrollPosition = scrollPosition;
			IsEnemyCaptuableDungeon = isEnemyCaptuableDungeon;
		}

		protected override void OnFirstAttaching()
		{
			base.OnFirstAttaching();

			// Each fraction pairs the current count with its cap, so 7 items of 20 gives 7/20.
			ItemCount = new Fraction<int>(_player.Items.Count(), _player.ItemMaxCount);
			CrystalCount = new Fraction<int>(_player.Crystals.Count(), _player.CrystalMaxCount);
			Invalidate();
		}

		public bool SetIsCrystal(bool isCrystal)
		{
			IsCrystal = isCrystal;
			Invalidate();
			// Returns the value just stored, so the caller gets back the tab it asked for.
			return IsCrystal;
		}

		void Invalidate()
		{
			// The crystal branch is typed as the base array so both arms of the conditional share
			// a type. ToArray runs the lazy generator at once, so equip flags are read at this
			// moment.
			ContentModels = IsCrystal ? CreateDungeonCrystalSelectionContentModels().ToArray<DungeonItemSelectionContentModelBase>() :
					CreateDungeonItemSelectionContentModels().ToArray();
		}

		IEnumerable<DungeonItemSelectionContentModel> CreateDungeonItemSelectionContentModels()
		{
			foreach (var item in _player.Items)
			{
				var isEquipped = _player.IsEquipItem(item);

				yield return new DungeonItemSelectionContentModel(item, isEquipped);
			}
		}

		IEnumerable<DungeonCrystalSelectionContentModel> CreateDungeonCrystalSelectionContentModels()
		{
			foreach (var item in _player.Crystals)
			{
				yield return new DungeonCrystalSelectionContentModel(item);
			}
		}

		public void SortItems()
		{
			// Sorting the player's items first means the rebuilt array follows the new order; on
			// the crystal tab the rebuild still lists crystals.
			_player.SortItems();
			Invalidate();
		}

		/// <summary>
		/// One cached event args instance is reused for every ContentModels notification.
		/// </summary>
		static readonly PropertyChangedEventArgs ContentModelsProperty =
				new PropertyChangedEventArgs(nameof(ContentModels));

		public DungeonItemSelectionContentModelBase[] ContentModels
		{
			get { return _value.ContentModels; }
			set { SetProperty(ref _value.ContentModels, value, ContentModelsProperty); }
		}

		static readonly PropertyChangedEventArgs IsCrystalProperty =
				new PropertyChangedEventArgs(nameof(IsCrystal));

		public bool IsCrystal
		{
			get { return _value.IsCrystal; }
			set { SetProperty(ref _value.IsCrystal, value, IsCrystalProperty); }
		}

		static readonly PropertyChangedEventArgs ItemCountProperty =
				new PropertyChangedEventArgs(nameof(ItemCount));

		public Fraction<int> ItemCount
		{
			get { return _value.ItemCount; }
			set { SetProperty(ref _value.ItemCount, value, ItemCountProperty); }
		}

		static readonly PropertyChangedEventArgs CrystalCountProperty =
				new PropertyChangedEventArgs(nameof(CrystalCount));

		public Fraction<int> CrystalCount
		{
			get { return _value.CrystalCount; }
			set { SetProperty(ref _value.CrystalCount, value, CrystalCountProperty); }
		}
	}
	
	/// <summary>
	/// Only CreateSelectItem fills SelectedItem, ScrollPosition and SelectedCrystalTab; the other
	/// factories leave them at their defaults of null, 0 and false.
	/// </summary>
	public struct DungeonItemSelectionDialogResult
	{
		public enum ResultType
		{
			Close,
			SelectItem,
			ShowFoot,
			DungeonShop
		}

		public ResultType Type;
		public InGame.DungeonItem SelectedItem { get; private set; }

		public float ScrollPosition { get; private set; }
		
		public bool SelectedCrystalTab { get; private set; }

		public static DungeonItemSelectionDialogResult CreateClose()
		{
			return new DungeonItemSelectionDialogResult
			{
					Type = ResultType.Close
			};
		}

		public static DungeonItemSelectionDialogResult CreateSelectItem(InGame.DungeonItem item,
				bool selectedCrystalTab, UnityEngine.UI.ScrollRect scrollRect)
		{
			// ScrollPosition takes Unity's vertical normalized position, where 1 is the top of the
			// content and 0 the bottom; scrollRect must not be null.
			return new DungeonItemSelectionDialogResult
			{
					Type = ResultType.SelectItem,
					SelectedItem = item,
					SelectedCrystalTab = selectedCrystalTab,
					ScrollPosition = scrollRect.verticalNormalizedPosition,
			};
		}

		public static DungeonItemSelectionDialogResult CreateShowFoot()
		{
			return new DungeonItemSelectionDialogResult()
			{
					Type = ResultType.ShowFoot
			};
		}

		public static DungeonItemSelectionDialogResult CreateDungeonShop()
		{
			return new DungeonItemSelectionDialogResult
			{
					Type = ResultType.DungeonShop
			};
		}
	}
}
