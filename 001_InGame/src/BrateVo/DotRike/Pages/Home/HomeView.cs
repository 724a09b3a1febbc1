/*
 * Drives the home screen: it labels the buttons and starts the home music, then binds a
 * HomePageModel so that each button click opens a dialog or flow without waiting for it. The base
 * class pushes model state into the Set* overrides, which update gold, badges, expedition time,
 * fairy icons and the boost animation. SetBinding builds the gamepad cursor ring in _buttons, so
 * CurrentButton, SetCursor and AddCursor only work after binding. The character created at binding
 * is updated every frame and hidden on destroy. The ad banner is shown at binding and hidden on
 * destroy or when the model asks.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    public partial class HomeView : HomeViewBase, IAudioConsumer, IComposite
    {
        [SerializeField] CommonButton _characterChangeButton;
        [SerializeField] Image _characterImage;
        [SerializeField] Text _goldLabelText;
        [SerializeField] Text _goldValueText;
        [SerializeField] CommonButton _optionButton;
        [SerializeField] CommonButton _boostButton;
        [SerializeField] CommonButton _medalButton;
        [SerializeField] CommonButton _chargeShopButton;
        [SerializeField] CommonButton _trophyButton;
        [SerializeField] CommonButton _ranchButton;
        [SerializeField] CanvasGroup _ranchBadgeGroup;
        [SerializeField] CommonButton _rankingButton;
        [SerializeField] CommonButton _shopButton;
        [SerializeField] CanvasGroup _shopBadgeGroup;
        [SerializeField] CommonButton _dungeonButton;
        [SerializeField] CanvasGroup _dungeonBadgeGroup;
        [SerializeField] CommonButton _expeditionButton;
        [SerializeField] GameObject _expeditionTimeGroup;
        [SerializeField] Text _expeditionTimeText;
        [SerializeField] CommonButton _itemButton;
        [SerializeField] CommonButton _fairyButton;
        [SerializeField] Animator _fairyAnimator;
        [SerializeField] Image _fairyBreadIconImage;
        [SerializeField] Image _fairyTipsIconImage;
        [SerializeField] HomePageCharacter _character;

        /// <summary>
        /// Gamepad navigation ring built in SetBinding; its order is the order the cursor moves in,
        /// and it is null before binding.
        /// </summary>
        Button[] _buttons;
        /// <summary>
        /// Index into _buttons; AddCursor keeps it within 0 to _buttons.Length - 1 by wrapping
        /// around.
        /// </summary>
        int _cursorIndex;

        protected override void StartInternal()
        {
            base.StartInternal();
            _goldLabelText.text = TermDefinition.HomePage.Gold;

            // ボタンラベル
            _ranchButton.Label = TermDefinition.HomePage.Ranch;
            _rankingButton.Label = TermDefinition.MemoriesDialog.Title;
            _shopButton.Label = TermDefinition.HomePage.Shop;
            _dungeonButton.Label = TermDefinition.HomePage.Dungeon;
            _expeditionButton.Label = TermDefinition.HomePage.Expedition;
            _itemButton.Label = TermDefinition.HomePage.Baggages;
            _fairyButton.Label = TermDefinition.HomePage.Fairy;

            // Moves the main camera back to the world origin each time the page starts.
            Camera.main.transform.position = Vector3.zero;
        }

        protected override void OnInitialized(CancellationToken ct)
        {
            base.OnInitialized(ct);
            // Starts the home background music once base initialization has run.
            this.Play(Musics.BgmHome);
        }


        protected override Task OnDestroyAsync()
        {
            // Balances the ShowAdBanner call made in SetBinding, so the banner does not stay up
            // after the page closes.
            this.GetDataBagValue<AdManager>().HideAdBanner();
            return base.OnDestroyAsync();
        }

        protected override void OnDestroyInternal()
        {
            _character.HideCharacter();
            base.OnDestroyInternal();
        }

        void Update()
        {
            // Advances the character created in SetBinding once per frame.
            _character.UpdateCharacter();
        }

        public override void SetBinding(HomePageModel value, CancellationToken ct)
        {
            var gamePad = this.GetDataBagValue<GamePadController>();
            // Builds the home character from the bound model before any handler can ask it to
            // change.
            _character.CreateCharacter(value);

            // ヘッドキャラクター
            _characterImage.SetHeaderCharacterImage(value.LatestSelectedCharacterMaster.ImageId);

            // Each subscription goes into DataContextDisposables so it is released with the
            // binding. Handlers start their dialog with FireAndForget, so the click returns at
            // once, and every flow gets the binding's ct.
            DataContextDisposables.Add(_itemButton.Click.Subscribe(_ =>
            {
                ShowItemSelectionDialogAsync(ItemStorageType.Normal, null, ct).FireAndForget();
            }));

            DataContextDisposables.Add(_dungeonButton.Click.Subscribe(_ =>
            {
                ShowDungeonSelectionDialogAsync(value, ct).FireAndForget();
            }));

            DataContextDisposables.Add(_expeditionButton.Click.Subscribe(_ =>
            {
                ShowExpeditionSelectionDialogAsync(value, ct).FireAndForget();
            }));

            DataContextDisposables.Add(_shopButton.Click.Subscribe(_ =>
            {
                ShowShopDialogAsync(value, ct).FireAndForget();
            }));

            DataContextDisposables.Add(_rankingButton.Click.Subscribe(_ =>
            {
                ShowMemoriesDialogAsync(value, ct).FireAndForget();
            }));

            DataContextDisposables.Add(_fairyButton.Click.Subscribe(_ =>
            {
                ShowAcquiredBreadDialogAsync(value, ct).FireAndForget();
            }));

            // The option menu is registered through the gamepad controller with the Start button
            // type and the option button, instead of a plain Click subscription, and it shares the
            // same disposables.
            gamePad.ClickButtonDown(GamePadController.ButtonType.Start, _optionButton,
                DataContextDisposables, () => ShowOptionMenuDialogAsync(ct).FireAndForget());

            DataContextDisposables.Add(_trophyButton.Click.Subscribe(_ =>
            {
                ShowTrophyAsync(value, ct).FireAndForget();
            }));
            
            // Sets the starting state from the current value; a null Item counts as false, so an
            // unknown trophy state leaves the button disabled until the Changed event below
            // reports true.
            _trophyButton.Interactable = value.HomeModel.IsAcquiredTrophy.Item ?? false;
            DataContextDisposables.Add(value.HomeModel.IsAcquiredTrophy.Changed.Subscribe(e =>
            {
                _trophyButton.Interactable = e.Item ?? false;
            }));

            DataContextDisposables.Add(_boostButton.Click.Subscribe(_ =>
            {
                // The boost flow is written as a coroutine, and TaskHelper wraps it in a Task so
                // it can run fire-and-forget like the dialog flows.
                TaskHelper.StartCoroutine(BoostIterator(value, ct), null).FireAndForget();
            }));

            DataContextDisposables.Add(_medalButton.Click.Subscribe(_ =>
            {
                TaskHelper.StartCoroutine(ShowMedalDialogIterator(value, ct), null).FireAndForget();
            }));

            DataContextDisposables.Add(_chargeShopButton.Click.Subscribe(_ =>
            {
                // Opens the charge shop on the character product type; the dialog's string result
                // is ignored.
                var model = this.GetDataBagValue<DialogModelFactory>().CreateChargeShop(ChargeShopProductType.Character);
                this.GetDialogGroup().ShowAsync<string>(model).FireAndForget();
            }));

            // キャラボタン
            DataContextDisposables.Add(_characterChangeButton.Click.Subscribe(_ =>
            {
                ChangeCharacterAsync(value, ct).FireAndForget();
            }));

            // キャラ
            DataContextDisposables.Add(_character.CharacterButton.Click.Subscribe(_ =>
            {
                ChangeCharacterAsync(value, ct).FireAndForget();
            }));

            DataContextDisposables.Add(_ranchButton.Click.Subscribe(_ =>
            {
                // Completes a result shared with the rest of the class instead of opening a dialog
                // here.
                _clickRanchTcs.TrySetResult(null);
            }));

            var adManager = this.GetDataBagValue<AdManager>();
            DataContextDisposables.Add(value.HomeModel.HideAdBanner.Changed.Subscribe(_ =>
            {
                adManager.HideAdBanner();
            }));
            // Shown only after the HideAdBanner subscription exists, so a later change on the
            // model can still take the banner down.
            adManager.ShowAdBanner();

            // Order of the cursor ring, dungeon at index 0 through ranch at 7. For example, Left
            // from dungeon wraps to ranch, and Right from ranch wraps back to dungeon.
            _buttons = new[]
            {
                _dungeonButton.UIButton,
                _itemButton.UIButton,
                _expeditionButton.UIButton,
                _shopButton.UIButton,
                _rankingButton.UIButton,
                _fairyButton.UIButton,
                _trophyButton.UIButton,
                _ranchButton.UIButton,
            };
            // Up and Right move forward through the ring, and Down and Left move backward; each
            // registration reads CurrentButton through a delegate, so it sees the cursor as it is
            // when the button is pressed.
            DataContextDisposables.Add(gamePad.ButtonDown(GamePadController.ButtonType.Up, () => CurrentButton, 
                () => AddCursor(1)));
            DataContextDisposables.Add(gamePad.ButtonDown(GamePadController.ButtonType.Right, () => CurrentButton,
                () => AddCursor(1)));
            DataContextDisposables.Add(gamePad.ButtonDown(GamePadController.ButtonType.Down, () => CurrentButton,
                () => AddCursor(-1)));
            DataContextDisposables.Add(gamePad.ButtonDown(GamePadController.ButtonType.Left, () => CurrentButton,
                () => AddCursor(-1)));
            // A submits whichever button the cursor is on, firing its click as if it were
            // activated in the current EventSystem.
            DataContextDisposables.Add(gamePad.ButtonDown(GamePadController.ButtonType.A, () => CurrentButton,
                () => CurrentButton.OnSubmit(new PointerEventData(EventSystem.current))));
            // Selects the current ring button, but only when the gamepad is enabled.
            SetCursor(0);
        }

        /// <summary>
        /// Records the character and headgear before the selection dialog, so changes made inside
        /// it can be detected afterwards. For example, with character 3 and a result of 5, the
        /// header image is updated and the change animation runs. With a null result and the same
        /// headgear, nothing happens. A headgear change alone replays the animation for the same
        /// character.
        /// </summary>
        private Task ChangeCharacterAsync(HomePageModel model, CancellationToken ct)
        {
            var latestCharacterId = model.LatestSelectedCharacterMaster.Id;
            var latestHeadgearId = model.LatestEquippedHeadgearId;
            return CharacterSelectionAsync(null, latestCharacterId, ct)
                .OnSuccessWithTask(characterId =>
                {
                    // Headgear is compared against the value captured before the dialog, because
                    // the dialog may change it on the model directly.
                    bool headgearChanged = model.LatestEquippedHeadgearId != latestHeadgearId;
                    bool characterChanged = characterId.HasValue &&
                                            latestCharacterId != characterId.Value;
                    if (characterChanged || headgearChanged)
                    {
                        if (characterChanged)
                        {
                            model.SetLatestSelectedCharacter(characterId.Value);
                            var id = model.LatestSelectedCharacterMaster.ImageId;
                            _characterImage.SetHeaderCharacterImage(id);
                        }

                        return
                            TaskHelper.StartCoroutine(_character.ChangeCharacterIterator(
                                    model, model.LatestSelectedCharacterMaster, ct), null);
                    }
                    return Task.CompletedTask;
                });
        }

        /// <summary>
        /// Toggles the exp boost. When boosting, it asks for confirmation to stop; otherwise it
        /// shows the boost dialog. The model changes, and the follow-up message shows, only when
        /// the dialog returns true. A null IsBoosting counts as not boosting.
        /// </summary>
        IEnumerator BoostIterator(HomePageModel value, CancellationToken ct)
        {
            if (value.HomeModel.IsBoosting.Item ?? false)
            {
                var task = this.GetDialogGroup().ShowAsync(TermDefinition.HomeView.ConfirmRemoveBoost,
                    CommonDialogMode.CancelableOk);
                // Yielding the task suspends the coroutine until the dialog closes, so reading
                // task.Result next does not block.
                yield return task;
                if (task.Result)
                {
                    value.HomeModel.SetBoost(false);
                    yield return this.GetDialogGroup().ShowAsync(TermDefinition.HomeView.BoostEnd);
                }
            }
            else
            {
                var model = this.GetDataBagValue<DialogModelFactory>().CreateExpBoost();
                var task = this.GetDialogGroup().ShowAsync<bool>(model);
                yield return task;
                if (task.Result)
                {
                    value.HomeModel.SetBoost(true);
                    yield return this.GetDialogGroup().ShowAsync(TermDefinition.HomeView.BoostStart);
                }
            }
        }

        /// <summary>
        /// Valid only after SetBinding has filled _buttons.
        /// </summary>
        Button CurrentButton => _buttons[_cursorIndex];

        void SetCursor(int index)
        {
            if (!GamePadController.IsEnabled)
            {
                return;
            }
            CurrentButton.Select();
        }

        /// <summary>
        /// Steps in the given direction with wraparound, skipping buttons that are not
        /// interactable. For example, with the trophy button disabled, +1 from fairy (5) lands on
        /// trophy (6), is not interactable, and moves on to ranch (7).
        /// </summary>
        void AddCursor(int add)
        {
            do
            {
                _cursorIndex += add;
                if (_cursorIndex < 0)
                {
                    _cursorIndex = _buttons.Length - 1;
                }
                else if (_cursorIndex >= _buttons.Length)
                {
                    _cursorIndex = 0;
                }
            } while (!CurrentButton.IsInteractable());

            SetCursor(_cursorIndex);
        }

        public override void SetIsNewSellingItem(bool value)
        {
            // Badges are shown or hidden through alpha, so the layout does not change.
            _shopBadgeGroup.alpha = value ? 1 : 0;
        }

        public override void SetIsNewRegisteredEnemy(bool value)
        {
            _ranchBadgeGroup.alpha = value ? 1 : 0;
        }

        public override void SetIsNewDungeonItem(bool value)
        {
            _dungeonBadgeGroup.alpha = value ? 1 : 0;
        }

        public override void SetGold(int value)
        {
            // Formats the gold with ToSeparateString and a trailing "G".
            _goldValueText.text = $"{value.ToSeparateString()}G";
        }

        /// <summary>
        /// A null value hides the expedition timer, a negative value shows the finished text, and
        /// any other value shows the remaining time; for example, -1 second shows finished.
        /// </summary>
        public override void SetRemainingTime(TimeSpan? value)
        {
            _expeditionTimeGroup.SetActive(value != null);

            if (value != null)
            {
                if (value.Value < TimeSpan.Zero)
                {
                    _expeditionTimeText.text = TermDefinition.HomePage.ExpeditionStatusFinished;
                }
                else
                {
                    _expeditionTimeText.text = value.Value.Format();
                }
            }
        }

        public override void SetCanAcquisitionBread(bool value)
        {
            // Only one fairy icon shows at a time: the bread icon when bread can be acquired,
            // otherwise the tips icon.
            _fairyBreadIconImage.color = value ? Color.white : Color.clear;
            _fairyTipsIconImage.color = !value ? Color.white : Color.clear;
        }

        public override void SetIsBoosting(bool value)
        {
            // The boost button's animator plays its on or off state through the "IsOn" flag.
            _boostButton.GetComponent<Animator>().SetBool("IsOn", value);
        }
    }
}
