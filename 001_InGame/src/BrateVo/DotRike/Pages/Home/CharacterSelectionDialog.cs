/*
 * Drives the character-selection dialog, which lets the player browse characters, compare each
 * one's stats against the current ("base") character, and then switch, unlock or go to headgear.
 * The view reads its state from CharacterSelectionDialogModel: it fills the UI when the data
 * context is set or at start, and it refreshes parts of the UI when the model raises property
 * changes. Gamepad and button presses either call the model's next/previous selection or close the
 * dialog with a CharacterSelectionResult. The animated portrait is rebuilt as a separate
 * GameObject whenever the render character changes, and the ad banner is hidden only while the
 * dialog exists.
 */
namespace BrateVo.DotRike.Pages.Home
{
    using System;
    using GeneratedCommon.Tasks;
    using global::BrateVo.DotRike.Dialog;
    using InGame;
    using WelneLio;
    using WelneLio.UI.Controls;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.UI;
    using BrateVo.Drama.Views.Unity;
    using TaskNavigation.Navigatables.Dialogs;
    using UnityEngine;
    using UnityEngine.Purchasing;
    using UnityEngine.UI;
    using UniRx;

    /// <summary>
    /// The ViewModel property below casts DataContext to this model type, so a data context of any
    /// other non-null type would throw on the cast.
    /// </summary>
    [DataContextType(typeof(CharacterSelectionDialogModel))]
    public class CharacterSelectionDialog : ResultDialogBase<HomeViewBase.CharacterSelectionResult>, IDataContextType, IDialogUser
    {
        #region Inspector (serialized fields)
        [SerializeField]
        private Text _titleText;
        [SerializeField]
        private GameObject _dramaActorContainer;
        [SerializeField]
        private CommonButton _prevButton;
        [SerializeField]
        private CommonButton _nextButton;
        [SerializeField]
        private Text _descriptionText;
        [SerializeField]
        private Text _hpLabelText;
        [SerializeField]
        private Text _hpValueText;
        [SerializeField]
        private Text _powerLabelText;
        [SerializeField]
        private Text _powerValueText;
        [SerializeField]
        private Text _itemCountLabelText;
        [SerializeField]
        private Text _itemCountValueText;
        [SerializeField]
        private Text _crystalCountLabelText;
        [SerializeField]
        private Text _crystalCountValueText;
        [SerializeField]
        private Text _abilityText;
        [SerializeField]
        private CommonButton _backButton;
        [SerializeField]
        private CommonButton _changeButton;
        [SerializeField]
        private CommonButton _headgearButton;
        [SerializeField]
        private CommonButton _unlockButton;
        /// <summary>
        /// Receives the model's RenderCharacterViewModel as its DataContext in SetRenderCharacter.
        /// </summary>
        [SerializeField]
        protected RenderCharacterView _characterRenderView;
        #endregion

        #region Fields
        /// <summary>
        /// The portrait instance created under _dramaActorContainer. CreateDramaCharacter destroys
        /// it before creating a new one, so at most one portrait is kept per selection.
        /// </summary>
        private GameObject _actorObject;
        #endregion

        #region Methods
        Type IDataContextType.DataContextType => typeof(CharacterSelectionDialogModel);

        public new CharacterSelectionDialogModel ViewModel => (CharacterSelectionDialogModel)this.DataContext;

