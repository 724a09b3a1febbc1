/*
 * Presents the range editor dialog: a title, a description, a ListView and a close button. Title
 * and Description are applied on a data-context change, at start, and on matching property-change
 * notifications. The list receives the model's ContentModels array as its data context.
 */
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using System;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
namespace BrateVo.DotRike.Development
{
	[DataContextType(typeof(DebugRangeEditorDialogModel))]
	public class DebugRangeEditorDialog : DialogBase, IDataContextType
{
	[SerializeField]
	private Text _titleText;
	[SerializeField]
	private Text _descriptionText;
	[SerializeField]
	private ListView _listView;
	[SerializeField]
	private CommonButton _closeButton;
	Type IDataContextType.DataContextType
	{
		get { return typeof(DebugRangeEditorDialogModel); }
	}
	public DebugRangeEditorDialogModel ViewModel
	{
		get { return (DebugRangeEditorDialogModel)DataContext; }
	}
	private void SetBindingThis(DebugRangeEditorDialogModel value)
	{
			// The array is assigned once per binding; ContentModels is a plain field, so replacing
			// it later raises no notification and is not picked up here.
			_listView.DataContext = value.ContentModels;
		}
		private void SetTitle(string value)
		{
			_titleText.text = value;
		}
		private void SetDescription(string value)
		{
			_descriptionText.text = value;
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
				SetTitle(ViewModel == null
					? default(string)
					: ViewModel.Title);
				SetDescription(ViewModel == null
					? default(string)
					: ViewModel.Description);
			});
			SourcePropertyChangedEvent.Subscribe(value =>
			{
				switch (value.EventArgs.PropertyName)
				{
					// Title and Description have private setters that raise no notification
					// themselves, so the shown values normally come from the binding paths above.
					case "Title":
						SetTitle(ViewModel == null
							? default(string)
							: ViewModel.Title);
						break;
					case "Description":
						SetDescription(ViewModel == null
							? default(string)
							: ViewModel.Description);
						break;
				}
			});
			if (ViewModel != null)
			{
				SetBindingThis(ViewModel);
				SetTitle(ViewModel == null
					? default(string)
					: ViewModel.Title);
				SetDescription(ViewModel == null
					? default(string)
					: ViewModel.Description);
			}
		}
		protected override void StartInternal()
		{
			base.StartInternal();
			OnStart();
			_closeButton.Label = TermDefinition.Common.Close;
			_closeButton.Sound = ResourceModel.SoundEffects.SystemCancel;
			// Subscribed once at start, regardless of which data context is bound.
			Disposables.Add(_closeButton.Click.Subscribe(_ => Close()));
		}
}
}
