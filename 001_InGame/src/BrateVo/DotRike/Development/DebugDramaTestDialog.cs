/*
 * A dialog for playing dramas against a chosen character. It shows content models from
 * DebugDramaTestDialogModel in a list view. The list starts as categories, and clicking one
 * switches the model to that category's dramas. Clicking a drama hides the dialog and plays it.
 * The close button either closes the dialog or returns to the category list, depending on what the
 * list holds. Bindings are made at start and on each data-context change, and a ContentModels
 * property change refreshes only the list contents.
 */
using UnityEngine;
using System;
using UniRx;
using System.Linq;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.UI;
using BrateVo.Drama.Views.Unity;
using TaskNavigation.Navigatables.Dialogs;

namespace BrateVo.DotRike.Development
{
    [DataContextType(typeof(DebugDramaTestDialogModel))]
    public class DebugDramaTestDialog : DialogBase, IDataContextType, IDialogUser, IComposite, IDramaConsumer
    {
        [SerializeField] ListView _listView = default;
        [SerializeField] CommonButton _changeCharacterButton = default;
        [SerializeField] CommonButton _closeButton = default;

        Type IDataContextType.DataContextType => typeof(DebugDramaTestDialogModel);

        public DebugDramaTestDialogModel ViewModel
            => (DebugDramaTestDialogModel) DataContext;

        /// <summary>
        /// All three subscriptions are added to DataContextDisposables, which ties their lifetime
        /// to that collection rather than to the button.
        /// </summary>
        void SetBindingThis(DebugDramaTestDialogModel value)
        {
            _changeCharacterButton.Label = value.CharacterMaster.Name;

            DataContextDisposables.Add(_changeCharacterButton.Click.Subscribe(() =>
                                                                              {
                                                                                  value.ChangeCharacter();
                                                                                  // ChangeCharacter raises no property change, so the
                                                                                  // label has to be refreshed here by hand.
                                                                                  _changeCharacterButton.Label = value.CharacterMaster.Name;
                                                                              }));
            DataContextDisposables.Add(_closeButton.Click.Subscribe(() =>
                                                                    {
                                                                        // Only the first entry is checked to decide which
                                                                        // list is showing. With an empty list, model is null
                                                                        // and the else branch rebuilds the category list.
                                                                        var model = value.ContentModels.FirstOrDefault();
                                                                        // カテゴリモデルならドラマの一覧なので、閉じるボタン押下でダイアログを閉じる
                                                                        if (model != null && model.Obj is DramaMaster)
                                                                        {
                                                                            Close();
                                                                        }
                                                                        // ドラマモデルなら、閉じるボタン押下でカテゴリ一覧を表示する
                                                                        else
                                                                        {
                                                                            _closeButton.Label = TermDefinition.Common.Close;
                                                                            value.CreateCategoryContentModels();
                                                                        }
                                                                    }));
            // This local is captured by the ItemClicked closure, so it survives between clicks for
            // this binding. It starts at 100 until a category is clicked, and each new binding
            // starts again at 100.
            var categoryId = 100;
            DataContextDisposables.Add(_listView.ItemClicked.Subscribe(x =>
                                                                       {
                                                                           if (x.Obj is DramaMaster categoryModel)
                                                                           {
                                                                               _closeButton.Label = TermDefinition.Common.Back;
                                                                               // ドラマ一覧用にカテゴリ ID を保持しておく
                                                                               categoryId = categoryModel.Id;
                                                                               value.CreateDramaContentModels(categoryId);
                                                                           }
                                                                           else
                                                                           {
                                                                               // The dialog is hidden, not closed, during playback:
                                                                               // the animator is turned off and the CanvasGroup is
                                                                               // made fully transparent.
                                                                               var anim = gameObject.GetComponent<Animator>();
                                                                               anim.enabled = false;
                                                                               gameObject.GetComponent<CanvasGroup>().alpha = 0;

                                                                               var characterId = value.CharacterMaster.Id;
                                                                               // The stored category id is cast to DramaCategory
                                                                               // and the clicked entry's Id is used as the drama
                                                                               // id, together with the current character. The Then
                                                                               // step re-enables the animator when playback
                                                                               // finishes. FireAndForget lets the click handler
                                                                               // return without waiting.
                                                                               this.PlayDrama((DramaCategory) categoryId, (int) x.Id, characterId, NavigationToken)
                                                                                   .Then(_ =>
                                                                                         {
                                                                                             anim.enabled = true;
                                                                                         })
                                                                                   .FireAndForget();
                                                                           }
                                                                       }));
        }

        void SetContentModels(DebugContentModel[] value)
        {
            _listView.DataContext = value;
        }

        void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null) return;
                SetBindingThis(ViewModel);
                SetContentModels(ViewModel?.ContentModels);
            });

            // Only the ContentModels property name triggers a refresh. Other property
            // notifications are ignored.
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                var prop = value.EventArgs.PropertyName;
                switch (prop)
                {
                    case nameof(ViewModel.ContentModels):
                        SetContentModels(ViewModel?.ContentModels);
                        break;
                }
            });

            // This covers a data context that was assigned before start, when no change event will
            // come.
            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
                SetContentModels(ViewModel?.ContentModels);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
            // This runs after binding, so the button begins with the Close label that matches the
            // initial category list.
            _closeButton.Label = TermDefinition.Common.Close;
        }
    }
}
