/*
 * Shows the acquisition conditions for a dungeon's achievements from a dictionary keyed by
 * achievement type. Each entry activates one content group and shows as many toggles in that group
 * as there are entries. It turns on the toggle at the entry's own index and writes the formatted
 * label. Content is filled on start when a model is present, on each change to a non-null data
 * context, and when the model reports a DungeonAchievement change. Start also plays the open
 * sound, sets the title and close texts, and binds game pad B to the close button.
 */
using BrateVo.DotRike.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TaskNavigation;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using WelneLio;
using WelneLio.UI.Controls;

namespace BrateVo.DotRike
{
    public class AchievementDetailDialogModel : GeneratedCommon.Data.BindableBase
    {
        public Dictionary<DungeonAchievementType, bool> DungeonAchievement { get; private set; }

        public AchievementDetailDialogModel(Dictionary<DungeonAchievementType, bool> achievement)
        {
            DungeonAchievement = achievement;
        }
    }

    [DataContextType(typeof(AchievementDetailDialogModel))]
    public class AchievementDetailDialog : DialogBase, IDataContextType, IAudioConsumer, WelneLio.UI.Controls.IComposite
    {
        /// <summary>
        /// Serialized UI for one achievement slot: the group root to activate, its row of toggles,
        /// and its label.
        /// </summary>
        [Serializable]
        private struct AchievementProperty
        {
            [SerializeField]
            private GameObject _group;
            [SerializeField]
            private Toggle[] _toggle;
            [SerializeField]
            private Text _text;

            public GameObject Group => _group;
            public Toggle[] Toggle => _toggle;
            public Text Text => _text;
        }

        [SerializeField]
        private Text _titleText;
        [SerializeField]
        private AchievementProperty[] _achivementContent;
        [SerializeField]
        private CommonButton _closeButton;

        Type IDataContextType.DataContextType => typeof(AchievementDetailDialogModel);

        /// <summary>
        /// ゲッタ
        /// </summary>
        public AchievementDetailDialogModel ViewModel => (AchievementDetailDialogModel)this.DataContext;

        /// <summary>
        /// ルールを設定する
        /// </summary>
        private void SetDungeonAchievement(Dictionary<DungeonAchievementType, bool> value)
        {
            // With three entries, groups 0 to 2 become active, each shows toggles 0 to 2, and
            // group 1 turns on toggle 1, so each group marks its own position. Toggles are never
            // turned off here, and _achivementContent and every Toggle array need at least
            // value.Count elements.
            for (int i = 0; i < value.Count; i++)
            {
                var achievement = value.ElementAt(i);
                _achivementContent[i].Group.SetActive(true);
                for (int j = 0; j < value.Count; j++)
                {
                    _achivementContent[i].Toggle[j].gameObject.SetActive(true);
                }
                _achivementContent[i].Toggle[i].isOn = true;
                _achivementContent[i].Text.text = achievement.Key.Format();
            }
        }

        /// <summary>
        /// スタート
        /// </summary>
        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }
                // The null check above has already passed, so the model's dictionary is passed
                // directly.
                SetDungeonAchievement(ViewModel?.DungeonAchievement);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    // Refreshes the slots when the model raises a change for its dictionary
                    // property.
                    case nameof(AchievementDetailDialogModel.DungeonAchievement):
                        SetDungeonAchievement(ViewModel?.DungeonAchievement);
                        break;
                    default:
                        break;
                }
            });
            // Handles a model that is already set when the dialog starts.
            if (ViewModel != null)
            {
                SetDungeonAchievement(ViewModel?.DungeonAchievement);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            this.OnStart();
            this.Play(ResourceModel.SoundEffects.SystemOpenDialog);
            _titleText.text = TermDefinition.DungeonDetailDialog.AcquisitionCondition;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = ResourceModel.SoundEffects.SystemCancel;

            // Game pad B clicks the close button and closes the dialog; the registration is held
            // in Disposables.
            var gamePad = this.GetDataBagValue<GamePadController>();
            gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());
        }
    }
}
