/*
 * Displays the debug overlay for a DebugInfoViewModel: a button that opens the debug dialog, a
 * status text polled every 500 ms, and a log panel. Binding happens when the data context changes,
 * or at start if a context is already set. Property-change notifications from the view model
 * toggle the button image and the log panel and append each new Log value. When the dialog
 * finishes successfully, the view model is invalidated so that changed flags take effect.
 */
using GeneratedCommon;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.UI;
using System;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
namespace BrateVo.DotRike.Development
{
	[DataContextType(typeof(DebugInfoViewModel))]
	public class DebugInfoView : CommonView, IDataContextType, IDialogUser, IComposite
{
	Type IDataContextType.DataContextType
	{
		get { return typeof(DebugInfoViewModel); }
	}
	public DebugInfoViewModel ViewModel
	{
		get { return (DebugInfoViewModel)DataContext; }
	}

	[SerializeField]
	private CommonButton _button;
	[SerializeField]
	private Text _text;
	[SerializeField]
	private Image _buttonImage;
	[SerializeField]
	private Text _logText;
	[SerializeField]
	private Button _logClearButton;
	private void SetBindingThis(DebugInfoViewModel value)
	{
			DataContextDisposables.Add(_button.Click.Subscribe(() =>
			{
				// The dialog is created under this view's parent object, so the view needs a
				// parent.
				var dialogParent = gameObject.transform.parent.gameObject;
				var dialogViewModel = value.GetDebugInfoDialogModel();
				MainScene.Current.DialogManager.Create(dialogParent, dialogParent).ShowAsync(dialogViewModel).OnSuccess(() =>
				{
					value.Invalidate();
				}).FireAndForget();
			}));

			// Text is rebuilt on every read, so this poll picks up FPS and memory changes that
			// raise no notification.
			AddIntervalUpdateForDataContext(() =>
			{
				UpdateText(value);
			}, new TimeSpan(0, 0, 0, 0, 500));

			_logClearButton.onClick.AddListener(() =>
			{
				// Clears only the displayed text; the view model's Log value is left unchanged.
				_logText.text = "";
			});
		}
		private void SetShowDebugButton(bool value)
		{
			_buttonImage.gameObject.SetActive(value);
		}
		private void SetShowLog(bool value)
		{
			_logText.transform.parent.gameObject.SetActive(value);
		}
		private void SetLog(string value)
		{
			// Appends rather than replaces, so the panel gains one line per Log change until the
			// clear button is pressed.
			_logText.text += value + "\n";
		}
		private void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				if (ViewModel == null)
				{
					return;
				}
				SetBindingThis(ViewModel);
				SetShowDebugButton(ViewModel != null
					? ViewModel.ShowDebugButton
					: default(bool));
				SetShowLog(ViewModel != null
					? ViewModel.ShowLog
					: default(bool));
				SetLog(ViewModel == null
					? default(string)
					: ViewModel.Log);
			});
			SourcePropertyChangedEvent.Subscribe(value =>
			{
				switch (value.EventArgs.PropertyName)
				{
					// Text and the stored toggles need no handling here, because the interval
					// update reads Text every 500 ms.
					case "Text":
						break;
					case "IsDebug":
						break;
					case "IsFps":
						break;
					case "IsMemoryUsage":
						break;
					case "IsBuildNumber":
						break;
					case "ShowDebugButton":
						SetShowDebugButton(ViewModel != null
							? ViewModel.ShowDebugButton
							: default(bool));
						break;
					case "ShowLog":
						SetShowLog(ViewModel != null
							? ViewModel.ShowLog
							: default(bool));
						break;
					case "Log":
						SetLog(ViewModel == null
							? default(string)
							: ViewModel.Log);
						break;
				}
			});
			// Binds straight away when a data context was already assigned before these
			// subscriptions were made.
			if (ViewModel != null)
			{
				SetBindingThis(ViewModel);
				SetShowDebugButton(ViewModel != null
					? ViewModel.ShowDebugButton
					: default(bool));
				SetShowLog(ViewModel != null
					? ViewModel.ShowLog
					: default(bool));
				SetLog(ViewModel == null
					? default(string)
					: ViewModel.Log);
			}
		}
		protected override void StartInternal()
		{
			base.StartInternal();
			OnStart();
		}
		private void UpdateText(DebugInfoViewModel value)
		{
			_text.text = value.Text;
		}
}
}
