/*
 * Holds the bindable state of one item placed on the floor: the item, its grid location and world
 * position, discovery, visibility and sorting layer. Each setter raises a property-change event
 * named like the property, which FieldItemContent listens for, and setting Loc also moves
 * Position.
 */
using GeneratedCommon.Data;
using System.ComponentModel;
using UnityEngine;

namespace InGame
{
	public class FieldItemContentModel : BindableBase, ILocatable
	{
		static readonly PropertyChangedEventArgs ItemProperty = new PropertyChangedEventArgs("Item");
		static readonly PropertyChangedEventArgs PositionProperty = new PropertyChangedEventArgs("Position");
		static readonly PropertyChangedEventArgs IsDiscoveredProperty = new PropertyChangedEventArgs("IsDiscovered");
		static readonly PropertyChangedEventArgs VisibleProperty = new PropertyChangedEventArgs("Visible");
		static readonly PropertyChangedEventArgs SortingLayerNameProperty = new PropertyChangedEventArgs("SortingLayerName");

		/// <summary>
		/// Backing storage for the notifying properties; _value is a field, so SetProperty's ref
		/// writes into it in place.
		/// </summary>
		struct NotifyRecord
		{
			public DungeonItem Item;
			public Vector3 Position;
			public bool IsDiscovered;
			public bool Visible;
			public string SortingLayerName;
		}

		NotifyRecord _value;
		Loc _loc;

		public bool IsQuad => false;

		public Loc Loc
		{
			get
			{
				return _loc;
			}
			set
			{
				_loc = value;
				// Keeps Position in step with the grid cell, so a Loc change also raises a
				// Position change.
				Position = _loc.ToPosition();
			}
		}
		public bool IsChecked { get; set; }

		public FieldItemContentModel(DungeonItem item, Loc loc)
		{
			Item = item;
			Loc = loc;

			ResetZOrder();
		}

		/// <summary>
		/// A blind player still discovers the item but does not make it visible; ResetVisible later
		/// restores visibility from IsDiscovered.
		/// </summary>
		public void OnDiscovered(bool isPlayerBlind)
		{
			IsDiscovered = true;
			if (!isPlayerBlind)
			{
				Visible = true;
			}
		}

		public void ResetDiscovered()
		{
			IsDiscovered = false;
			Visible = false;
		}

		/// <summary>
		/// Guards the call because SetCurse asserts the item is not already cursed.
		/// </summary>
		public void Curse()
		{
			if (Item.IsCursed)
			{
				return;
			}

			Item.SetCurse();
		}

		/// <summary>
		/// Switches to the front sorting layer; ResetZOrder, also run by the constructor, returns
		/// to the item layer.
		/// </summary>
		public void BringToFront()
		{
			SortingLayerName = "Front Base";
		}

		public void ResetZOrder()
		{
			SortingLayerName = "Item Base";
		}

		public void ResetVisible()
		{
			Visible = IsDiscovered;
		}

		/// <summary>
		/// Saves the item together with this location and discovery flag.
		/// </summary>
		public BrateVo.DotRike.ItemInterruptionData ToInterruptionData()
		{
			return Item.ToInterruptionData(Loc.Row, Loc.Col, IsDiscovered);
		}

		public DungeonItem Item
		{
			get { return _value.Item; }
			set { SetProperty(ref _value.Item, value, ItemProperty); }
		}

		public Vector3 Position
		{
			get { return _value.Position; }
			set { SetProperty(ref _value.Position, value, PositionProperty); }
		}

		public bool IsDiscovered
		{
			get { return _value.IsDiscovered; }
			set { SetProperty(ref _value.IsDiscovered, value, IsDiscoveredProperty); }
		}

		public bool Visible
		{
			get { return _value.Visible; }
			set { SetProperty(ref _value.Visible, value, VisibleProperty); }
		}

		public string SortingLayerName
		{
			get { return _value.SortingLayerName; }
			set { SetProperty(ref _value.SortingLayerName, value, SortingLayerNameProperty); }
		}
	}
}
