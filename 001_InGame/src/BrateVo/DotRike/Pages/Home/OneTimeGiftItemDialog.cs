/*
 * Shows a one-time gift: the gift name as the title, a guide character portrait with a message, up
 * to four received items, and a receive button that only closes the dialog. The view model is
 * filled once from a gift master, and the view copies its values in at start or when the data
 * context changes.
 */
using GeneratedCommon.Data;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using InGame;
using WelneLio;
using WelneLio.UI.Controls;
using System;
using System.Linq;
using TaskNavigation;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
	[DataContextType(typeof(OneTimeGiftItemDialogModel))]
	public class OneTimeGiftItemDialog : DialogBase
	{
		[SerializeField]
		Text _titleText = null;

		[SerializeField]
		GameObject _dramaActorContainer = null;

		[SerializeField]
		ListView _itemListView = null;

		[SerializeField]
		Text _messageText = null;

		[SerializeField]
		CommonButton _closeButton = null;

		/// <summary>
		/// Gift items after the fourth are not displayed.
		/// </summary>
		const int GiftMaxDisplayCount = 4;

		#region BindingProperty

		public OneTimeGiftItemDialogModel ViewModel
		{
			get { return (OneTimeGiftItemDialogModel)DataContext; }
		}

		void SetBindingThis(OneTimeGiftItemDialogModel value)
		{
			// The B binding is kept in DataContextDisposables, so each new data context makes a
			// fresh binding tied to that context.
			this.GetDataBagValue<GamePadController>().
				ClickButtonDown(GamePadController.ButtonType.B, _closeButton, DataContextDisposables, () => Close());

			_titleText.text = value.Name;
			SetActor(value.GuideInfo);
			_messageText.text = value.GuideInfo.Message;
		}
		private void SetItems(GiftItemContentModel[] value)
		{
			// For example, a gift with six items shows only the first four, in master order.
			var values = value.Take(GiftMaxDisplayCount).ToArray();
			_itemListView.DataContext = values;
		}
		#endregion

		#region Action
		void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				if (ViewModel == null) return;

				SetBindingThis(ViewModel);
				SetItems(ViewModel?.Items);
			});

			SourcePropertyChangedEvent.Subscribe(value =>
			{
				switch (value.EventArgs.PropertyName)
				{
					case nameof(OneTimeGiftItemDialogModel.Items):
						SetItems(ViewModel?.Items);
						break;
				}
			});

			if (ViewModel != null)
			{
				SetBindingThis(ViewModel);
				SetItems(ViewModel?.Items);
			}
		}
		#endregion

		#region MonoBehaviourImplement
		protected override void StartInternal()
		{
			base.StartInternal();

			OnStart();
			this.Play(SoundEffects.PlayerLevelUp);
			_closeButton.Label = TermDefinition.OneTimeGiftItemDialog.Receive;
			_closeButton.Sound = SoundEffects.SystemOk;
		}
		#endregion

		#region private
		/// <summary>
		/// Creates the actor's portrait view inside the container and resets it to the container's
		/// origin at unit scale. When the portrait has an Animator, it fires the trigger named by
		/// the actor's facial path.
		/// </summary>
		void SetActor(GiftGuideInfo info)
		{
			var dramaManager = this.GetDataBagValue<DramaManager>();

			// Up下ゲームオブジェクトをアクター配置
			var obj = UnityUtils.CreateUIView(dramaManager.GetActorPortraitPath(info.Actor), _dramaActorContainer);

			// If no view was created, no position, scale or animation is applied.
			if (obj != null)
			{
				var rectTrans = obj.GetComponent<RectTransform>();
				rectTrans.anchoredPosition = Vector2.zero;
				rectTrans.localScale = Vector3.one;

				// 演出によって立ち絵のモーションを変える場合はそれを適用
				string triggerName = dramaManager.GetActorFacialPath(info.Actor);
				var actorAnimator = obj.GetComponent<Animator>();
				if (actorAnimator != null)
				{
					actorAnimator.SetTrigger(triggerName);
				}
			}
		}
#endregion
	}
	#region ViewModel
	/// <summary>
	/// All values come from the gift master in the constructor. The setters are private and not
	/// used again here, so the view's Items change case does not fire from this class.
	/// </summary>
	public class OneTimeGiftItemDialogModel : BindableBase
	{
		public GiftItemContentModel[] Items { get; private set; }
		public string Name { get; private set; }
		public GiftGuideInfo GuideInfo { get; private set; }

		public OneTimeGiftItemDialogModel(GiftMaster giftMaster)
		{
			// Each reward item becomes one content model, keeping master order.
			Items = giftMaster.Items.Select(x => new GiftItemContentModel(x)).ToArray();
			Name = giftMaster.Name;
			GuideInfo = giftMaster.GiftGuideInfo;
		}
	}
	#endregion
}
