/*
 * Builds the tips preview list from master data. CreateTipsContentModels turns each tips master
 * into a DebugContentModel labelled "Id. Title" and assigns the array through ContentModels, which
 * raises a change notification. GetTipsMaster looks up one entry by id for display.
 */
using GeneratedCommon.Data;
using System.ComponentModel;
using System.Linq;
namespace BrateVo.DotRike.Development
{
	public class DebugTipsTestDialogModel : BindableBase
	{
		MasterRepository _masters = null;

		public DebugTipsTestDialogModel(MasterRepository Masters)
		{
			_masters = Masters;
			CreateTipsContentModels();
		}

		public void CreateTipsContentModels()
		{
			// For example, a tip with Id 3 and the title Intro becomes an item labelled "3.
			// Intro"; items follow the order of the master collection.
			ContentModels = _masters.Tipss.Select(x => new DebugContentModel(x.Id, x.Id + ". " + x.Title, x)).ToArray();
		}
		public TipsMaster GetTipsMaster(int id)
		{
			return _masters.GetTips(id);
		}

		private struct NotifyRecord
		{
			public DebugContentModel[] ContentModels;
		}
		private NotifyRecord _value;
		public DebugContentModel[] ContentModels
		{
			get { return _value.ContentModels; }
			set { SetProperty(ref _value.ContentModels, value, ContentModelsProperty); }
		}
		private static readonly PropertyChangedEventArgs ContentModelsProperty = new PropertyChangedEventArgs("ContentModels");
	}
}
