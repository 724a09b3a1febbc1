/*
 * Represents one row of the language list. The model wraps a LanguageMaster and exposes its Name
 * as the label. The view is a button that shows that label and uses the active state of a
 * selection icon as its on/off state for IToggleContent. The label is pushed to the button when
 * the data context changes, when a Label notification arrives, and once at start if a context is
 * already set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WelneLio;
using WelneLio.UI.Controls;
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages
{
    // リストのアイテム 1 つのモデル
    public class LanguageSelectionContentModel : BindableBase
    {
        public LanguageMaster LanguageMaster { get; private set; }
        /// <summary>
        /// Derived from the master on every read, so it has no backing field and raises no
        /// notification of its own.
        /// </summary>
        public string Label { get { return LanguageMaster.Name; } }

        public LanguageSelectionContentModel(LanguageMaster languageMaster)
        {
            LanguageMaster = languageMaster;
        }
    }

    // リストのアイテム 1 つ
    [DataContextType(typeof(LanguageSelectionContentModel))]
    public class LanguageSelectionContent : UI.CommonButton, IDataContextType, IToggleContent
    {
        [SerializeField] private Image _selectedIconImage = default;

        Type IDataContextType.DataContextType { get { return typeof(LanguageSelectionContentModel); } }
        public LanguageSelectionContentModel ViewModel { get { return (LanguageSelectionContentModel)DataContext; } }

        // Binding 用のメソッド群
        private void SetLabel(string value)
        {
            Label = value;
        }

        // ハンドラ
        private void OnStart()
        {
            DataContextChanged
                .Subscribe(dc =>
                {
                    if (ViewModel == null) return;
                    SetLabel(ViewModel?.Label);
                });
            // DataContext 内の任意のプロパティの通知を受け取る
            SourcePropertyChangedEvent
                .Subscribe(value =>
                {
                    switch (value.EventArgs.PropertyName)
                    {
                    // IsSelected and LanguageMaster notifications need no view update here; only
                    // Label changes the button text.
                    case "IsSelected":
                        break;
                    case "LanguageMaster":
                        break;
                    case "Label":
                        SetLabel(ViewModel?.Label);
                        break;
                    }
                });
            if (ViewModel != null)
            {
                SetLabel(ViewModel?.Label);
            }
        }

        /// <summary>
        /// The selection state is held entirely by the icon's active flag: setting IsOn shows or
        /// hides the icon, and reading it reports whether the icon is active.
        /// </summary>
        public bool IsOn
        {
            get { return _selectedIconImage.gameObject.activeSelf; }
            set { _selectedIconImage.gameObject.SetActive(value); }
        }

        // ライフサイクルハンドラ: 起動後
        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
        }
    }
}
