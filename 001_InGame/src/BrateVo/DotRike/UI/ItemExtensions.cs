namespace BrateVo.DotRike.UI
{
	using UnityEngine;
	using UnityEngine.UI;
	using ItemCategoryType = BrateVo.DotRike.ItemCategoryType;
	using Item = BrateVo.DotRike.Item;
	using ItemMaster = BrateVo.DotRike.ItemMaster;
	using InGame;
	using BrateVo.DotRike.Game;
	
	public static class ItemExtensions
	{
		public static void SetItemIcon(this Image image, Item item)
		{
			image.SetItemIcon(item.ItemMaster);
		}
		
		public static void SetItemIcon(this Image image, ItemMaster itemMaster)
		{
			image.SetItemIcon(itemMaster.Type, itemMaster.ImageId);
		}
		
		public static void SetItemIcon(this Image image, ItemCategoryType itemType, int imageId)
		{
			var sprite = ResourceLoader.LoadItemIconSprite(itemType, imageId);
			image.SetSprite(sprite);
			// Reset before scaling so repeated calls don't compound. Two armor calls would
			// otherwise give 1.5 × 1.5 = 2.25.
			image.rectTransform.localScale = Vector3.one;
			// Armor icons are drawn at 1.5x the normal size.
			if (itemType == ItemCategoryType.Armor)
			{
				var rt = image.rectTransform;
				rt.localScale = rt.localScale * 1.5f;
			}
		}

		/// <summary>
		/// The generic icon of an item category, as an unidentified item of that category shows.
		/// </summary>
		public static void SetItemIcon(this Image image, ItemCategoryType itemType)
		{
			image.SetSprite(ResourceLoader.LoadItemIconSprite(itemType));
		}

		public static void SetItemIcon(this Image image, DungeonItem itemModel)
		{
			// Unidentified items show the generic icon for their type instead of their own image.
			// Scale is reset to normal size on this path.
			if (itemModel.IsUnidentified)
			{
				var sprite = ResourceLoader.LoadItemIconSprite(itemModel.Type);
				image.SetSprite(sprite);
				image.rectTransform.localScale = Vector3.one;
			}
			else
			{
				image.SetItemIcon(itemModel.Type, itemModel.ImageId);
			}
		}
	}
}
