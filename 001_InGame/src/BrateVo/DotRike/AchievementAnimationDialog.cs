/*
 * Plays an achievement reveal for a dungeon. The model holds each achievement's earlier and
 * current reached state. The dialog fills its icon and text slots from the earlier dictionary and
 * marks achievements that were already reached with a "Pre" trigger. It then fires "New" triggers,
 * with a sound, one slot at a time for every achievement whose state differs, and closes itself
 * when done. The animation starts from OnStart when a model is present. StartAnimationIterator
 * must fill the two changed-animator lists before PlayAnimationIterator consumes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using GeneratedCommon.Tasks;
using BrateVo.DotRike.UI;
using WelneLio;

namespace BrateVo.DotRike
{
    /// <summary>
    /// ルール演出のViewModel
    /// </summary>
    public class AchievementAnimationDialogModel : GeneratedCommon.Data.BindableBase
    {
        /// <summary>
        /// Slot order follows this dictionary's enumeration order, so entry i drives icon, text and
        /// animator index i.
        /// </summary>
        public Dictionary<DungeonAchievementType, bool> PrevAchievement;
        /// <summary>
        /// Must contain every key of PrevAchievement, because the indexer lookup in
        /// StartAnimationIterator throws KeyNotFoundException for a missing key.
        /// </summary>
        public Dictionary<DungeonAchievementType, bool> NowAchievement;

        public AchievementAnimationDialogModel(Dictionary<DungeonAchievementType, bool> prevAchievement, Dictionary<DungeonAchievementType, bool> nowAchievement)
        {
            PrevAchievement = prevAchievement;
            NowAchievement = nowAchievement;
        }
    }

    /// <summary>
    /// ルール演出のView
    /// </summary>
    [DataContextType(typeof(AchievementAnimationDialogModel))]
    public class AchievementAnimationDialog : DialogBase, IDataContextType, IAudioConsumer, WelneLio.UI.Controls.IComposite
    {
        [SerializeField]
        private CanvasGroup _contentCanvasGroup;
        /// <summary>
        /// The icon, animator and text arrays are indexed in parallel and each needs at least as
        /// many elements as PrevAchievement has entries.
        /// </summary>
        [SerializeField]
        private Image[] _achievementIcons;
        [SerializeField]
        private Animator[] _iconAnimators;
        [SerializeField]
        private Text[] _achievementTexts;
        [SerializeField]
        private Animator[] _textAnimators;

        /// <summary>
        /// Holds the animators of slots whose reached state differs between earlier and now. The
        /// two lists are added to together, so they always have equal length and matching order for
        /// PlayAnimationIterator.
        /// </summary>
        List<Animator> _newIconAnimators = new List<Animator>();
        List<Animator> _newTextAnimators = new List<Animator>();

        Type IDataContextType.DataContextType => typeof(AchievementAnimationDialogModel);

        /// <summary>
        /// ゲッタ
        /// </summary>
        public AchievementAnimationDialogModel ViewModel => (AchievementAnimationDialogModel)this.DataContext;

        /// <summary>
        /// ルールセット
        /// </summary>
        private void SetBindingThis(AchievementAnimationDialogModel value)
        {
            // Runs the whole animation as one task and closes the dialog only after that task
            // completes.
            this.StartAnimationAsync(value)
                .Then(_ => Close());
        }

        /// <summary>
        /// スタート
        /// </summary>
        private void OnStart()
        {
            // Replays the animation each time a non-null model is assigned after start.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }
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
            // Handles a model that is already set when the dialog starts.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            this.OnStart();
        }

        /// <summary>
        /// ルール演出開始
        /// </summary>
        public Task StartAnimationAsync(AchievementAnimationDialogModel value)
        {
            return TaskHelper.StartCoroutine(this.StartAnimationIterator(value));
        }

        /// <summary>
        /// ルール演出iterator
        /// </summary>
        private IEnumerator StartAnimationIterator(AchievementAnimationDialogModel value)
        {
            // Shows one slot per earlier achievement. The same label goes to the slot's Text and
            // to the last Text returned by GetComponentsInChildren. That call includes the
            // component itself, so with no child Text the slot's own Text is written twice.
            for (int i = 0; i < value.PrevAchievement.Count; i++)
            {
                _achievementIcons[i].gameObject.SetActive(true);
                _achievementTexts[i].gameObject.SetActive(true);
                var achievement = value.PrevAchievement.ElementAt(i);
                var shadowText = _achievementTexts[i].GetComponentsInChildren<Text>(true).Last();
                var term = achievement.Key.Format();
                _achievementTexts[i].text = term;
                shadowText.text = term;
            }
            // Content becomes visible only after every label has been written.
            _contentCanvasGroup.alpha = 1;

            // Clears animators from an earlier run so a repeated animation does not trigger stale
            // slots.
            _newIconAnimators.Clear();
            _newTextAnimators.Clear();
            for (int i = 0; i < value.PrevAchievement.Count; i++)
            {
                var achievement = value.PrevAchievement.ElementAt(i);
                var iconAnimator = _iconAnimators[i];
                var textAnimator = _textAnimators[i];
                var isReachedNow = value.NowAchievement[achievement.Key];
                // If the state is unchanged and reached, the slot gets "Pre". If it is unchanged
                // and unreached, it gets no trigger. Any change is queued for "New", for example
                // earlier false and now true, or earlier true and now false.
                if (achievement.Value == isReachedNow)
                {
                    if (isReachedNow)
                    {
                        iconAnimator.SetTrigger("Pre");
                        textAnimator.SetTrigger("Pre");
                    }
                }
                else
                {
                    _newIconAnimators.Add(iconAnimator);
                    _newTextAnimators.Add(textAnimator);
                }
            }

            // Waits half a second after the "Pre" triggers before the new reveals begin.
            yield return TaskHelper.Delay(0.5f, this);

            yield return TaskHelper.StartCoroutine(this.PlayAnimationIterator());
        }

        /// <summary>
        /// アニメーションiterator
        /// </summary>
        private IEnumerator PlayAnimationIterator()
        {
            // Each queued pair gets "New", the sound plays 0.1 s later, then there is a 0.5 s
            // wait. Three new achievements take 1.8 s, plus the final 2 s hold before the task
            // completes and Close runs.
            for (int i = 0; i < _newIconAnimators.Count(); i++)
            {
                _newIconAnimators[i].SetTrigger("New");
                _newTextAnimators[i].SetTrigger("New");
                yield return TaskHelper.Delay(0.1f, this);
                //SE再生
                this.Play(ResourceModel.SoundEffects.EffectGoodness2);
                yield return TaskHelper.Delay(0.5f, this);
            }

            yield return TaskHelper.Delay(2f, this);
        }
    }
}
