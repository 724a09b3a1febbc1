/*
 * Immutable data for one credits section: title, lines and a top padding whose default is 160.
 */
namespace BrateVo.DotRike.Pages.Home
{
	public class CreditTitleContentModel
	{
		public string Title { get; private set; }
		public string[] List { get; private set; }
		public int Padding { get; private set; }

		public CreditTitleContentModel(string title, string[] list, int padding = 160)
		{
			this.Title = title;
			this.List = list;
			this.Padding = padding;
		}
	}
}
