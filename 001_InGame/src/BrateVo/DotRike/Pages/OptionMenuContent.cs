/*
 * Shows a menu button with an OptionMenuContentModel's label and, on Android, an icon chosen by
 * name. Like MemoriesContent, it fills itself at start when a model is already set, on each
 * data-context change with a non-null model, and on property changes for Label and IconName.
 * Because it is a CommonButton, the label is written to the inherited Label property and not to a
 * separate Text field.
 */
using WelneLio;
using BrateVo.DotRike.Pages;
using BrateVo.DotRike.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// オプションメニューコンテンツです。
    /// </summary>
    [DataContextType(typeof(OptionMenuContentModel))]
    public class OptionMenuContent : CommonButton
    {
        #region Interface

        #region SerializeField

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
        /// Gets the ViewModel.
        /// </summary>
        public OptionMenuContentModel ViewModel
        {
            // A null DataContext gives null, which is checked before any update; a wrong type
            // throws InvalidCastException.
            get { return (OptionMenuContentModel)DataContext; }
        }

        #endregion #SerializeField

        #endregion Interface

        #region Method

        /// <summary>
        /// Writes the inherited CommonButton.Label, the same property MemoriesDialog sets for its
        /// close button text.
        /// </summary>
        void SetLabel(string value)
        {
            Label = value;
        }

        /// <summary>
        /// The icon is shown only when the name is non-empty and the platform is Android, so the
        /// model's default iconName of "" hides it everywhere.
        /// </summary>
        void SetIconName(string value)
        {
            // 値が設定されている場合
            // かつ、Androidの場合
            if (!string.IsNullOrEmpty(value) && Application.platform == RuntimePlatform.Android)
            {
                // アイコンスプライトを設定する。
                _iconImage.SetSprite(_iconSprites, value);
            }
            else
            {
                // アイコンイメージを非表示にする。
                _iconImage.gameObject.SetActive(false);
            }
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

                // ラベルに値を設定する。
                SetLabel(ViewModel?.Label);

                // アイコン名に値を設定する。
                SetIconName(ViewModel?.IconName);
            });

            // ソースプロパティ変更イベントを購読する。
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                // The changed property's name selects what to refresh, so one change updates only
                // its own control.
                string propertyName = value.EventArgs.PropertyName;
                // Names not handled here fall through without any update.
                switch (propertyName)
                {
                    // ラベル
                    case nameof(OptionMenuContentModel.Label):
                        // ラベルに値を設定する。
                        SetLabel(ViewModel?.Label);
                        // A Label change sets only the button text.
                        break;

                    // 選択アクション
                    case nameof(OptionMenuContentModel.SelectedAction):
                        break;

                    // アイコン名
                    case nameof(OptionMenuContentModel.IconName):
                        // アイコン名に値を設定する。
                        SetIconName(ViewModel?.IconName);
                        // An IconName change runs the same non-empty and Android check as at
                        // start.
                        break;
                }
            });

            // データコンテキストが既に設定されていた場合
            if (ViewModel != null)
            {
                // ラベルに値を設定する。
                SetLabel(ViewModel?.Label);

                // アイコン名に値を設定する。
                SetIconName(ViewModel?.IconName);
            }
        }

        #endregion Method

        #region ControlBase

        /// <summary>
        /// 開始時の処理をサブクラス内で行います。
        /// </summary>
        protected override void StartInternal()
        {
            // 基本クラスの処理を実行する。
            base.StartInternal();

            // 開始時の処理
            OnStart();
        }

        #endregion ControlBase
    }
}
