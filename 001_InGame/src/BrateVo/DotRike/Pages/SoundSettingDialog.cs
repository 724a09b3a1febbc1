/*
 * Dialog for adjusting background-music and sound-effect volume with sliders or a gamepad.
 * SetBindingThis copies the model's volumes into the sliders, then routes each slider change back
 * into the model and saves the configuration when the app pauses or quits and when the dialog
 * closes. All of those subscriptions live in DataContextDisposables. With a gamepad enabled, up
 * and down move a cursor between the two volume rows and right and left step the selected slider,
 * so pad input reaches the model through the same slider-change path as touch.
 */
using System;
using WelneLio;
using WelneLio.ComponentModel;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using BrateVo.DotRike.UI;
using GeneratedCommon;

namespace BrateVo.DotRike.Pages
{
    [DataContextType(typeof(SoundSettingDialogModel))]
    public class SoundSettingDialog : DialogBase, IDataContextType, IDialogUser
    {
        [SerializeField]
        Text _titleText;

        [SerializeField]
        Selectable[] _volumeSelectables;

        [SerializeField]
        Text _bgmLabelText;

        [SerializeField]
        Slider _bgmSlider;

        [SerializeField]
        Text _seLabelText;

        [SerializeField]
        Slider _seSlider;

        [SerializeField]
        CommonButton _closeButton;
        
        /// <summary>
        /// Index of the selected volume row, 0 for music and 1 for effects; AddCursor keeps it in
        /// that range.
        /// </summary>
        int _cursor;

        Type IDataContextType.DataContextType => typeof(SoundSettingDialogModel);

        public SoundSettingDialogModel ViewModel => (SoundSettingDialogModel)DataContext;

        void SetBindingThis(SoundSettingDialogModel value)
        {
            // The sliders are filled before the change subscriptions below exist, so loading the
            // initial values does not write back into the model.
            _bgmSlider.value = value.BgmVolume;
            _seSlider.value = value.SeVolume;

            DataContextDisposables.Add(_bgmSlider.OnValueChangedAsObservable().Subscribe(v => value.BgmVolume = v));
            DataContextDisposables.Add(_seSlider.OnValueChangedAsObservable().Subscribe(v => value.SeVolume = v));

            var suspend = this.GetDataBagValue<ISuspend>();
            // Saving on pause or quit as well as on close keeps slider changes if the app is left
            // without closing the dialog.
            DataContextDisposables.Add(suspend.PausedOrQuitted.Subscribe(() => value.SaveClientConfig()));
            DataContextDisposables.Add(Closing.Subscribe(() => value.SaveClientConfig()));

            //GamePad
            var pad = this.GetDataBagValue<GamePadController>();
            //設定画面を閉じる
            pad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, DataContextDisposables, () => Close());
            // Cursor moves and volume steps are bound only when the gamepad is enabled; the
            // closing AddCursor(0) selects the current row without moving it.
            if(GamePadController.IsEnabled)
            {
                //上
                DataContextDisposables.Add(pad.Up.On.Subscribe(() =>
                {
                    AddCursor(-1);
                }));

                //下
                DataContextDisposables.Add(pad.Down.On.Subscribe(() =>
                {
                    AddCursor(1);
                }));

                //Up
                DataContextDisposables.Add(pad.Right.On.Subscribe(() =>
                {
                    // Right and left step the slider by 0.05; the Slider clamps to its own range,
                    // and its change event then pushes the new value into the model.
                    ChangeVolume(value, 0.05f);
                }));

                //Down
                DataContextDisposables.Add(pad.Left.On.Subscribe(() =>
                {
                    ChangeVolume(value, -0.05f);
                }));

                //初期化
                AddCursor(0);
            }
        }

        void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if(ViewModel is null) return;
                SetBindingThis(ViewModel);
            });
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch(value.EventArgs.PropertyName)
                {
                    default:
                        break;
                }
            });
            if(ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            this.Play(SoundEffects.SystemOpenDialog);
            _titleText.text = TermDefinition.SoundSettingDialog.Title;
            _bgmLabelText.text = TermDefinition.SoundSettingDialog.BackgroundMusic;
            _seLabelText.text = TermDefinition.SoundSettingDialog.SoundEffect;

            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
        }

        int Cursor => _cursor;

        void AddCursor(int val)
        {
            //加算
            _cursor += val;
            //カーソル範囲を制限
            const int CursorMin = 0, CursorMax = 2;
            // Clamps to 0..1 because CursorMax is exclusive: from 1, AddCursor(1) gives 2, which
            // becomes 1; from 0, AddCursor(-1) gives -1, which becomes 0. _volumeSelectables needs
            // at least two entries.
            if(_cursor < CursorMin) _cursor = CursorMin;
            else if(_cursor >= CursorMax) _cursor = CursorMax - 1;
            //選択状態を切り替える
            _volumeSelectables[_cursor].Select();
        }
        /// <summary>
        /// Changes the slider for the current row, 0 for music and 1 for effects; any other cursor
        /// value does nothing.
        /// </summary>
        void ChangeVolume(SoundSettingDialogModel model, float val)
        {
            switch(Cursor)
            {
                case 0:
                    _bgmSlider.value += val;
                    break;
                case 1:
                    _seSlider.value += val;
                    break;
                default:
                    break;
            }
        }
    }
}
