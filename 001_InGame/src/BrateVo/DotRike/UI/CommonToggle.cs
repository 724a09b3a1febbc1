/*
 * Wraps a Unity Toggle with a click sound, a label taken from the first child Text (inactive ones
 * included) and an observable of value changes. At start, a toggle without a group adopts a
 * ToggleGroup found on its own GameObject or a parent.
 */
using System;
using System.Linq;
using WelneLio;
using WelneLio.Audio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BrateVo.DotRike.UI {
    public class CommonToggle : CommonTangibleView, IAudioConsumer, IToggleContent
    {

        public IPlayList Sound
        {
            get { return _sound; }
            set { _sound = value; }
        }

        /// <summary>
        /// Every toggle uses the system OK sound unless a different playlist is assigned.
        /// </summary>
        IPlayList _sound = SoundEffects.SystemOk;

        Toggle _uIToggle;
        public Toggle UIToggle
        {
            get
            {
                return _uIToggle ?? (_uIToggle = GetComponent<Toggle>());
            }
        }

        public bool IsOn
        {
            get { return UIToggle.isOn; }
            set { UIToggle.isOn = value; }
        }

        public ToggleGroup Group
        {
            get { return UIToggle.group; }
            set { UIToggle.group = value; }
        }

        System.IObservable<bool> _isOnChanged;
        public System.IObservable<bool> IsOnChanged
        {
            get
            {
                // Built once and reused. Each subscriber gets its own subscription to
                // onValueChanged, which forwards the new value and is removed when disposed.
                // Setting IsOn from code also fires onValueChanged, so those changes are reported
                // too.
                return _isOnChanged ?? (_isOnChanged = System.Reactive.Linq.Observable.Create<bool>(observer => UIToggle.onValueChanged.AsObservable().Subscribe(isOn => observer.OnNext(isOn))));
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            // ボタンSEシステムへ橋渡し
            UIToggle.OnPointerClickAsObservable().Subscribe(_ =>
            {
                this.Play(Sound);
            });

            // Group が未設定のときは親に ToggleGroup が設定されてたらそれを使う
            if (Group == null)
            {
                var group = GetComponentInParent<ToggleGroup>();
                if (group != null)
                {
                    Group = group;
                }
            }
        }

        Text _text;
        public Text Text
        {
            get
            {
                if (_text == null)
                {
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
            get { return UIToggle.interactable; }
            set { UIToggle.interactable = value; }
        }
    }
}
