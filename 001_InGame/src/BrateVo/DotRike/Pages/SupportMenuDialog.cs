/*
 * Support menu dialog that builds a list of support entries, each carrying its own action, and
 * runs that action when a row is clicked or chosen through gamepad scrolling. An FAQ entry appears
 * only when the model has FAQ documents; it opens a separate FAQ dialog and closes this one. The
 * three other entries open a mail draft whose subject is the entry label and whose body is a
 * template followed by app and device details. StartInternal also sets the texts and the B-button
 * close, and StartAsync hands back a help playback task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneratedCommon;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System.Threading.Tasks;
using System.Threading;

namespace BrateVo.DotRike.Pages
{
    [DataContextType(typeof(SupportMenuDialogModel))]
    public class SupportMenuDialog : DialogBase, IDataContextType, IDialogUser
    {
        [SerializeField]
        Text _titleText;

        [SerializeField]
        ScrollRect _scrollRect;

        [SerializeField]
        ListView _contentListView;

        [SerializeField]
        CommonButton _closeButton;

        Type IDataContextType.DataContextType => typeof(SupportMenuDialogModel);

        public SupportMenuDialogModel ViewModel => (SupportMenuDialogModel)DataContext;

        void SetBindingThis(SupportMenuDialogModel value)
        {
            // ToArray runs the iterator once, so the actions are created a single time and the
            // list and the click handler see the same models.
            var models = CreateContentModels(value).ToArray();
            _contentListView.DataContext = models;
            
            // Each clicked model runs its own SelectedAction and receives itself, so mail entries
            // can read their own Label.
            DataContextDisposables.Add(
                _contentListView.ItemClicked.Subscribe(m => m.SelectedAction(m)));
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
            _titleText.text = TermDefinition.SupportMenuDialog.Title;
            _closeButton.Label = TermDefinition.Common.Close;
            _closeButton.Sound = SoundEffects.SystemCancel;

            //GamePad
            var pad = this.GetDataBagValue<GamePadController>();
            //設定画面を閉じる
            pad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());

            //スクロール設定
            Disposables.Add(new GamePadScroll(pad, _scrollRect, (index) =>
            {
                // The scroll helper reports only an index, so the row is looked up in ItemsSource;
                // every row CreateContentModels yields is an OptionMenuContentModel.
                var model = (OptionMenuContentModel)_contentListView.ItemsSource[index];
                model.SelectedAction(model);
            }));
        }

        protected override Task StartAsync(CancellationToken ct)
        {
            var helpManager = this.GetDataBagValue<HelpManager>();
            return helpManager.PlayHelpAsync(2008);
        }

        IEnumerable<OptionMenuContentModel> CreateContentModels(SupportMenuDialogModel model)
        {
            // With no FAQ documents the list has three rows instead of four, so the mail rows move
            // up one index.
            if(model.DocumentItems != null)
                yield return new OptionMenuContentModel(TermDefinition.SupportMenuDialog.Faq, m =>
                {
                    var vm = this.GetDataBagValue<DialogModelFactory>().CreateFaq(TermDefinition.SupportMenuDialog.Faq, model.DocumentItems);
                    // The FAQ dialog is shown without awaiting, so this menu closes right after
                    // starting it.
                    this.GetDialogGroup().ShowAsync(vm).FireAndForget();
                    Close();
                }, "");
            yield return new OptionMenuContentModel(TermDefinition.SupportMenuDialog.OpinionAndRequestButtonLabel, m =>
            {
                SendMail(m.Label, TermDefinition.SupportMenuDialog.MailTemplate1);
            }, "");
            yield return new OptionMenuContentModel(TermDefinition.SupportMenuDialog.GameRelatedProblemButtonLabel, m =>
            {
                SendMail(m.Label, TermDefinition.SupportMenuDialog.MailTemplate2);
            }, "");
            yield return new OptionMenuContentModel(TermDefinition.SupportMenuDialog.InGamePurchaseRelatedProblemButtonLabel, m =>
            {
                SendMail(m.Label, TermDefinition.SupportMenuDialog.MailTemplate3);
            }, "");
        }

        static void SendMail(string subject, string bodyHeader)
        {
            // Body layout: template text, one blank line, then the user-info block.
            var body = $"{bodyHeader}\n\n{UserInfo}";
            var address = "game-support@studio.example";
            // Subject and body are percent-escaped so spaces, newlines and ampersands in labels or
            // templates cannot break the mailto query string.
            subject = Uri.EscapeDataString(subject);
            body = Uri.EscapeDataString(body);
            Application.OpenURL($"mailto:{address}?subject={subject}&body={body}");
        }

        /// <summary>
        /// Fills the localized format with product name, app version, build number, device model
        /// and operating system, in that order.
        /// </summary>
        static string UserInfo => string.Format(
            TermDefinition.SupportMenuDialog.UserInfoFormat,
            Application.productName,
            Application.version,
            BuildNumber.GetBuildNumber(),
            SystemInfo.deviceModel,
            SystemInfo.operatingSystem
        );
    }
}
