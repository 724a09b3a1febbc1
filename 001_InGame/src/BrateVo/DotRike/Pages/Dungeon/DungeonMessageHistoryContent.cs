/*
 * Shows one history entry's text in a Text element, setting it when the data context changes, when
 * a Message change is reported, and once at start if a model is already present.
 */
using System;
using WelneLio;
using WelneLio.UI.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{
	[DataContextType(typeof(DungeonMessageHistoryContentModel))]
	public class DungeonMessageHistoryContent : CommonView, IDataContextType
	{
		[SerializeField]
		Text _messageText = default!;

		Type IDataContextType.DataContextType => typeof(DungeonMessageHistoryContentModel);

		public new DungeonMessageHistoryContentModel ViewModel => (DungeonMessageHistoryContentModel)DataContext;

		void SetMessage(string value)
		{
			_messageText.text = value;
		}

		void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				if (ViewModel == null)
				{
					return;
				}

				SetMessage(ViewModel?.Message);
			});

			SourcePropertyChangedEvent.Subscribe(value =>
			{
				switch (value.EventArgs.PropertyName)
				{
					case nameof(ViewModel.Message):
						SetMessage(ViewModel?.Message);
						break;
				}
			});
			if (ViewModel != null)
			{
				SetMessage(ViewModel?.Message);
			}
		}

		protected override void StartInternal()
		{
			base.StartInternal();
			// Subscribing in OnStart means a model assigned before start is covered only by the
			// direct call at its end.
			OnStart();
		}
	}
}
