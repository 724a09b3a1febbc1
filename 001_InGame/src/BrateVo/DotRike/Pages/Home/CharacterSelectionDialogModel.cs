/*
 * Holds the data behind the character-selection dialog. One content model is built per selectable
 * character, optionally filtered to the characters approved for a dungeon. The dialog model tracks
 * a selected index, and each change of that index publishes a new (base, selected) pair, fresh
 * next/previous availability and a new render-character view model for the dialog to display.
 * Unlock state is always read live from CharacterModel, and updates to the unlocked ids are
 * re-announced through BaseAndSelectedContent.
 */
namespace BrateVo.DotRike.Pages.Home
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using GeneratedCommon.Data;
    using InGame;
    using WelneLio;
    using WelneLio.ComponentModel;
    using WelneLio.Inventories;
    using BrateVo.DotRike.Game.Children;
    using UniRx;

    /// <summary>
    /// Describes one character entry. Index is its position in the filtered list that
    /// CharacterSelectionDialogModel builds, so it equals the entry's slot in ContentModels.
    /// </summary>
    public class CharacterSelectionContentModel : DisposeOnDetachingBindableBase
    {
        #region Fields
        private readonly CharacterModel _characterModel;
        #endregion

        #region Methods
        // 現在のキャラクタを何番目に表示するか
        public int Index { get; private set; }

        public CharacterMaster Master { get; private set; }

        public UnlockConditionPaid Paid { get; private set; }

        public string ActorPath { get; private set; }

        public int ImageId => this.Master.ImageId;
        public string CharacterName => this.Master.Name;
        public string Description => this.Master.Description;

        /// <summary>
        /// Evaluated on every read, so it reflects unlocks made while the dialog is open, such as a
        /// completed purchase.
        /// </summary>
        public bool IsUnLockd => _characterModel.IsUnlocked(this.Master.Id);

        /// <summary>
        /// Null when the master has no ability list or an empty one.
        /// </summary>
        public Ability Ability => this.Master.Abilities?.FirstOrDefault();

        public CharacterSelectionContentModel(int index, CharacterMaster master, CharacterModel characterModel, GameSettingMasterDrama drama)
        {
            this.Index = index;
            _characterModel = characterModel;
            this.Master = master;
            // The paid unlock condition is looked up once here. The dialog treats null as "not
            // purchasable" and shows the unlock message instead.
            this.Paid = this.Master.GetUnlockConditionPaid();

            this.ActorPath = $"Drama/{DramaActorDisplayExtensions.GetPortraitPath(this.Master.Actor, drama)}";
        }
        #endregion
    }

    public class CharacterSelectionDialogModel : DisposeOnDetachingBindableBase
    {
        #region ObservableProperty
        /// <summary>
        /// Backing storage for the three notifying properties. The _value field is passed by
        /// reference to SetProperty.
        /// </summary>
        private struct NotifyRecord
        {
            public CharacterSelectionContentModel[] ContentModels;
            public Tuple<CharacterSelectionContentModel, CharacterSelectionContentModel> BaseAndSelectedContent;
            public RenderCharacterViewModel RenderCharacter;
        }
        #endregion

        #region Fields
        private DungeonMaster _dungeonMaster;
        private ItemModel _itemModel;
        private int _selectedIndex;
        private CharacterSelectionContentModel _baseCharacter;
        #endregion

        #region Methods

        public Item EquipedWeapon => _itemModel.EquippedWeapon;
        public Item EquipedShield => _itemModel.EquippedShield;
        public ItemMaster EquipedHeadgear => _itemModel.GetEquippedHeadgear(this.SelectedContentModel.Master.Id);

        /// <summary>
        /// True only when another entry follows the current one. For example, with 3 entries and
        /// index 2, 3 &lt; 3 is false.
        /// </summary>
        public bool CanSelectNext => (_selectedIndex + 1) < this.ContentModels.Length;
        public bool CanSelectPrev => _selectedIndex > 0;

        public CharacterSelectionDialogModel(MasterRepository masters,
            CharacterModel characterModel,
            ItemModel itemModel,
            DungeonModel dungeonModel
            , int? dungeonMasterId
            , int baseCharacterMasterId
            , int? selectedCharacterMasterId)
        {
            // Must run before ToContentModels, which reads _dungeonMaster to filter the
            // characters.
            _dungeonMaster = dungeonMasterId.HasValue ? masters.GetDungeon(dungeonMasterId.Value) : null;
            _itemModel = itemModel;
            this.ContentModels = this.ToContentModels(masters.Characters, characterModel, masters.DramaSettingMaster).ToArray();

            // 先に基準となるキャラクターの index に選択しておく
            var baseContent = this.ContentModels.FirstOrDefault(x => x.Master.Id == baseCharacterMasterId);
            if (baseContent != null)
            {
                // If the base character is not in the filtered list, _selectedIndex stays at 0 and
                // the first entry becomes the base.
                _selectedIndex = baseContent.Index;
            }

            _baseCharacter = this.ContentModels[_selectedIndex];

            // 旧キャラが選択されていたという場合は差し替え
            if (selectedCharacterMasterId != null && baseCharacterMasterId != selectedCharacterMasterId.Value)
            {
                var removedC = this.ContentModels.FirstOrDefault(x => x.Master.Id == selectedCharacterMasterId.Value);
                if (removedC != null)
                {
                    _selectedIndex = removedC.Index;
                }
            }

            // Publishes the initial pair, the navigation flags and the render character before any
            // view binds to this model.
            this.OnSelectedCharacterChanged();

            this.Disposables.Add(characterModel.UnlockedCharacterIds.ItemUpdated().Subscribe(_ =>
            {
                // The tuple is not replaced here. The notification only prompts the view to
                // re-read IsUnLockd and swap the change/unlock buttons.
                OnPropertyChanged(nameof(BaseAndSelectedContent));
            }));
        }

        private IEnumerable<CharacterSelectionContentModel> ToContentModels(IEnumerable<CharacterMaster> characterMasters, CharacterModel characterModel, GameSettingMasterDrama drama)
        {
            // With an approved-id list, only masters whose id appears in that list are kept, in
            // master order. Numbering happens after filtering, so Index values run 0..n-1 without
            // gaps.
            return (_dungeonMaster != null && _dungeonMaster.ApprovedCharacterIds != null
              ? characterMasters.Where(x => _dungeonMaster.ApprovedCharacterIds.Any(y => x.Id == y))
              : characterMasters)
              .Select((x, i) => new CharacterSelectionContentModel(i, x, characterModel, drama));
        }

        public void SelectNextCharacter()
        {
            if (!this.CanSelectNext) return;

            // 次のキャラクターを表示する
            ++_selectedIndex;
            this.OnSelectedCharacterChanged();
        }

        public void SelectPrevCharacter()
        {
            if (!this.CanSelectPrev) return;

            // 前のキャラクターを表示する
            --_selectedIndex;
            this.OnSelectedCharacterChanged();
        }

        /// <summary>
        /// Builds a new tuple on every change. An index past the end publishes a null selection and
        /// returns early, without raising the navigation flags or updating the render character.
        /// </summary>
        private void OnSelectedCharacterChanged()
        {
            if (_selectedIndex >= this.ContentModels.Length)
            {
                this.BaseAndSelectedContent = new Tuple<CharacterSelectionContentModel, CharacterSelectionContentModel>(_baseCharacter, null);
                return;
            }

            this.BaseAndSelectedContent = new Tuple<CharacterSelectionContentModel, CharacterSelectionContentModel>(_baseCharacter, this.SelectedContentModel);

            OnPropertyChanged(nameof(this.CanSelectNext));
            OnPropertyChanged(nameof(this.CanSelectPrev));

            UpdateRenderCharacter();
        }

        private void UpdateRenderCharacter()
        {
            // The weapon and shield come from the shared equipment, while headgear is looked up
            // per selected character id.
            var vWeaponMaster = _itemModel.EquippedWeapon?.ItemMaster;
            var vShieldMaster = _itemModel.EquippedShield?.ItemMaster;
            var vHeadgearMaster = _itemModel.GetEquippedHeadgear(this.SelectedContentModel.Master.Id);
            this.RenderCharacter = new RenderCharacterViewModel(this.SelectedContentModel.Master.ImageId,
                vWeaponMaster,
                vShieldMaster,
                vHeadgearMaster,
                RenderCharacterViewModel.InitialRenderCharacterState.None
            );
        }

        /// <summary>
        /// Throws if _selectedIndex is outside ContentModels. Callers keep it in range through
        /// CanSelectNext and CanSelectPrev.
        /// </summary>
        public CharacterSelectionContentModel SelectedContentModel => this.ContentModels[_selectedIndex];

        private static readonly PropertyChangedEventArgs ContentModelsProperty = new PropertyChangedEventArgs(nameof(ContentModels));
        public CharacterSelectionContentModel[] ContentModels {
            get { return _value.ContentModels; }
            set { base.SetProperty(ref _value.ContentModels, value, ContentModelsProperty); }
        }
        private static readonly PropertyChangedEventArgs BaseAndSelectedContentProperty = new PropertyChangedEventArgs(nameof(BaseAndSelectedContent));
        public Tuple<CharacterSelectionContentModel, CharacterSelectionContentModel> BaseAndSelectedContent {
            get { return _value.BaseAndSelectedContent; }
            set { base.SetProperty(ref _value.BaseAndSelectedContent, value, BaseAndSelectedContentProperty); }
        }
        private static readonly PropertyChangedEventArgs RenderCharacterProperty = new PropertyChangedEventArgs(nameof(RenderCharacter));
        public RenderCharacterViewModel RenderCharacter {
            get { return _value.RenderCharacter; }
            set { base.SetProperty(ref _value.RenderCharacter, value, RenderCharacterProperty); }
        }
        private NotifyRecord _value;
        #endregion
    }
}
