/*
 * Stores a DialogGroup in a navigation data bag and propagates that bag through the navigation
 * token, so later lookups on the same navigation find the same group.
 */
using GeneratedCommon.Tasks;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Pages;
using TaskNavigation.Behaviours;
using TaskNavigation.Navigatables;
using TaskNavigation.Navigatables.Dialogs;

namespace BrateVo.DotRike.Dialog
{
	public static class DialogExtensions
	{
		public static DialogGroup GetDialogGroup(this IDialogUser x)
		{
			// A stored group is reused. Otherwise the current page's group is taken from MainScene
			// and stored, so only the first call does that lookup.
			var dialog = x.GetDataBagValue<DialogGroup>();
			if (dialog == null)
			{
				dialog = MainScene.Current.GetCurrentPageDialogGroup();
				
				var token = x.GetNavigationToken();
				var dataBag = x.SetDataBagValue(dialog);
				token.PropagateTo(dataBag);
			}
			
			return dialog;
		}
		
		public static DialogGroup CreateDialogGroup<Page>(this Page page)
			where Page : PageViewBase<MainScene>
		{
			// A null page yields null rather than throwing.
			if (page == null) return null;
			
			var upper = page.MainScene.DialogManager.Create(
				page.MainScene.UpperPanel.gameObject,
				page.MainScene.LowerPanel.gameObject,
				page.NavigationToken);
			
			var token = page.NavigationToken;
			var dataBag = page.SetDataBagValue(upper);
			token.PropagateTo(dataBag);
			
			return upper;
		}
	}
}
