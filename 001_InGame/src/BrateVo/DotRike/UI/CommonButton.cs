/*
 * Wraps a Unity Button so each click plays the button's sound and then publishes the click through
 * _Click. The label is the first Text found among the children, inactive ones included.
 * SetInteractable switches the interactable state without the color fade, then restores the fade
 * duration one frame later.
 */
using System.Linq;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.Audio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.UI
{
    public class CommonButton : CommonView, IAudioConsumer
    {
        public IPlayList Sound
        {
            get { return _sound; }
            set { _sound = value; }
        }
        /// <summary>
        /// Every button uses the system OK sound unless a different playlist is assigned.
        /// </summary>
        IPlayList _sound = SoundEffects.SystemOk;

        Button _uiButton;
        public Button UIButton
        {
            get
            {
                if (_uiButton == null)
                {
                    _uiButton = GetComponent<Button>();
                }
                return _uiButton;
            }
        }

        protected override void AwakeInternal()
        {
            base.AwakeInternal();

            // ボタンSEシステムへ橋渡し
            UIButton.onClick.AddListener(() =>
            {
                this.Play(Sound);
                _Click.OnNext(this);
            });
        }

        Text _text;
        public Text Text
        {
            get
            {
                if (_text == null)
                {
                    // A miss leaves _text null, so each later read searches the children again.
                    var texts = GetComponentsInChildren<Text>(true);
                    if (texts.Any())
                    {
                        _text = texts[0];
                    }
                }
                return _text;
            }
        }

        public string Label
        {
            get
            {
                if (Text == null) return null;
                return Text.text;
            }
            set
            {
                // Writes only when the getter returns non-null, so with no child Text, or a null
                // text, the new value is dropped.
                if (Label != null)
                {
                    Text.text = value;
                }
            }
        }

        public bool Interactable
        {
            get { return UIButton.interactable; }
            set { UIButton.interactable = value; }
        }

        /// <summary>点滅が起こらないようにボタンの状態を切り替える</summary>
        public void SetInteractable(bool value)
        {
            // When the state would not change, the fade setting is left alone.
            if (Interactable == value) return;

            var colors = UIButton.colors;
            // Captured before zeroing, so the delayed restore writes back the duration that was in
            // effect before this call.
            var orgFadeDuration = colors.fadeDuration;
            // フェードをやめて即座に色を変えるようにする
            colors.fadeDuration = 0;
            UIButton.colors = colors;
            Interactable = value;

            // 見た目が変わってから色をもとに戻す
            TaskHelper.DelayFrame(1)
                .OnSuccess(() =>
                {
                    var c = UIButton.colors;
                    c.fadeDuration = orgFadeDuration;
                    UIButton.colors = c;
                }, this)
                .FireAndForget();
        }
    }
}
