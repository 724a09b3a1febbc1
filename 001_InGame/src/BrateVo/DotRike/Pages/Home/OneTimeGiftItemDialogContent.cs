/*
 * Draws one row of the gift list: an item thumbnail and a display name, both taken from a model
 * that is fixed after construction. Values are applied at start and again whenever the row's data
 * context changes.
 */
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Common.Thumbnail;
using GeneratedCommon.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
	[DataContextType(typeof(GiftItemContentModel))]
	class GiftItemContent : CommonView
	{
		[SerializeField]
		ContentControl _thumbnailControl = null;
		[SerializeField]
		Text _nameText = null;

		#region BindingProperty
		public GiftItemContentModel ViewModel
		{
			get { return (GiftItemContentModel)DataContext; }
		}
		void SetThumbnail(ItemThumbnailContentModel value)
		{
			_thumbnailControl.DataContext = value;
		}
		void SetDisplayName(string value)
		{
			_nameText.text = value;
		}
		#endregion
		#region Action
		void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				if (ViewModel == null) return;

				SetThumbnail(ViewModel?.Thumbnail);
				SetDisplayName(ViewModel?.DisplayName);
			});
			// Applies a data context that was set before the subscription was made.
			if (ViewModel != null)
			{
				SetThumbnail(ViewModel?.Thumbnail);
				SetDisplayName(ViewModel?.DisplayName);
			}
		}
		#endregion

		#region MonoBehaviourImplement
		protected override void StartInternal()
		{
			base.StartInternal();

			OnStart();
		}
		#endregion
	}
	#region ViewModel
	public class GiftItemContentModel
	{
		public ItemThumbnailContentModel Thumbnail { get; private set; }
		public string DisplayName { get; private set; }
		/// <summary>
		/// The thumbnail is built from the item master's type and image id with both flags false.
		/// The name comes from the item master, formatted with the reward's value.
		/// </summary>
		public GiftItemContentModel(RewardItem reward)
		{
			var item = reward.ItemMaster;
			Thumbnail = new ItemThumbnailContentModel(item.Type,item.ImageId, false, false);
			DisplayName = item.GetDisplayName(reward.Value);
		}
	}
	#endregion
}
