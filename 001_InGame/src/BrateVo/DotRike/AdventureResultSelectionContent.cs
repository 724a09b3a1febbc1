/*
 * One entry in the adventure result list: it shows a rank as an icon or a number, the character
 * image, "new" and "protected" markers, a score or clear time, and the elapsed time, all read from
 * an AdventureResultSelectionContentModel. On start it subscribes to DataContext changes to refill
 * every field, and to property-change notifications from the model to refresh single fields. It
 * also fills the fields at once if a model is already set when it starts. Score and clear time are
 * written only by the full refresh, because the property switch has no case for them. The class
 * derives from CommonButton, so the whole entry is clickable.
 */
namespace BrateVo.DotRike
{
    using WelneLio;
    using WelneLio.UI.Controls;
    using BrateVo.DotRike.Dialog;
    using BrateVo.DotRike.UI;
    using System;
    using System.Collections.Generic;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// AdventureResultSelectionContentView component.
    /// </summary>
    [DataContextTypeAttribute(typeof(AdventureResultSelectionContentModel))]
    public class AdventureResultSelectionContent : CommonButton, IDataContextType, IDialogUser
    {
        [SerializeField]
        private GameObject _rankGroup;

        [SerializeField]
        private Image _rankIconImage;

        [SerializeField]
        private Text _rankText;

        /// <summary>
        /// SetRank asks SetSprite for a name from "Rank_01" to "Rank_03", which it looks up in this
        /// list.
        /// </summary>
        [SerializeField]
        private List<Sprite> _rankIconSprites = new List<Sprite>();

        [SerializeField]
        private Image _characterImage;

        [SerializeField]
        private Image _newIconImage;

        [SerializeField]
        private Text _scoreLabelText;

        [SerializeField]
        private Text _scoreValueText;

        [SerializeField]
        private Text _elapsedTimeText;

        [SerializeField]
        private Image _protectedIconImage;

        System.Type IDataContextType.DataContextType
        {
            get
            {
                return typeof(AdventureResultSelectionContentModel);
            }
        }

        /// <summary>
        /// AdventureResultSelectionContentModel view model.
        /// </summary>
        public AdventureResultSelectionContentModel ViewModel => (AdventureResultSelectionContentModel)DataContext;

        /// <summary>
        /// Set binding values to this view.
        /// </summary>
        private void SetBindingThis(AdventureResultSelectionContentModel value)
        {
            // Time-attack dungeons show the clear time instead of the score.
            if (value.IsTimeAttack)
            {
                _scoreLabelText.text = TermDefinition.AdventureResultSelectionContent.ScoreLabel;

                if (value.IsGameClear)
                {
                    // Time is built from the result's ElapsedSeconds, so only whole seconds are
                    // shown.
                    _scoreValueText.text = value.Time.FormatDigital();
                }
                else
                {
                    // Grey marks a time-attack run that did not clear and so has no time to show.
                    _scoreLabelText.color = Color.gray;
                    _scoreValueText.color = Color.gray;

                    _scoreValueText.text = "--:--";
                }
            }
            else
            {
                // Non-time-attack dungeons always show the score, whether or not the run cleared.
                _scoreLabelText.text = TermDefinition.Common.Score;
                _scoreValueText.text = value.Score.ToSeparateString();
            }
        }

        private void SetIsProtected(bool value)
        {
            _protectedIconImage.gameObject.SetActive(value);
        }

        private void SetRank(int value)
        {
            // Rank 0 hides the whole rank group. The history dialog builds every entry with rank
            // 0.
            if (value == 0)
            {
                _rankGroup.SetActive(false);
            }
            else if (1 <= value && value <= 3)
            {
                // Ranks 1 to 3 use a sprite instead of text. For example, rank 2 formats with D2
                // to "Rank_02".
                _rankGroup.SetActive(true);
                _rankIconImage.gameObject.SetActive(true);
                _rankText.gameObject.SetActive(false);
                _rankIconImage.SetSprite(_rankIconSprites, $"Rank_{value:D2}");
            }
            else
            {
                // Every other value, including ranks above 3 and negative numbers, shows as plain
                // text. For example, rank 12 shows "12".
                _rankGroup.SetActive(true);
                _rankIconImage.gameObject.SetActive(false);
                _rankText.text = value.ToString();
                _rankText.gameObject.SetActive(true);
            }
        }

        private void SetCharacterImageId(int value)
        {
            _characterImage.SetHeaderCharacterImage(value);
        }

        private void SetIsNew(bool value)
        {
            _newIconImage.gameObject.SetActive(value);
        }

        private void SetElapsedTime(string value)
        {
            _elapsedTimeText.text = value;
        }

        private void OnStart()
        {
            // Bind to the DataContext.
            this.DataContextChanged.Subscribe(dc =>
            {
                // Skips the refresh when the context was cleared, so the setters below read the
                // model without a null check.
                if (this.ViewModel == null) return;

                SetBindingThis(this.ViewModel);
                SetIsProtected(this.ViewModel != null && this.ViewModel.IsProtected);
                SetRank(this.ViewModel == null ? 0 : this.ViewModel.Rank);
                SetCharacterImageId(this.ViewModel == null ? 0 : this.ViewModel.CharacterImageId);
                SetIsNew(this.ViewModel != null && this.ViewModel.IsNew);
                SetElapsedTime(this.ViewModel == null ? null : this.ViewModel.ElapsedTime);
            });

            // IsProtected changes come from the model's ProtectedChanged subscription. Any
            // property name not listed here, such as Score or Time, is ignored.
            this.SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(AdventureResultSelectionContentModel.IsProtected):
                        SetIsProtected(this.ViewModel != null && this.ViewModel.IsProtected);
                        break;

                    case nameof(AdventureResultSelectionContentModel.Rank):
                        SetRank(this.ViewModel == null ? 0 : this.ViewModel.Rank);
                        break;

                    case nameof(AdventureResultSelectionContentModel.CharacterImageId):
                        SetCharacterImageId(this.ViewModel == null ? 0 : this.ViewModel.CharacterImageId);
                        break;

                    case nameof(AdventureResultSelectionContentModel.IsNew):
                        SetIsNew(this.ViewModel != null && this.ViewModel.IsNew);
                        break;

                    case nameof(AdventureResultSelectionContentModel.ElapsedTime):
                        SetElapsedTime(this.ViewModel == null ? null : this.ViewModel.ElapsedTime);
                        break;
                }
            });

            // If DataContext has been set at this timing, I believe the first notification of DataContext
            // is delayed due to the delay of the startup sequence.
            // To avoid a held state, initialize with this.ViewModel.
            if (this.ViewModel != null)
            {
                // This is the same full refresh as the DataContextChanged handler. If both run,
                // the fields are set twice to the same values.
                SetBindingThis(this.ViewModel);
                SetIsProtected(this.ViewModel != null && this.ViewModel.IsProtected);
                SetRank(this.ViewModel == null ? 0 : this.ViewModel.Rank);
                SetCharacterImageId(this.ViewModel == null ? 0 : this.ViewModel.CharacterImageId);
                SetIsNew(this.ViewModel != null && this.ViewModel.IsNew);
                SetElapsedTime(this.ViewModel == null ? null : this.ViewModel.ElapsedTime);
            }
        }

        /// <summary>
        /// Called when Start Methods.
        /// </summary>
        protected override void StartInternal()
        {
            // Bindings are made only when the component starts, so a model set earlier stays
            // unshown until this runs and the direct fill in OnStart catches up.
            base.StartInternal();

            this.OnStart();
        }
    }
}
