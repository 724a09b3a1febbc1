/*
 * Holds the three strings an error dialog shows: title, description and close-button label. The
 * setters are private and only the constructor assigns them, so the values never change after
 * creation and this class raises no change notification for them.
 */
namespace BrateVo.DotRike.Pages
{
	/*
	このファイルは生成スクリプトにより生成されました。
	変更すると動作しなくなるか、変更が失われる可能性があります。
	*/
	using System.ComponentModel;
	using GeneratedCommon;
	using GeneratedCommon.Data;
	using BrateVo.DotRike.ResourceModel;
	using UniRx;
	using BrateVo.DotRike.Development;
	using BrateVo.DotRike.Dialog;
	using BrateVo.DotRike.Pages.Dungeon;
	using BrateVo.DotRike.Pages.Home;
	using BrateVo.DotRike.Game;
	using BrateVo.DotRike.Game.Children;
	using InGame;
	using BrateVo.DotRike;

	public class ErrorDialogModel : BindableBase
	{
		public string Title
		{
			get;
			private set;
		}

		public string Description
		{
			get;
			private set;
		}

		public string CloseBtnLabel
		{
			get;
			private set;
		}

		public ErrorDialogModel(string title, string description, string closeBtnLabel)
		{
			this.Title = title;
			this.Description = description;
			this.CloseBtnLabel = closeBtnLabel;
		}
	}
}
