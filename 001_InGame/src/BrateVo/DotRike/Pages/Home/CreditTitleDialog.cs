/*
 * Shows the credits dialog, which scrolls its list from top to bottom after the title fades in.
 * When IsAutomaticOnly is false, the close button is shown and a drag on the scroll view cancels
 * the auto-scroll. When it is true, the button stays hidden and the dialog closes itself three
 * seconds after the scroll ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
	[DataContextType(typeof(CreditTitleDialogModel))]
	public class CreditTitleDialog : DialogBase, IDataContextType, IAudioConsumer
	{
		[SerializeField] CanvasGroup _titleCanvasGroup;
		[SerializeField] ListView _contentListView;
		[SerializeField] OcScrollRect _scrollRect;

		[SerializeField] CommonButton _closeButton;


		Type IDataContextType.DataContextType => typeof(CreditTitleDialogModel);

		public CreditTitleDialogModel ViewModel => (CreditTitleDialogModel)this.DataContext;

		void SetBindingThis(CreditTitleDialogModel value)
		{
			this._contentListView.DataContext = value.ContentModels;
			// The token source is linked one-way to the navigation token; a drag can also cancel
			// it.
			var cts = this.NavigationToken.ToCancellationTokenSourceOneWay();
			this._closeButton.gameObject.SetActive(!value.IsAutomaticOnly);
			if (!value.IsAutomaticOnly)
			{
				this.DataContextDisposables.Add(
					this._scrollRect.BeginDrag
						.Subscribe(_ =>
							{
								cts.Cancel();
							}
							)
						);
			}

			TaskHelper.StartCoroutine(this.ScrollListIterator(cts.Token, value.IsAutomaticOnly)).FireAndForget();
		}
		void OnStart()
		{
			this.DataContextChanged.Subscribe(dc =>
			{
				if (this.ViewModel == null) { return; }

				this.SetBindingThis(this.ViewModel);
			});
			this.SourcePropertyChangedEvent.Subscribe(value =>
			{
				var name = value.EventArgs.PropertyName;
			});
			if (this.ViewModel != null)
			{
				this.SetBindingThis(this.ViewModel);
			}
		}

		protected override void StartInternal()
		{
			base.StartInternal();
			// Hidden before binding; SetBindingThis shows it again unless the mode is
			// automatic-only.
			this._closeButton.gameObject.SetActive(false);
			this.OnStart();

			this._closeButton.Label = "Close";
			this._closeButton.Sound = SoundEffects.SystemCancel;

			this.GetDataBagValue<GamePadController>()
				.ClickButtonDown(GamePadController.ButtonType.B, this._closeButton, this.Disposables, () => this.Close());
		}

		IEnumerator ScrollListIterator(System.Threading.CancellationToken ct, bool isAutomaticOnly)
		{
			var height = this._contentListView.GetComponent<RectTransform>().sizeDelta.y;
			// For example, a height of 1600 gives dec = 0.05.
			var dec = 80f / height;

			yield return this._titleCanvasGroup.FadeAsync(1f, 2f);

			var pos = 1f;
			while (ct.IsCancellationRequested == false)
			{
				this._scrollRect.verticalNormalizedPosition = pos;
				// The speed per second is the smallest of 0.03, 0.01 + (1 − pos^6) and 0.01 +
				// pos²/dec. With dec 0.05, pos 1 gives 0.01, a slow start; pos 0.5 gives the 0.03
				// cap; pos 0.01 gives about 0.012.
				pos -= UnityEngine.Time.deltaTime * UnityEngine.Mathf.Min(0.03f, 0.01f + (1f - UnityEngine.Mathf.Pow(pos, 6f)), 0.01f + UnityEngine.Mathf.Pow(pos, 2f) / dec);
				// The loop stops at the first negative value; the position last set is still
				// non-negative.
				if (pos < 0f) { break; }
				yield return null;
			}
			// Only automatic-only mode closes itself, three seconds after the loop ends.
			if (isAutomaticOnly)
			{
				yield return TaskHelper.Delay(3f, this);
				this.Close();
			}
		}

	}
}
