/*
 * Draws one dungeon item lying on the floor as a sprite bound to a FieldItemContentModel. On start
 * it subscribes to data-context changes and to the model's property-change events, then applies
 * the current model once. After that, sprite, position, visibility and sorting layer follow the
 * model's properties.
 */
using WelneLio;
using BrateVo;
using System;
using System.ComponentModel;
using UnityEngine;

namespace InGame
{
	[DataContextType(typeof(FieldItemContentModel))]
	public class FieldItemContent : WelneLio.UI.Controls.CommonView, IDataContextType
	{
		[SerializeField]
		SpriteRenderer _itemIconSpriteRenderer = null;

		Type IDataContextType.DataContextType => typeof(FieldItemContentModel);

		/// <summary>
		/// Loads the whole sprite set on each call and picks the sprite named after the category's
		/// numeric value, e.g. category 3 looks for "itemset_00_3".
		/// </summary>
		void SetItem(DungeonItem value)
		{
			var itemIcons = AssetBundleAssetLoader.LoadAll<Sprite>("Images/Floor/itemset_00");
			_itemIconSpriteRenderer.sprite = Array.Find(itemIcons, (sprite) => sprite.name.Equals("itemset_00_" + (int)value.Type));
		}

		void SetPosition(Vector3 value)
		{
			gameObject.transform.position = value;
		}

		void SetVisible(bool value)
		{
			gameObject.SetActive(value);
		}

		void SetSortingLayerName(string value)
		{
			_itemIconSpriteRenderer.sortingLayerName = value;
		}

		void OnStart()
		{
			// A new data context reapplies all four view properties at once.
			DataContextChanged.Subscribe(dc =>
			{
				if (ViewModel == null)
				{
					return;
				}

				SetItem(ViewModel?.Item);
				SetPosition(ViewModel?.Position ?? default(Vector3));
				SetVisible(ViewModel != null && ViewModel.Visible);
				SetSortingLayerName(ViewModel?.SortingLayerName);
			});

			SourcePropertyChangedEvent.Subscribe((EventPattern<PropertyChangedEventArgs> value) =>
			{
				// Case names must match the ones FieldItemContentModel raises; discovery alone
				// changes nothing here, since visibility arrives through Visible.
				switch (value.EventArgs.PropertyName)
				{
					case "Item":
						SetItem(ViewModel?.Item);
						break;
					case "Position":
						SetPosition(ViewModel?.Position ?? default(Vector3));
						break;
					case "IsDiscovered":
						break;
					case "Visible":
						SetVisible(ViewModel != null && ViewModel.Visible);
						break;
					case "SortingLayerName":
						SetSortingLayerName(ViewModel?.SortingLayerName);
						break;
					case "Loc":
						// 不要(フィールドアイテムが移動することはない)
						break;
				}
			});

			if (ViewModel != null)
			{
				SetItem(ViewModel?.Item);
				SetPosition(ViewModel?.Position ?? default(Vector3));
				SetVisible(ViewModel != null && ViewModel.Visible);
				SetSortingLayerName(ViewModel?.SortingLayerName);
			}
		}

		protected override void StartInternal()
		{
			base.StartInternal();
			OnStart();
			// フィールドアイテムもスケールを反映させる
			transform.localScale = Utils.GetMapChipScale();
			this.gameObject.ScaleBy(0.5f);
		}

		public FieldItemContentModel ViewModel => (FieldItemContentModel)this.DataContext;
	}
}