        /// <summary>
        /// Wires each button and its gamepad key to the model or to Close. The handlers are
        /// registered into DataContextDisposables, so they belong to the current data context. The
        /// closures capture this specific model instance rather than reading ViewModel later.
        /// </summary>
        private void SetBindingThis(CharacterSelectionDialogModel value)
        {
            var gamePadController = this.GetDataBagValue<GamePadController>();
            gamePadController.ClickButtonDown(GamePadController.ButtonType.B, _backButton, this.DataContextDisposables, () =>
            {
                this.Close(HomeViewBase.CharacterSelectionResult.Close());
            });

            gamePadController.ClickButtonDown(GamePadController.ButtonType.Right, _nextButton, this.DataContextDisposables, () =>
            {
                value.SelectNextCharacter();
            });

            gamePadController.ClickButtonDown(GamePadController.ButtonType.Left, _prevButton, this.DataContextDisposables, () =>
            {
                value.SelectPrevCharacter();
            });

            gamePadController.ClickButtonDown(GamePadController.ButtonType.Y, _headgearButton, this.DataContextDisposables, () =>
            {
                // Leaves the dialog with a MedalShop result that carries the selected character's
                // master id, because equipped headgear is looked up per character.
                this.Close(HomeViewBase.CharacterSelectionResult.MedalShop(value.SelectedContentModel.Master.Id));
            });

            gamePadController.ClickButtonDown(GamePadController.ButtonType.A, _unlockButton, this.DataContextDisposables, () =>
            {
                // Item2 is the selected content. Item1 is the base character the dialog was opened
                // with.
                var content = value.BaseAndSelectedContent.Item2;

                var paid = content.Paid;
                // Characters with a paid unlock condition open a purchase dialog. Any other locked
                // character only shows its unlock message. Both dialogs are fire-and-forget, so
                // this dialog stays open.
                if (paid != null)
                {
                    var product = paid.ProductMaster;
                    var purchaseViewModel = this.GetDataBagValue<DialogModelFactory>()
                        .CreatePurchase(product, TermDefinition.PurchaseDialog.ConfirmPurchaseCharacterMessageFormat, TermDefinition.PurchaseDialog.CompletedPurchaseCharacterMessageFormat);

                    this.GetDialogGroup().ShowAsync(purchaseViewModel).FireAndForget();
                }
                else
                {
                    this.GetDialogGroup().ShowAsync(content.Master.UnlockMessage).FireAndForget();
                }
            });

            // Shares the A key with the unlock button. SetBaseAndSelectedContent shows the change
            // button only for unlocked characters and the unlock button only for locked ones, so
            // at most one of the two is visible at any time.
            gamePadController.ClickButtonDown(GamePadController.ButtonType.A, _changeButton, this.DataContextDisposables, () =>
            {
                this.Close(HomeViewBase.CharacterSelectionResult.ChangeCharacter(value.BaseAndSelectedContent.Item2.Master.Id));
            });
        }

        /// <summary>
        /// Applies a (base, selected) pair to the text fields and buttons. A null selection means
        /// the index is past the end of the content list. In that case only the description and the
        /// two action buttons are updated, and the title and stats keep their previous values.
        /// </summary>
        private void SetBaseAndSelectedContent(Tuple<CharacterSelectionContentModel, CharacterSelectionContentModel> value)
        {
            if (value.Item2 == null)
            {
                _descriptionText.text = TermDefinition.CharacterSelectionDialog.ThereAreNoSelectableCharacters;
                _changeButton.gameObject.SetActive(false);
                _unlockButton.gameObject.SetActive(false);
                return;
            }

            CharacterSelectionContentModel baseContent = value.Item1;
            CharacterSelectionContentModel selectedContent = value.Item2;
            _titleText.text = selectedContent.CharacterName;
            _descriptionText.text = selectedContent.Description;
            _changeButton.gameObject.SetActive(selectedContent.IsUnLockd);
            if (selectedContent.IsUnLockd)
            {
                // Choosing the character that is already in use is disabled, and its label changes
                // from "change" to "choosing".
                _changeButton.Interactable = baseContent != selectedContent;
                _changeButton.Label = baseContent != selectedContent ? TermDefinition.Common.Change : TermDefinition.CharacterSelectionDialog.Choosing;
            }

            _unlockButton.Label = TermDefinition.CharacterSelectionDialog.Unlock;
            _unlockButton.gameObject.SetActive(!selectedContent.IsUnLockd);

            // Each stat shows the selected character's value together with its difference from the
            // base character. See GetCharacterStatusText.
            _hpValueText.text = GetCharacterStatusText(baseContent.Master.InitialHp, selectedContent.Master.InitialHp);
            _powerValueText.text = GetCharacterStatusText(baseContent.Master.Power, selectedContent.Master.Power);
            _itemCountValueText.text = GetCharacterStatusText(baseContent.Master.ItemMaxCount, selectedContent.Master.ItemMaxCount);
            _crystalCountValueText.text = GetCharacterStatusText(baseContent.Master.CrystalMaxCount, selectedContent.Master.CrystalMaxCount);

            Ability ability = selectedContent.Ability;
            // Only the first ability of the character is shown. A character without abilities
            // shows the "none" term instead.
            _abilityText.text = string.Format(TermDefinition.CharacterSelectionDialog.AbilityFormat, ability != null ? global::BrateVo.DotRike.ItemExtensions.GetAbilityText(ability, true) : TermDefinition.Common.None);
        }

