/*
 * Shows a dialog listing eight memory entries and closes it with the MemoriesDialogResult of the
 * entry the player chooses. CreateContentModels yields the entries in a fixed order, three of them
 * carrying gallery progress from MemoriesDialogModel. SetBindingThis hands those entries to the
 * list view as an array each time a model is bound. The dialog closes on a list click, on a
 * gamepad scroll choice that indexes the same items, or on gamepad B tied to the close button,
 * which gives Cancel. StartInternal runs base setup, the OnStart binding, then sound, texts and
 * gamepad wiring.
 */
using WelneLio;
using WelneLio.Common;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using GeneratedCommon;
using GeneratedCommon.Tasks;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Pages;
using UnityEngine;
using UnityEngine.UI;
using TaskNavigation;

namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// ユーザーカスタム コントロールのホストで、ユーザーカスタム コントロールの初期化を
    /// 行う方法を提供します。
    /// </summary>
    [DataContextType(typeof(MemoriesDialogModel))]
    public class MemoriesDialog : ResultDialogBase<MemoriesDialogResult>,
        IDialogUser,
        IAudioConsumer
    {
        #region Interface

        #region SerializeField

        /// <summary>
        /// タイトルテキスト
        /// </summary>
        [SerializeField]
        Text _titleText;
        /// <summary>
        /// スクロールレクト
        /// </summary>
        [SerializeField]
        ScrollRect _scrollRect;
        /// <summary>
        /// コンテンツリストビュー
        /// </summary>
        [SerializeField]
        ListView _contentListView;
        /// <summary>
        /// クローズボタン
        /// </summary>
        [SerializeField]
        CommonButton _closeButton;

        /// <summary>
        /// Gets the ViewModel.
        /// </summary>
        public MemoriesDialogModel ViewModel
        {
            // A null DataContext yields null; any other type throws InvalidCastException.
            get { return (MemoriesDialogModel)DataContext; }
        }

        #endregion #SerializeField

        #endregion Interface

        #region Method

        /// <summary>
        /// Runs from OnStart when a model is already set, and from each DataContextChanged that
        /// carries a non-null model.
        /// </summary>
        void SetBindingThis(MemoriesDialogModel value)
        {
            // ToArray runs the lazy iterator once, so the list holds a fixed array of eight models
            // in yield order; the gamepad handler below reads them back from ItemsSource by index.
            _contentListView.DataContext = CreateContentModels(value).ToArray();

            // This subscription goes into DataContextDisposables rather than Disposables, which
            // holds the start-time subscriptions; a click closes the dialog with the clicked
            // entry's own result.
            DataContextDisposables.Add(_contentListView.ItemClicked.Subscribe(m => Close(m.MemoriesDialogResult)));

            // FireAndForget starts the help playback without awaiting it, so binding goes on while
            // it plays.
            this.GetDataBagValue<HelpManager>().PlayHelpAsync(2004).FireAndForget();
        }

        /// <summary>
        /// 開始時の処理
        /// </summary>
        void OnStart()
        {
            // データコンテキスト変更イベントを購読する。
            DataContextChanged.Subscribe(dc =>
            {
                // NULLダッシュの場合、以下を実行しない。
                if (ViewModel == null) return;

                // バインディングに値を設定する。
                SetBindingThis(ViewModel);
            });

            // ソースプロパティ変更イベントを購読する。
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                string propertyName = value.EventArgs.PropertyName;
                switch (propertyName)
                {
                }
            });

            // データコンテキストが既に設定されていた場合
            if (ViewModel != null)
            {
                // バインディングに値を設定する。
                SetBindingThis(ViewModel);
            }
        }
        #endregion Method

        #region CommonView

        /// <summary>
        /// 開始時の処理をサブクラス内で行います。
        /// </summary>
        protected override void StartInternal()
        {
            // 基本クラスの処理を実行する。
            base.StartInternal();

            // 開始時の処理
            OnStart();

            // The open sound plays only after OnStart, so any model already set is bound first.
            this.Play(SoundEffects.SystemOpenDialog);
            // The title comes from the term table, not from the model.
            _titleText.text = TermDefinition.MemoriesDialog.Title;

            // The close button's text is set in code at each start.
            _closeButton.Label = TermDefinition.Common.Close;
            // The close button uses the cancel sound, the same choice that gamepad B makes below.
            _closeButton.Sound = SoundEffects.SystemCancel;


            // The gamepad controller is read from the data bag and used directly for both the B
            // button and the scroll handler.
            GamePadController gamePad = this.GetDataBagValue<GamePadController>();
            // Pressing B is tied to the close button and closes with Cancel; the registration is
            // added to Disposables.
            gamePad.ClickButtonDown(GamePadController.ButtonType.B,
                _closeButton,
                Disposables, 
                () => Close(MemoriesDialogResult.Cancel));


            // GamePadScroll drives _scrollRect from the gamepad and reports a chosen index; it is
            // disposed along with the other start-time subscriptions.
            Disposables.Add(new GamePadScroll(gamePad, _scrollRect, index =>
            {
                // The index follows the order in CreateContentModels, e.g. 0 is Ranking, 1 the
                // enemy gallery and 2 the item gallery; the cast expects every item to be a
                // MemoriesContentModel.
                MemoriesContentModel content = (MemoriesContentModel)_contentListView.ItemsSource[index];
                // Closing with the entry's result gives the same outcome as a list click.
                Close(content.MemoriesDialogResult);
            }));
        }

        /// <summary>
        /// コンテンツモデルを作成します。
        /// </summary>
        /// <param name="value">
        /// 値
        /// </param>
        /// <returns>
        ///  値
        /// </returns>
        IEnumerable<MemoriesContentModel> CreateContentModels(MemoriesDialogModel value)
        {

            // コンテンツを作成する。（ランキング）
            yield return new MemoriesContentModel(
                TermDefinition.HomePage.Ranking,
                MemoriesDialogResult.Ranking);

            // コンテンツを作成する。（キャラクターギャラリー）
            yield return new MemoriesContentModel(
                TermDefinition.GallerySelectionDialog.EnemyGallery,
                MemoriesDialogResult.EnemyGallery,
                 value.GetGalleryProgress(GalleryMasterType.Enemy));

            // コンテンツを作成する。（小道具ギャラリー）
            yield return new MemoriesContentModel(
                TermDefinition.GallerySelectionDialog.ItemGallery,
                MemoriesDialogResult.ItemGallery,
                value.GetGalleryProgress(GalleryMasterType.Item));

            // コンテンツを作成する。（メカギャラリー）
            yield return new MemoriesContentModel(
                TermDefinition.GallerySelectionDialog.EquipmentGallery,
                MemoriesDialogResult.EquipmentGallery,
                value.GetGalleryProgress(GalleryMasterType.Equipment));

            // コンテンツを作成する。（戦績）
            yield return new MemoriesContentModel(
                TermDefinition.AdventureResultSelectionDialog.History,
                MemoriesDialogResult.History);

            // コンテンツを作成する。（バトルレコード）
            yield return new MemoriesContentModel(
                TermDefinition.MemoriesDialog.BattleRecord,
                MemoriesDialogResult.BattleRecord);

            // コンテンツを作成する。（実績）
            yield return new MemoriesContentModel(
                TermDefinition.RankingSelectionDialog.Achievement,
                MemoriesDialogResult.Achievements);

            //コンテンツを作成する。（リーダーボード）
            yield return new MemoriesContentModel(
                TermDefinition.RankingSelectionDialog.Leaderbord,
                MemoriesDialogResult.Leaderboards);
        }

        #endregion CommonView
    }
}
