/*
 * Lists every tips entry for preview. Clicking an item hides this dialog, looks up the tips master
 * by the item's Id and shows it in a DungeonTipsDialog from the same dialog group. The list is
 * filled from the view model's ContentModels when binding and whenever that property notifies a
 * change. The close button closes the dialog.
 */
using GeneratedCommon;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.UI;
using System;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
namespace BrateVo.DotRike.Development
{
	[DataContextType(typeof(DebugTipsTestDialogModel))]
	public class DebugTipsTestDialog : DialogBase, IDataContextType, IDialogUser, IComposite, IDramaConsumer
{
	[SerializeField]
	private ListView _listView;
	[SerializeField]
	private CommonButton _closeButton;
	Type IDataContextType.DataContextType
	{
		get { return typeof(DebugTipsTestDialogModel); }
	}
	public DebugTipsTestDialogModel ViewModel
	{
		get { return (DebugTipsTestDialogModel)DataContext; }
	}
	private void SetBindingThis(DebugTipsTestDialogModel value)
	{
			// These subscriptions go into DataContextDisposables, which ties them to the current
			// binding.
			DataContextDisposables.Add(_closeButton.Click.Subscribe(() =>
			{
				Close();
			}));
			DataContextDisposables.Add(_listView.ItemClicked.Subscribe((DebugContentModel x) =>
			{
				// Hides this dialog by disabling its Animator and setting the CanvasGroup alpha to
				// 0; only the Animator is turned back on once the tips dialog's task completes.
				var anim = gameObject.GetComponent<Animator>();
				anim.enabled = false;
				gameObject.GetComponent<CanvasGroup>().alpha = 0;

				var tipsMaster = value.GetTipsMaster(x.Id);
				// An Id with no tips master shows nothing.
				if (tipsMaster != null)
				{
					this.GetDialogGroup().ShowAsync(new DungeonTipsDialogModel(tipsMaster)).Then(_ =>
					{
						anim.enabled = true;
					});
				}
			}));
		}
		private void SetContentModels(DebugContentModel[] value)
		{
			_listView.DataContext = value;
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
				SetContentModels(ViewModel == null
					? default(DebugContentModel[])
					: ViewModel.ContentModels);
			});
			SourcePropertyChangedEvent.Subscribe(value =>
			{
				switch (value.EventArgs.PropertyName)
				{
					case "ContentModels":
						SetContentModels(ViewModel == null
							? default(DebugContentModel[])
							: ViewModel.ContentModels);
						break;
				}
			});
			if (ViewModel != null)
			{
				SetBindingThis(ViewModel);
				SetContentModels(ViewModel == null
					? default(DebugContentModel[])
					: ViewModel.ContentModels);
			}
		}
		protected override void StartInternal()
		{
			base.StartInternal();
			OnStart();
			_closeButton.Label = TermDefinition.Common.Close;
		}
}
}
