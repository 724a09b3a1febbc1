/*
 * Shows one entry of the dungeon settings list as a button. The view takes its caption from the
 * bound DungeonSettingContentModel when the data context changes, when that model raises a change
 * for Label, and once at start if a model is already bound. The model carries only a label and a
 * setting kind, both fixed at construction.
 */
using WelneLio;
using WelneLio.UI.Controls;
using WelneLio.UI.Controls.Extensions;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using System;

namespace BrateVo.DotRike.Pages.Dungeon
{
	[DataContextType(typeof(DungeonSettingContentModel))]
	public class DungeonSettingContent : CommonButton, IDataContextType
	{
		Type IDataContextType.DataContextType => typeof(DungeonSettingContentModel);

		public DungeonSettingContentModel ViewModel => (DungeonSettingContentModel)DataContext;

		private void SetLabel(string value)
		{
			Label = value;
		}

		/// <summary>
		/// The subscriptions are made before the first read, so a model assigned later still
		/// updates the label.
		/// </summary>
		void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				var viewModel = ViewModel;
				if (viewModel == null) return;
				SetLabel(viewModel?.Label);
			});
			SourcePropertyChangedEvent.Subscribe(value =>
			{
				var propertyName = value.EventArgs.PropertyName;
				switch (propertyName)
				{
					case nameof(DungeonSettingContentModel.Label):
						SetLabel(ViewModel?.Label);
						break;
				}
			});
			if (ViewModel != null)
			{
				SetLabel(ViewModel?.Label);
			}
		}

		protected override void StartInternal()
		{
			base.StartInternal();
			OnStart();
		}
	}

	public class DungeonSettingContentModel : BindableBase
	{
		public DungeonSettingContentModel(string label, DungeonSettingType type)
		{
			Label = label;
			SettingType = type;
		}

		public string Label { get; private set; }

		public DungeonSettingType SettingType { get; private set; }
	}
}
