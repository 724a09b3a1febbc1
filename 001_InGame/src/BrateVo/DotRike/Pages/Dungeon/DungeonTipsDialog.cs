/*
 * Shows a tip with a title and description and returns a nullable bool. The model copies the texts
 * from a TipsMaster and records whether the tip may be suppressed and whether it may be cancelled.
 * The view picks the matching button group and, when the tip is suppressible, shows a toggle whose
 * state becomes the result on confirm. Back or B returns null.
 */
using InGame;
using WelneLio;
using WelneLio.UI.Controls;
using WelneLio.UI.Controls.Extensions;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using System;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{
	[DataContextType(typeof(DungeonTipsDialogModel))]
	public class DungeonTipsDialog : ResultDialogBase<bool?>, IDataContextType, IAudioConsumer
	{
        [SerializeField]
        Text _titleText;
		[SerializeField]
		Text _descriptionText;
		[SerializeField]
		GameObject _groupOkBack;
		[SerializeField]
		GameObject _groupClose;
		[SerializeField]
		CommonToggle _toggle;
		[SerializeField]
		Text _suppressText;
		[SerializeField]
		CommonButton _okButton;
		[SerializeField]
		CommonButton _backButton;
		[SerializeField]
		CommonButton _closeButton;

		/// <summary>
		/// Last state of the suppress toggle. It stays false unless the toggle is shown and
		/// changed, so confirming a tip that is not suppressible returns false.
		/// </summary>
		bool _isSelected;

		Type IDataContextType.DataContextType => typeof(DungeonTipsDialogModel);

		public DungeonTipsDialogModel ViewModel => (DungeonTipsDialogModel)DataContext;

		private void SetBindingThis(DungeonTipsDialogModel value)
		{
            _titleText.text = value.Title;
			_descriptionText.text = value.Description;

            var gamePad = this.GetDataBagValue<GamePadController>();
            if (value.IsCancellable)
			{
				_groupOkBack.SetActive(true);
				_groupClose.SetActive(false);
				_okButton.Label = TermDefinition.Common.Decide;
				_backButton.Label = TermDefinition.Common.Back;
				_backButton.Sound = SoundEffects.SystemCancel;
                // A confirms with the toggle state, and B backs out with null, so callers can tell
                // cancel from confirm.
                gamePad.ClickButtonDown(GamePadController.ButtonType.A, _okButton, this.DataContextDisposables, () => Close(_isSelected));
                gamePad.ClickButtonDown(GamePadController.ButtonType.B, _backButton, this.DataContextDisposables, () => Close(null));
            }
			else
			{
				_groupOkBack.SetActive(false);
				_groupClose.SetActive(true);
				_closeButton.Label = TermDefinition.Common.Close;
				_closeButton.Sound = SoundEffects.SystemCancel;
                gamePad.ClickButtonDown(GamePadController.ButtonType.A, _closeButton, this.DataContextDisposables, () => Close(_isSelected));
                // In the close-only layout, B uses ButtonDown instead of ClickButtonDown, and it
                // still results in null while A reports the toggle state.
                gamePad.ButtonDown(GamePadController.ButtonType.B, _closeButton, this.DataContextDisposables, () => Close(null));
            }

			if (value.IsSuppressible)
			{
				_toggle.Sound = SoundEffects.SystemSelect;
				// The toggle's parent object is what gets activated, so the toggle and its
				// container appear together.
				_toggle.transform.parent.gameObject.SetActive(true);
				_suppressText.text = TermDefinition.DungeonTipsDialog.Suppression;
				DataContextDisposables.Add(_toggle.IsOnChanged.Subscribe(isOn =>
				{
					_isSelected = isOn;
				}));
			}
		}

		void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				var viewModel = ViewModel;
				if (viewModel == null) return;
				SetBindingThis(viewModel);
			});
			SourcePropertyChangedEvent.Subscribe(value =>
			{
				var propertyName = value.EventArgs.PropertyName;
				switch (propertyName)
				{
				}
			});
			if (ViewModel != null)
			{
				SetBindingThis(ViewModel);
			}
		}

		/// <summary>
		/// FindObjectsOfType counts this dialog too, so a length of 2 means another dialog is
		/// already present. In that case this dialog's own Image, if it has one, gets its alpha set
		/// to 0.65625.
		/// </summary>
		protected override void AwakeInternal()
		{
			base.AwakeInternal();

			var activeDialogs = FindObjectsOfType<DialogBase>();
			if (activeDialogs.Length >= 2)
			{
				var image = this.GetComponent<Image>();
				if (image != null)
				{
					var color = image.color;
					color.a = 0.65625f;
					image.color = color;
				}
			}	
		}
		
		protected override void StartInternal()
		{
			base.StartInternal();
			OnStart();

			this.Play(SoundEffects.SystemOpenDialog);
		}
	}

	public class DungeonTipsDialogModel : BindableBase
	{
		public DungeonTipsDialogModel(TipsMaster master, bool isSuppressible, bool isCancellable)
		{
			Title = master.Title;
			Description = master.Description;
			IsSuppressible = isSuppressible;
			IsCancellable = isCancellable;
		}

		/// <summary>
		/// Plain form: neither suppressible nor cancellable, so only the close button shows.
		/// </summary>
		public DungeonTipsDialogModel(TipsMaster master) : this(master, false, false)
		{

		}

		public string Title { get; private set; }

		public string Description { get; private set; }

		public bool IsSuppressible { get; private set; }

		public bool IsCancellable { get; private set; }
	}
}
