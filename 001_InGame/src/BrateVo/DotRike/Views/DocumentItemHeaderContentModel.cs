/*
 * Holds the header text that DocumentItemHeaderContent displays, set only in the constructor.
 */
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Views
{
	public class DocumentItemHeaderContentModel : BindableBase
	{
		public string HeaderText { get; private set; }
		
		public DocumentItemHeaderContentModel(string headerText)
		{
			HeaderText = headerText;
		}
	}
}
