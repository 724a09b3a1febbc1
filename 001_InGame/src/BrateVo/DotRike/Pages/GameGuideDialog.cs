/*
 * Dialog that shows a guide's title and its text blocks in a list view. On bind, SetBindingThis
 * sets the title and turns the model's document items into header and detail content models for
 * the list. Illustration items are skipped. The B button and the close button close the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneLio;
using WelneLio.UI;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using BrateVo.DotRike.Views;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages
{
    [DataContextType(typeof(GameGuideDialogModel))]
    public class GameGuideDialog
        : DialogBase
        , WelneLio.IDataContextType
        , IDialogUser
        , IComposite
        , IAudioConsumer
    {
        [SerializeField]
        Text _titleText = null;

        [SerializeField]
        ListView _contentListView = null;

        [SerializeField]
        CommonButton _closeButton = null;

        System.Type WelneLio.IDataContextType.DataContextType
        {
            get { return typeof(GameGuideDialogModel); }
        }

        public GameGuideDialogModel ViewModel
        {
            get { return (GameGuideDialogModel)DataContext; }
        }

        void SetBindingThis(GameGuideDialogModel value)
        {
            _titleText.text = value.Title;
            // ToArray runs the lazy conversion once per bind, so the list gets a fixed array.
            _contentListView.DataContext = ToContentModel(value.DocumentItems).ToArray();
        }

        /// <summary>
        /// Binds at once when a view model is already present at start, and binds again on every
        /// later data context change; a null context is skipped.
        /// </summary>
        void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null) return;
                SetBindingThis(ViewModel);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(ViewModel.DocumentItems):
                    default:
                        break;
                }
            });

            //属性をセット
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();

            OnStart();

            //ダイアログオープン音
            this.Play(SoundEffects.SystemOpenDialog);

            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;
            // Maps the gamepad B button to the close button and Close; the mapping is disposed
            // with the dialog.
            this.GetDataBagValue<GamePadController>().ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, Close);
        }

        /// <summary>
        /// リストのアイテムをビューモデルに変換する処理
        /// </summary>
        IEnumerable<object> ToContentModel(DocumentItem[] items)
        {
            // Each item is cast to the subclass that its Discriminator names, so the two must
            // match.
            foreach (var item in items)
            {
                switch (item.Discriminator)
                {
                    // Illustrations are left out of the list.
                    case DocumentItemType.Illust:
                        continue;

                    case DocumentItemType.Header:
                        yield return new DocumentItemHeaderContentModel(((DocumentItemHeader)item).Text);
                        break;

                    // Types that are not listed here fall out of the switch and yield nothing.
                    case DocumentItemType.Text:
                        yield return new DocumentItemDetailContentModel(((DocumentItemText)item).Text);
                        break;
                }
            }
        }
    }
}
