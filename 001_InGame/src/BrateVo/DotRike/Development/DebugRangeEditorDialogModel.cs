/*
 * Holds the range editor's title, description and rows. The required first RangedValue and the
 * optional second one are each wrapped in a DebugRangeEditorContentModel, in that order, so
 * ContentModels has one or two entries.
 */
using GeneratedCommon.Data;
using System.Linq;
using System.Collections.Generic;
namespace BrateVo.DotRike.Development
{
	public class DebugRangeEditorDialogModel : BindableBase
	{
	public string Title { get; private set; }
	public string Description { get; private set; }
	public DebugRangeEditorContentModel[] ContentModels;
		public DebugRangeEditorDialogModel(string title, string description, RangedValue val1, RangedValue? val2 = null)
		{
			Title = title;
			Description = description;

			var datas = new List<RangedValue>();
			datas.Add(val1);
			if (val2.HasValue)
			{
				datas.Add(val2.Value);
			}
			ContentModels = datas.Select(x => new DebugRangeEditorContentModel(x)).ToArray();
		}
	}
}
