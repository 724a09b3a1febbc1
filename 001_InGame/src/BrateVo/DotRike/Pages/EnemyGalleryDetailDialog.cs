/*
 * Shows one unlocked enemy's gallery entry in a dialog and lets the player step through the other
 * unlocked entries. The model keeps an index into the entry array and publishes the current entry
 * through EnemyAchievement. The Left/Right buttons call AddIndex, and the resulting property
 * change comes back through SourcePropertyChangedEvent to SetEnemyAchievement, which fills the
 * texts and rebuilds the animated character. StartInternal must fetch the render-texture parent
 * before OnStart runs, because the first SetEnemyAchievement creates the character under it. One
 * cancellation source is shared by the idle and nudge coroutines, so starting one stops the other.
 */
using WelneLio;
using WelneLio.UI.Controls;

using System;
using System.Linq;

using UnityEngine;
using System.ComponentModel;
using System.Collections;
using System.Threading;
using UnityEngine.UI;

using GeneratedCommon.Tasks;
using BrateVo.DotRike.UI;
using BrateVo.DotRike.Game;
using InGame;

namespace BrateVo.DotRike.Pages
{
    public class EnemyGalleryDetailDialogModel
        : WelneLio.ComponentModel.DisposeOnDetachingBindableBase
    {
        /// <summary>
        /// Entries in gallery order; locked ones stay in the array but are skipped when stepping.
        /// </summary>
        private readonly EnemyGallerySelectionContentModel[] _contentModels;
        private int _index = 0;
        public bool PrevButtonEnable { get; private set; }
        public bool NextButtonEnable { get; private set; }
        /// <summary>
        /// Both arrows show together only when more than one entry is unlocked: three unlocked
        /// entries show both, a single one hides both. AddIndex(0) publishes the starting entry,
        /// but a step of 0 never moves the index, so the given index must name an unlocked entry
        /// once wrapped, or the loop never ends.
        /// </summary>
        public EnemyGalleryDetailDialogModel(int index, EnemyGallerySelectionContentModel[] contentModels)
        {
            _contentModels = contentModels;
            _index = index;
            NextButtonEnable =
            PrevButtonEnable = _contentModels.Count(x => x.IsUnlocked) > 1;
            AddIndex(0);
        }

        /// <summary>
        /// Steps by value until it lands on an unlocked entry, wrapping at both ends, then
        /// publishes that entry. With five entries where only 0 and 2 are unlocked, AddIndex(1)
        /// from 2 goes to 3, then 4, wraps to 0 and stops. At least one entry must be unlocked for
        /// the loop to end. Wrapping resets to 0 or to the last slot instead of taking a remainder,
        /// so steps of -1, 0 or 1 are assumed.
        /// </summary>
        public void AddIndex(int value)
        {
            do
            {
                _index += value;
                if (_index >= _contentModels.Length)
                {
                    _index = 0;
                }
                else if (_index < 0)
                {
                    _index = _contentModels.Length - 1;
                }
            }
            while (_contentModels[_index].IsUnlocked == false);
            EnemyAchievement = _contentModels[_index].EnemyAchievement;
        }

        /// <summary>
        /// Event args cached once and reused for every change notification of EnemyAchievement.
        /// </summary>
        private static readonly PropertyChangedEventArgs EnemyAchievementProperty = new PropertyChangedEventArgs(nameof(EnemyAchievement));

        private struct NotifyRecord
        {
            public GalleryAchievementEnemy EnemyAchievement;
        };

        NotifyRecord _value;
        public GalleryAchievementEnemy EnemyAchievement
        {
            get { return _value.EnemyAchievement; }
            // The dialog listens for this property's name to redraw the entry.
            set { this.SetProperty(ref _value.EnemyAchievement, value, EnemyAchievementProperty); }
        }
    }

