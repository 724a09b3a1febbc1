/*
 * Shows the player's medal count, the time left until the next shop campaign and up to five
 * rewarded-ad entries, and plays an ad when an entry is clicked. The view copies view-model values
 * into its text and list at start, on every data-context change and on each property-change
 * notification. The view model refreshes the countdown once a second, follows the shop's medal
 * count and rebuilds the ad list after each watched ad. After a successful ad, `_prevMedalCount`
 * holds the old count, so the medal text and list update half a second later and the text shows
 * old and new counts. Closing through the shop button returns a shop navigation result.
 */
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using WelneLio;
using WelneLio.ComponentModel;
using WelneLio.Inventories;
using WelneLio.UI.Controls;
using GeneratedCommon.Tasks;
using System;
using System.Linq;
using System.Threading.Tasks;
using TaskNavigation;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
	[DataContextType(typeof(MedalDetailDialogModel))]
	public class MedalDetailDialog : ResultDialogBase<HomeViewBase.ShopNavigationType>
	{
		[SerializeField]
		Text _titleText = null;
		[SerializeField]
		Text _descriptionText = null;
		[SerializeField]
		ListView _contentListView = null;
		[SerializeField]
		Text _remainingTimeText = null;
		[SerializeField]
		Text _medalLabelText = null;
		[SerializeField]
		Text _medalValueText = null;
		[SerializeField]
		CommonButton _gotoShopButton = null;
		[SerializeField]
		CommonButton _closeButton = null;

		/// <summary>
		/// Set in PlayMovieRewardAsync before the view model changes. Only the delayed callback in
		/// SetAdViewers clears it, so until the list is refreshed, medal updates keep showing the
		/// transition.
		/// </summary>
		int? _prevMedalCount; // 前回の値がnullでなければ、視聴直後のアニメーションとする

		#region BindingProperty

		public MedalDetailDialogModel ViewModel
		{
			get { return (MedalDetailDialogModel)DataContext; }
		}

		void SetBindingThis(MedalDetailDialogModel value)
		{
			// The clicked row's index is passed through as the ad slot index. Keeping the
			// subscription in DataContextDisposables ties it to the current data context.
			DataContextDisposables.Add(_contentListView.ItemClicked.Subscribe(x =>
			{
				PlayMovieRewardAsync((int)x.Index, value).FireAndForget();
			}));
		}

		void SetAdViewers(MedalDetailButtonContentModel[] value)
		{
			// After an ad, the new list is applied only after a 0.5 s delay. The marker is then
			// reset so that later updates apply at once.
			if (_prevMedalCount.HasValue)
			{
				this.Delay(0.5f).OnSuccess(()=>
				{
					_contentListView.DataContext = value;
					_prevMedalCount = null;
				}).FireAndForget();
			}
			else
			{
				_contentListView.DataContext = value;
			}
		}

		void SetMedal(int value)
		{
			if (_prevMedalCount.HasValue)
			{
				this.Delay(0.5f).OnSuccess(() =>
				{
					// `_prevMedalCount` is read when the callback runs, not when SetMedal is
					// called. For example, 1200 before and 1500 after shows both separated values
					// with an arrow between them.
					_medalValueText.text = $"{_prevMedalCount.Value.ToSeparateString()} → {value.ToSeparateString()}";
				}).FireAndForget();
			}
			else
			{
				_medalValueText.text = value.ToSeparateString();
			}
		}

		void SetReminderTime(TimeSpan? value)
		{
			// A null span (no campaign time) or a negative span (the campaign time has passed)
			// both fall through to the network-unreachable message.
			if (value.HasValue && value >= TimeSpan.Zero)
			{
				_remainingTimeText.text = string.Format(TermDefinition.MedalDetailDialog.RemainingTimeFormat,
					value.Value.Format().ToRichText(ColorConstants.SystemMessageColor));
			}
			else
			{
				_remainingTimeText.text = TermDefinition.AdManager.NetworkNotReachable;
			}
		}
		#endregion

		#region Action
		void OnStart()
		{
			// A new data context re-applies every value, including the click binding, because
			// single-property notifications only cover one field.
			DataContextChanged.Subscribe(dc =>
			{
				if (ViewModel == null) return;

				SetBindingThis(ViewModel);
				SetAdViewers(ViewModel?.AdViewers);
				SetMedal(ViewModel?.Medal ?? 0);
				SetReminderTime(ViewModel?.ReminderTime);
			});

			SourcePropertyChangedEvent.Subscribe(value =>
								{
									switch (value.EventArgs.PropertyName)
									{
										case nameof(MedalDetailDialogModel.AdViewers):
											SetAdViewers(ViewModel?.AdViewers);
											break;

										case nameof(MedalDetailDialogModel.Medal):
											SetMedal(ViewModel?.Medal ?? 0);
											break;

										case nameof(MedalDetailDialogModel.ReminderTime):
											SetReminderTime(ViewModel?.ReminderTime);
											break;
									}
								});

			// Covers a data context that was assigned before these subscriptions existed.
			if (ViewModel != null)
			{
				SetBindingThis(ViewModel);
				SetAdViewers(ViewModel?.AdViewers);
				SetMedal(ViewModel?.Medal ?? 0);
				SetReminderTime(ViewModel?.ReminderTime);
			}
		}
		#endregion

		#region MonoBehaviourImplement
		protected override void StartInternal()
		{
			base.StartInternal();

			OnStart();

			this.Play(SoundEffects.SystemOpenDialog);
			// 表示内容
			_titleText.text = TermDefinition.MedalDetailDialog.Title;
			_descriptionText.text = TermDefinition.MedalDetailDialog.Description;
			_medalLabelText.text = TermDefinition.ShopPurchaseDialog.PossessionMedal;

			_gotoShopButton.Label = TermDefinition.MedalDetailDialog.GotoShop;
			_closeButton.Label = TermDefinition.Common.Close;
			_closeButton.Sound = SoundEffects.SystemCancel;

			var gamePad = this.GetDataBagValue<GamePadController>();
			// Y closes with the medal-shop result. B closes with no result. These bindings use
			// Disposables rather than DataContextDisposables, so they last as long as the dialog.
			gamePad.ClickButtonDown(GamePadController.ButtonType.Y, _gotoShopButton, Disposables, () =>
				Close(HomeViewBase.ShopNavigationType.MedalShop));
			gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());

		}


		/// <summary>
		/// At or above the medal limit, a message dialog is shown instead of an ad. On success, the
		/// current count must be stored before WatchedAd, because WatchedAd triggers the Medal and
		/// AdViewers updates that read it.
		/// </summary>
		private Task PlayMovieRewardAsync(int index, MedalDetailDialogModel vm)
		{
			if (!vm.IsAdViewable)
			{
				return this.GetDialogGroup().ShowAsync(TermDefinition.MedalDetailDialog.MedalMax);
			}
			return this.GetDataBagValue<AdManager>().ShowMovieRewardAsync(AdManager.AdType.Medal, TermDefinition.MedalDetailDialog.SoldOut, NavigationToken)
				.OnSuccessWithTask(r =>
				{
					if (r)
					{
						_prevMedalCount = vm.Medal;
						vm.WatchedAd(index);
					}
					return Task.CompletedTask;
				});
			}
		#endregion
	}

	#region ViewModel
	/// <summary>
	/// Exposes AdViewers, Medal and ReminderTime as notifying properties whose backing fields live
	/// in one NotifyRecord. It subscribes to medal updates and the one-second timer only on first
	/// attach.
	/// </summary>
	public class MedalDetailDialogModel : DisposeOnDetachingBindableBase
	{
		static readonly System.ComponentModel.PropertyChangedEventArgs AdViewersProperty = new System.ComponentModel.PropertyChangedEventArgs(nameof(AdViewers));
		static readonly System.ComponentModel.PropertyChangedEventArgs MedalProperty = new System.ComponentModel.PropertyChangedEventArgs(nameof(Medal));
		static readonly System.ComponentModel.PropertyChangedEventArgs ReminderTimeProperty = new System.ComponentModel.PropertyChangedEventArgs(nameof(ReminderTime));

		struct NotifyRecord
		{
			public MedalDetailButtonContentModel[] AdViewers;
			public int Medal;
			public TimeSpan? ReminderTime;
		}

		Game.Children.ShopModel _shopModel;
		GameSettingMasterShop _shopSetting;
		DateTimeOffset? _nextCampaignTime;

		NotifyRecord _value;

		/// <summary>
		/// Ad entries beyond the fifth are not shown.
		/// </summary>
		const int MaxDisplayCount = 5;

		public MedalDetailDialogModel(MasterRepository masters, Game.Children.ItemModel itemModel, Game.Children.ShopModel shopModel)
		{
			_shopSetting = masters.ShopSettingMaster;
			_shopModel = shopModel;
			AdViewers = CreateContentModel(_shopModel);
			Medal = _shopModel.Medal.Item;

			// With no campaign time, `_nextCampaignTime` stays null, so UpdateLoop never sets
			// ReminderTime and it remains null.
			if (_shopModel.TryGetNextCampaignTime(out var nextCampaignTime))
			{
				_nextCampaignTime = nextCampaignTime;
			}
		}

		protected override void OnFirstAttaching()
		{
			base.OnFirstAttaching();

			Disposables.Add(_shopModel.Medal.ItemUpdated().Subscribe(x =>
			{
				Medal = x;
			}));
			// Recomputes the countdown every second while attached.
			AddIntervalUpdate(UpdateLoop, TimeSpan.FromSeconds(1));
		}

		private void UpdateLoop()
		{
			// 残り時間
			if (_nextCampaignTime.HasValue)
			{
				// For example, a campaign at 12:00:30 UTC checked at 12:00:00 UTC gives a span of
				// 30 seconds. Once the time passes, the span turns negative.
				ReminderTime = _nextCampaignTime.Value.UtcDateTime - DateTime.UtcNow;
			}
		}

		public void WatchedAd(int index)
		{
			_shopModel.WatchedAd(index);
			AdViewers = CreateContentModel(_shopModel);
			OnPropertyChanged(AdViewersProperty.PropertyName);
		}

		MedalDetailButtonContentModel[] CreateContentModel(Game.Children.ShopModel shopModel)
		{

			// The index `i` is the position after Take, so it matches the list row index that the
			// view later passes to WatchedAd.
			return shopModel.GetAdViewers().Take(MaxDisplayCount).Select((m, i) => new MedalDetailButtonContentModel(m, i)).ToArray();
		}

		public MedalDetailButtonContentModel[] AdViewers
		{
			get { return _value.AdViewers; }
			set { SetProperty(ref _value.AdViewers, value, AdViewersProperty); }
		}
		public int Medal
		{
			get { return _value.Medal; }
			set { SetProperty(ref _value.Medal, value, MedalProperty); }
		}
		public bool IsAdViewable
		{
			// The comparison is strict, so a count equal to TotalMedalUpperLimit already blocks
			// ads.
			get { return _shopModel.Medal.Item < _shopSetting.TotalMedalUpperLimit; }
		}
		public TimeSpan? ReminderTime
		{
			get { return _value.ReminderTime; }
			set { SetProperty(ref _value.ReminderTime, value, ReminderTimeProperty); }
		}
	}
	#endregion
}
