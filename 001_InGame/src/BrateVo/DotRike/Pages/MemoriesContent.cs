/*
 * Shows one entry of the memories list: a label, an icon chosen by result name, and an optional
 * progress count taken from a MemoriesContentModel. The controls are filled in three situations:
 * at start if a model is already bound, on every data-context change with a non-null model, and on
 * property-change events for Label, MemoriesDialogResult or Progress. The icon is set from
 * _iconSprites by the enum's name on Android and hidden on every other platform. The progress
 * group is shown only for a non-null Progress. StartInternal calls OnStart first, then forwards
 * the inner button's clicks as this view's own click with itself as the value, keeping that
 * subscription in Disposables.
 */
using WelneLio;
using WelneLio.Common;
using WelneLio.UI.Controls;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.UI;
using System;
using UnityEngine;
using UnityEngine.UI;
namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// ユーザーカスタム コントロールのホストで、ユーザーカスタム コントロールの初期化を
    /// 行う方法を提供します。
    /// </summary>
    [DataContextType(typeof(MemoriesContentModel))]
    public class MemoriesContent : CommonView
    {
        #region Interface

        #region SerializeField

        /// <summary>
        /// コンテンツボタン
        /// </summary>
        [SerializeField]
        CommonButton _contentButton;

        /// <summary>
        /// テキスト
        /// </summary>
        [SerializeField]
        Text _labelText;

        /// <summary>
        /// アイコンイメージ
        /// </summary>
        [SerializeField]
        Image _iconImage;

        /// <summary>
        /// アイコンスプライト列
        /// </summary>
        [SerializeField]
        Sprite[] _iconSprites;

        /// <summary>
        /// プログレスグループ
        /// </summary>
        [SerializeField]
        GameObject _progressGroup;

        /// <summary>
        /// プログレステキスト
        /// </summary>
        [SerializeField]
        Text _progressText;

        /// <summary>
        /// Gets the ViewModel.
        /// </summary>
        public MemoriesContentModel ViewModel
        {
            // A null DataContext gives null, which the handlers test before touching any control;
            // a DataContext of another type throws InvalidCastException here.
            get { return (MemoriesContentModel)DataContext; }
        }

        #endregion #SerializeField

        #endregion Interface

        #region Method

        /// <summary>
        /// 設定値
        /// </summary>
        /// <param name="value">
        /// 値
        /// </param>
        void SetLabel(string value)
        {
            // ラベルにテキストを更新する。
            _labelText.text = value;
        }

        /// <summary>
        /// 設定値
        /// </summary>
        /// <param name="value">
        /// 値
        /// </param>
        void SetMsgContentModelDialogResult(MemoriesDialogResult value)
        {
            // Androidの場合
            if (Application.platform == RuntimePlatform.Android)
            {
                // アイコンスプライトを設定する。
                _iconImage.SetSprite(_iconSprites, value.ToString());
            }
            else
            {
                // アイコンイメージを非表示にする。
                _iconImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// プログレスを設定する。
        /// </summary>
        /// <param name="value">
        /// 値
        /// </param>
        void SetProgress(Fraction<int> value)
        {
            // NULLダッシュでない場合
            if (value != null)
            {
                // プログレステキストに値を更新する。
                _progressText.text = value.Format();

                // プログレスグループを表示する。
                _progressGroup.SetActive(true);
            }
            else
            {
                // プログレスグループを非表示にする。
                _progressGroup.SetActive(false);
            }
        }

        #endregion Method

        #region CommonView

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

                // ラベルに値を設定する。
                SetLabel(ViewModel?.Label);

                // アイコンイメージに値を設定する。
                SetMsgContentModelDialogResult(ViewModel == null ? MemoriesDialogResult.Cancel : ViewModel.MemoriesDialogResult);

                // プログレスに値を設定する。
                SetProgress(ViewModel?.Progress);
            });

            // ソースプロパティ変更イベントを購読する。
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                // The changed property's name decides which single control is refreshed, so one
                // model change never redraws the other two.
                string propertyName = value.EventArgs.PropertyName;
                // Names not listed fall through with no update; nameof keeps the labels in step if
                // a model property is renamed.
                switch (propertyName)
                {
                    // ラベル
                    case nameof(MemoriesContentModel.Label):
                        // ラベルに値を設定する。
                        SetLabel(ViewModel?.Label);
                        // Stopping here keeps a Label change from touching the icon or progress; a
                        // missing model reaches SetLabel as null through the ?. read.
                        break;

                    // メモリアルダイアログ結果
                    case nameof(MemoriesContentModel.MemoriesDialogResult):
                        // アイコンイメージに値を設定する。
                        SetMsgContentModelDialogResult(ViewModel == null ? MemoriesDialogResult.Cancel : ViewModel.MemoriesDialogResult);
                        // A result change only re-picks the icon, and the enum value is passed on
                        // as its name, so Ranking becomes the string "Ranking".
                        break;

                    // 進捗
                    case nameof(MemoriesContentModel.Progress):
                        // プログレスに値を設定する。
                        SetProgress(ViewModel?.Progress);
                        // A Progress change only updates the progress group: a non-null Fraction
                        // shows its Format() text, while null hides the group.
                        break;
                }
            });

            // データコンテキストが既に設定されていた場合
            if (ViewModel != null)
            {
                // ラベルに値を設定する。
                SetLabel(ViewModel?.Label);

                // アイコンイメージに値を設定する。
                SetMsgContentModelDialogResult(ViewModel == null ? MemoriesDialogResult.Cancel : ViewModel.MemoriesDialogResult);

                // プログレスに値を設定する。
                SetProgress(ViewModel?.Progress);
            }
        }

        /// <summary>
        /// 開始時の処理をサブクラス内で行います。
        /// </summary>
        protected override void StartInternal()
        {
            // 基本クラスの処理を実行する。
            base.StartInternal();

            // 開始時の処理
            OnStart();

            // 購読
            Disposables.Add(_contentButton.Click.Subscribe(() => _Click.OnNext(this)));
        }

        #endregion CommonView
    }
}