    [DataContextType(typeof(EnemyGalleryDetailDialogModel))]
    public class EnemyGalleryDetailDialog
        : TaskNavigation.Navigatables.Dialogs.DialogBase
        , IDataContextType
        , Dialog.IDialogUser
        , IComposite
        , IAudioConsumer
    {
        [SerializeField]
        private Text _titleText = null;

        [SerializeField]
        private RawImage _characterRenderRawImage = null;

        [SerializeField]
        private CommonButton _prevButton = default;
        [SerializeField]
        private CommonButton _nextButton = default;

        [SerializeField]
        private CommonButton _nudgeButton = default;

        [SerializeField]
        private Text _typeLabelText = null;
        [SerializeField]
        private Text _typeValueText = null;
        [SerializeField]
        private Text _killedCountLabelText = null;
        [SerializeField]
        private Text _killedCountValueText = null;
        [SerializeField]
        private Text _crystalCountLabelText = null;
        [SerializeField]
        private Text _crystalCountValueText = null;
        [SerializeField]
        private Text _crystalDescriptionText = null;
        [SerializeField]
        private Text _descriptionText = null;

        [SerializeField]
        private CommonButton _closeButton = default;

        /// <summary>
        /// Parent of the render-texture camera view; each character object is created under it.
        /// </summary>
        private Transform _spriteStudioView;
        /// <summary>
        /// Character currently shown; disposed and replaced on each entry change, and disposed on
        /// destroy.
        /// </summary>
        private SSCharacter _character;
        /// <summary>
        /// Controls whichever idle or nudge coroutine is running; it is cancelled before a new one
        /// starts.
        /// </summary>
        private CancellationTokenSource _cts;

        System.Type IDataContextType.DataContextType { get { return typeof(EnemyGalleryDetailDialogModel); } }

        public EnemyGalleryDetailDialogModel ViewModel { get { return (EnemyGalleryDetailDialogModel)DataContext; } }

        /// <summary>
        /// Arrow handlers are held in DataContextDisposables and call AddIndex on the model passed
        /// in here.
        /// </summary>
        private void SetBindingThis(EnemyGalleryDetailDialogModel value)
        {
            var pad = this.GetDataBagValue<GamePadController>();
            _prevButton.gameObject.SetActive(value.PrevButtonEnable);
            pad.ClickButtonDown(GamePadController.ButtonType.Left, _prevButton, DataContextDisposables, () => value.AddIndex(-1));
            _nextButton.gameObject.SetActive(value.NextButtonEnable);
            pad.ClickButtonDown(GamePadController.ButtonType.Right, _nextButton, DataContextDisposables, () => value.AddIndex(1));
        }

        private void SetEnemyAchievement(GalleryAchievementEnemy value)
        {
            var achivement = value;
            var master = achivement.EnemyMaster;
            _titleText.text = master.Name;
            _typeValueText.text = master.Type.Format();
            _killedCountValueText.text = string.Format(TermDefinition.EnemyGalleryDetailDialog.KilledCountsFormat, achivement.KilledCount.ToSeparateString());
            // The crystal section applies only to enemies with a drop entry of positive
            // probability. Otherwise the count reads NotDropped and the description is emptied, so
            // text from an earlier entry does not remain.
            if (master.DropCrystal != null && master.DropCrystal.Probability > 0)
            {
                _crystalCountValueText.text = string.Format(TermDefinition.EnemyGalleryDetailDialog.CrystalCountsFormat, achivement.CrystalDroppedCount.ToSeparateString());
                var crystal = master.DropCrystal.ItemMaster;
                _crystalDescriptionText.text = TermDefinition.EnemyGalleryDetailDialog.CrystalDescription;
                // The description prefix is set first, and the item's description is appended only
                // once at least one crystal has dropped.
                if (achivement.CrystalDroppedCount > 0)
                {
                    _crystalDescriptionText.text += crystal.Description;
                }
                else
                {
                    // マスクしておく
                    // 未発見の情報の遷移でのパターン
                    _crystalDescriptionText.text += "???";
                }
            }
            else
            {
                _crystalCountValueText.text = TermDefinition.EnemyGalleryDetailDialog.NotDropped;
                _crystalDescriptionText.text = "";
            }
            _descriptionText.text = master.Description;
            CreateSSCharacter(master);
        }

        /// <summary>
        /// Covers both binding orders: the subscriptions handle a model assigned later, and the
        /// trailing check handles one already present at start.
        /// </summary>
        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                    return;

                SetBindingThis(ViewModel);
                SetEnemyAchievement(ViewModel?.EnemyAchievement);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case "EnemyAchievement":
                        SetEnemyAchievement(ViewModel?.EnemyAchievement);
                        break;
                    // The arrow flags are set only in the model constructor, so these cases have
                    // nothing to redo.
                    case "PrevButtonEnable":
                        break;
                    case "NextButtonEnable":
                        break;
                }
            });

            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetEnemyAchievement(ViewModel?.EnemyAchievement);
            }
        }

        /// <summary>
        /// Hides the ad banner for the dialog's lifetime; OnDestroyInternal shows it again, keeping
        /// the two calls paired.
        /// </summary>
        protected override void AwakeInternal()
        {
            base.AwakeInternal();
            this.GetDataBagValue<AdManager>().PushAndHideAdBanner();
        }

        protected override void OnDestroyInternal()
        {
            base.OnDestroyInternal();
            this.GetDataBagValue<AdManager>().PopAndShowAdBanner();
            if (_character != null)
                _character.Dispose();
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            // Must be set before OnStart, because SetEnemyAchievement, run from OnStart when a
            // model is present, creates the character under this transform.
            _spriteStudioView = this.GetDataBagValue<Transform>("SpriteStudioRenderTextureCameraView");
            // Removes objects left under the shared view so only this dialog's character renders.
            // Unity defers Destroy to the end of the frame, so the children can still be iterated
            // here.
            foreach (var item in _spriteStudioView)
            {
                Destroy(((Transform)item).gameObject);
            }
            OnStart();

            this.Play(ResourceModel.SoundEffects.SystemOpenDialog);

            _typeLabelText.text = TermDefinition.EnemyGalleryDetailDialog.Type;
            _killedCountLabelText.text = TermDefinition.EnemyGalleryDetailDialog.KilledCounts;
            _crystalCountLabelText.text = TermDefinition.EnemyGalleryDetailDialog.CrystalCounts;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = ResourceModel.SoundEffects.SystemCancel;

            _nudgeButton.Sound = ResourceModel.SoundEffects.EnemyDamage;

            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());
        }

        /// <summary>
        /// Runs on every entry change. It disposes the previous character and builds the new one
        /// asleep with its status icon hidden. It then wraps the character in a TurnCharacter, so
        /// dragging the nudge button turns it, and restarts the idle coroutine.
        /// </summary>
        private void CreateSSCharacter(EnemyMaster master)
        {
            if (_character != null)
                _character.Dispose();
            _character = SSCharacter.Create(CharacterType.HomeEnemy, master.ImageId, _spriteStudioView);
            _character.UpdatePosition(_spriteStudioView.position);
            _character.UpdateScale(Vector3.one);
            _character.OnStatusAdded(StatusType.Sleep);
            _character.DeactivateStatusIcon();

            var turnCharacter = new TurnCharacter(_character, _nudgeButton.UIButton.gameObject);


            // Stops the coroutine still driving the old character before the new one starts.
            if (_cts != null)
                _cts.Cancel();
            _cts = NavigationToken.ToCancellationTokenSourceOneWay();
            TaskHelper.StartCoroutine(WaitAnimationIterator(turnCharacter, _cts.Token), _cts.Token, gameObject);


            // Pressing A or clicking the nudge button cancels the running coroutine and plays the
            // nudge sequence in its place.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(
                GamePadController.ButtonType.A,
                _nudgeButton,
                DataContextDisposables,
                () =>
                {
                    if (_cts != null)
                        _cts.Cancel();
                    _cts = NavigationToken.ToCancellationTokenSourceOneWay();
                    TaskHelper.StartCoroutine(WaitNudgeAnimationIterator(turnCharacter, _cts.Token), _cts.Token, gameObject);
                });
        }


        /// <summary>
        /// Idle loop: wait, attack in the current facing, wait for the animation, then walk in
        /// place, repeating until cancelled. After ten attacks, the eleventh pass ends the loop.
        /// Either way, the tail returns the character to sleep with its facing reset.
        /// </summary>
        private IEnumerator WaitAnimationIterator(TurnCharacter turnCharacter, CancellationToken ct)
        {
            int loopCount = 0;
            while (!ct.IsCancellationRequested)
            {
                // The int overload of Random.Range excludes the upper bound, so the delay is 3 or
                // 4.
                yield return TaskHelper.Delay(UnityEngine.Random.Range(3, 5), this, ct);
                if (ct.IsCancellationRequested)
                    break;
                // Passes for the 1st through 10th attack and stops the loop on the 11th pass.
                if (++loopCount > 10)
                    break;
                _character.PlayAttack(turnCharacter.Dir);
                yield return TaskHelper.StartCoroutine(_character.WaitAnimation(), ct, gameObject);
                if (ct.IsCancellationRequested)
                    break;
                _character.PlayWalk(turnCharacter.Dir, 1f, false);
            }
            // Reached on cancellation or at the attack limit; restores the sleeping state set up
            // in CreateSSCharacter.
            turnCharacter.ResetDir();
            _character.ActivateStatusIcon();
            _character.PlaySleep();
        }

        /// <summary>
        /// Plays a damage reaction in the current facing, then hands over to the idle loop with the
        /// same token, so the attack count starts again from zero.
        /// </summary>
        private IEnumerator WaitNudgeAnimationIterator(TurnCharacter turnCharacter, CancellationToken ct)
        {
            _character.DeactivateStatusIcon();
            _character.PlayDamage(turnCharacter.Dir);
            yield return TaskHelper.StartCoroutine(_character.WaitAnimation(), ct, gameObject);
            if (ct.IsCancellationRequested)
                yield break;
            _character.PlayWalk(turnCharacter.Dir, 1f, false);
            yield return WaitAnimationIterator(turnCharacter, ct);
        }

    }
}