        /// <summary>
        /// Rebuilds the portrait for the model's current selection, then hides the render view
        /// before handing it the new view model. This ensures the previous character is not shown
        /// while the new one is prepared.
        /// </summary>
        private void SetRenderCharacter(RenderCharacterViewModel value)
        {
            var vm = this.ViewModel;
            if (vm != null)
            {
                this.CreateDramaCharacter(vm);
            }

            _characterRenderView.HideCharacter();

            _characterRenderView.DataContext = value;
        }

        private void SetCanSelectNext(bool value)
        {
            _nextButton.Interactable = value;
        }

        private void SetCanSelectPrev(bool value)
        {
            _prevButton.Interactable = value;
        }

        /// <summary>
        /// Keeps the view in sync with the model through two subscriptions: a full refresh when the
        /// data context changes, and per-property updates after that. Its final block applies any
        /// model that was already assigned before these subscriptions existed.
        /// </summary>
        private void OnStart()
        {
            this.DataContextChanged
                .Subscribe(dc =>
                {
                    CharacterSelectionDialogModel vm = this.ViewModel;
                    if (vm == null) return;

                    this.SetBindingThis(vm);
                    this.SetBaseAndSelectedContent(vm?.BaseAndSelectedContent);
                    this.SetRenderCharacter(vm?.RenderCharacter);
                    this.SetCanSelectNext(vm?.CanSelectNext ?? false);
                    this.SetCanSelectPrev(vm?.CanSelectPrev ?? false);
                });

            this.SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    // These cases take no action. The UI for the selected character and the
                    // equipment is driven through BaseAndSelectedContent and RenderCharacter
                    // instead.
                    case nameof(CharacterSelectionDialogModel.ContentModels):
                        break;
                    case nameof(CharacterSelectionDialogModel.BaseAndSelectedContent):
                        this.SetBaseAndSelectedContent(this.ViewModel?.BaseAndSelectedContent);
                        break;
                    case nameof(CharacterSelectionDialogModel.RenderCharacter):
                        this.SetRenderCharacter(this.ViewModel?.RenderCharacter);
                        break;

                    case nameof(CharacterSelectionDialogModel.EquipedWeapon):
                    case nameof(CharacterSelectionDialogModel.EquipedShield):
                    case nameof(CharacterSelectionDialogModel.EquipedHeadgear):
                        break;
                    case nameof(CharacterSelectionDialogModel.CanSelectNext):
                        this.SetCanSelectNext(this.ViewModel?.CanSelectNext ?? false);
                        break;
                    case nameof(CharacterSelectionDialogModel.CanSelectPrev):
                        this.SetCanSelectPrev(this.ViewModel?.CanSelectPrev ?? false);
                        break;
                    case nameof(CharacterSelectionDialogModel.SelectedContentModel):
                        break;
                }
            });

            // Applies a model that was already assigned before the DataContextChanged subscription
            // existed.
            var vm = this.ViewModel;
            if (vm != null)
            {
                this.SetBindingThis(vm);
                this.SetBaseAndSelectedContent(vm?.BaseAndSelectedContent);
                this.SetRenderCharacter(vm?.RenderCharacter);
                this.SetCanSelectNext(vm?.CanSelectNext ?? false);
                this.SetCanSelectPrev(vm?.CanSelectPrev ?? false);
            }
        }

        protected override void AwakeInternal()
        {
            base.AwakeInternal();

            // Paired with PopAndShowAdBanner in OnDestroyInternal, so the banner is hidden exactly
            // for the lifetime of this dialog.
            this.GetDataBagValue<AdManager>().PushAndHideAdBanner();
        }

        protected override void OnDestroyInternal()
        {
            base.OnDestroyInternal();

            this.GetDataBagValue<AdManager>().PopAndShowAdBanner();
        }

		/// <summary>
		/// Runs OnStart before the static labels and sounds are set. Model-driven labels such as
		/// the change and unlock button labels are set in SetBaseAndSelectedContent, not here.
		/// </summary>
		protected override void StartInternal()
		{
			base.StartInternal();

			this.OnStart();

			this.Play(SoundEffects.SystemOpenDialog);

			_hpLabelText.text = TermDefinition.AdventureResultDetailDialog.HP;
			_powerLabelText.text = TermDefinition.AdventureResultDetailDialog.Power;
			_itemCountLabelText.text = TermDefinition.CharacterSelectionDialog.ItemMaxCount;
			_crystalCountLabelText.text = TermDefinition.CharacterSelectionDialog.CrystalMaxCount;
			_headgearButton.Label = TermDefinition.Common.Headgear;
			_backButton.Label = TermDefinition.Common.Back;

			_changeButton.Sound = SoundEffects.SystemOk;
			_backButton.Sound = SoundEffects.SystemCancel;
		}

		/// <summary>
		/// Formats a stat for comparison. With equal values it shows just the number. Otherwise it
		/// shows the selected value followed by a coloured signed difference. For example, base 100
		/// and selected 120 gives "120 (+20)" in the positive colour, and base 100 and selected 80
		/// gives "80 (-20)" in the negative colour.
		/// </summary>
		private string GetCharacterStatusText(int srcVale, int distVale)
		{
			int n = distVale - srcVale;
			if (n == 0) return $"{srcVale}";

			return $"{distVale} ({ColorExtensions.ToRichText(n.ToString("+#;-#;"), n > 0 ? ColorConstants.PositiveColor : ColorConstants.NegativeColor)})";
		}

		/// <summary>
		/// Replaces the portrait with the selected character's actor prefab, loaded from its
		/// ActorPath under _dramaActorContainer. When there is no selection, the old portrait is
		/// removed and no new one is created.
		/// </summary>
		private void CreateDramaCharacter(CharacterSelectionDialogModel vm)
		{
			if (_actorObject != null)
			{
				Destroy(_actorObject);
			}
			if (vm.BaseAndSelectedContent.Item2 == null) return;
			string actorPath = vm.BaseAndSelectedContent.Item2.ActorPath;
			_actorObject = InGame.UnityUtils.CreateUIView(actorPath, _dramaActorContainer);
			var faceObj = DramaActorExtensions.GetFaceObject(_actorObject);
			if (faceObj != null)
			{
				// Moves the actor by the negated local position of its face object, so the face
				// lands on the container's origin. Scale and blinking are applied only when a face
				// object is found.
				_actorObject.transform.localPosition = -faceObj.transform.localPosition;
				_actorObject.transform.localScale = Vector3.one;
				var stateGroubs = _actorObject.GetComponent<SpriteElementStateGroup>();
				if (stateGroubs != null)
				{
					stateGroubs.SetBlink();
				}
			}
		}
		#endregion
	}
}
