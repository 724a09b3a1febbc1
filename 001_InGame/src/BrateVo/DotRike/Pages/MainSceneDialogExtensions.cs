/*
 * Finds the dialog group of the page the main scene's navigator is currently showing and falls
 * back to CreateDialogGroup when that page's data bag has none. Returns null when the current page
 * is not a PageViewBase<MainScene>.
 */
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using TaskNavigation;
using TaskNavigation.Behaviours;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;

namespace BrateVo.DotRike.Pages
{
	public static class MainSceneDialogExtensions
	{
		public static DialogGroup GetCurrentPageDialogGroup(this MainScene mainScene)
		{
			var currentPage = mainScene.GroupNavigator.CurrentPage as PageViewBase<MainScene>;
			if (currentPage == null) return null;

			var dialogGroup = currentPage.GetDataBagValue<DialogGroup>();
			if (dialogGroup == null)
			{
				dialogGroup = currentPage.CreateDialogGroup();
			}

			return dialogGroup;
		}
	}
}
