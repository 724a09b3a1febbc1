/*
 * Shows an error message with a title, a description and a labelled close button, fills them from
 * an ErrorDialogModel, and closes with a false result. StartInternal runs the base start, wires
 * the bindings, plays the open sound and then sets the cancel sound on the close button. The
 * bindings are applied again whenever the data context changes.
 */
using BrateVo.DotRike;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;

namespace BrateVo.DotRike.Pages
{
	using System.ComponentModel;
	using GeneratedCommon.Data;
	using WelneLio;
	using WelneLio.UI.Controls;
	using TaskNavigation.Navigatables.Dialogs;
	using UnityEngine;
	using UnityEngine.UI;

	/*
	このファイルは生成スクリプトにより生成されました。
	変更すると動作しなくなるか、変更が失われる可能性があります。
	*/

	[DataContextType(typeof(ErrorDialogModel))]
	public class ErrorDialog : ResultDialogBase<bool>, IDataContextType, IDialogUser, IComposite, IAudioConsumer
	{
		System.Type IDataContextType.DataContextType => typeof(ErrorDialogModel);

		public ErrorDialogModel ViewModel { get { return (ErrorDialogModel)DataContext; } }

		#region バインディングの設定
		/// <summary>
		/// Copies the model's three strings into the UI and maps the gamepad B button to the close
		/// button, passing DataContextDisposables with the registration. Pressing B closes the
		/// dialog with false as its result.
		/// </summary>
		private void SetBindingThis(ErrorDialogModel value)
		{
			_titleText.text = value.Title;

			_descriptionText.text = value.Description;

			_closeButton.Label = value.CloseBtnLabel;

			this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, DataContextDisposables, () => Close(false));
		}
		#endregion

		#region 各イベント

		private void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				if (ViewModel == null) { return; }
				SetBindingThis(ViewModel);
			});

			SourcePropertyChangedEvent.Subscribe(value =>
			{

				switch (value.EventArgs.PropertyName)
				{
					default:
						break;
				}
			});

			// Binds at once when a model is already present at start. The null check keeps a
			// missing context away from SetBindingThis, which dereferences its argument.
			if (ViewModel != null) { SetBindingThis(ViewModel); }
		}
		#endregion

		[SerializeField]
		private Text _titleText = default;

		[SerializeField]
		private Text _descriptionText = default;

		[SerializeField]
		private CommonButton _closeButton = default;

		[SerializeField]
		private CommonButton _continueButton = default;

		[SerializeField]
		private CommonButton _copyClipboardButton = default;

		#region Start/Destroyの実装
		protected override void StartInternal()
		{
			base.StartInternal();
			OnStart();
			this.Play(SoundEffects.SystemOpenDialog);
			_closeButton.Sound = SoundEffects.SystemCancel;
		}
		#endregion
	}
}
