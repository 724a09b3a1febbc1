/*
 * Turns each message group into one history content model, keeping the input order, and exposes
 * them as a notifying ContentModels array.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Dungeon
{
	public class DungeonMessageHistoryDialogModel : BindableBase
	{
		struct NotifyRecord
		{
			public DungeonMessageHistoryContentModel[] ContentModels;
		}

		NotifyRecord _value;

		public DungeonMessageHistoryDialogModel(IEnumerable<string[]> messages)
		{
			// The input is enumerated once here; a null sequence would throw.
			ContentModels = messages.Select(x => new DungeonMessageHistoryContentModel(x)).ToArray();
		}

		static readonly PropertyChangedEventArgs ContentModelsProperty =
				new PropertyChangedEventArgs(nameof(ContentModels));

		public DungeonMessageHistoryContentModel[] ContentModels
		{
			get { return _value.ContentModels; }
			set { SetProperty(ref _value.ContentModels, value, ContentModelsProperty); }
		}
	}
}
