using WelneLio.Common;
using GeneratedCommon.Data;
using BrateVo.DotRike.Pages;
using System;
using System.ComponentModel;

namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// オプションメニューコンテンツModel
    /// </summary>
    public class OptionMenuContentModel : BindableBase
    {
        #region Property

        /// <summary>
        /// Labelプロパティ変更イベント
        /// </summary>
        static readonly PropertyChangedEventArgs LabelProperty = new PropertyChangedEventArgs(nameof(Label));

        /// <summary>
        /// 通知用構造体
        /// </summary>
        struct NotifyRecord
        {
            /// <summary>
            /// Label
            /// </summary>
            public string Label;
        }

        /// <summary>
        /// フィールド
        /// </summary>
        NotifyRecord _value;

        /// <summary>
        /// 選択アクション
        /// </summary>
        public Action<OptionMenuContentModel> SelectedAction { get; private set; }

        /// <summary>
        /// アイコン名
        /// </summary>
        public string IconName { get; private set; }

        /// <summary>
        /// Label
        /// </summary>
        public string Label
        {
            // Label is kept in the NotifyRecord so SetProperty can take the field by ref and raise
            // change notices with the cached event args.
            get { return _value.Label; }
            // The static args object is shared by every instance, so no new
            // PropertyChangedEventArgs is created on each change.
            set { SetProperty(ref _value.Label, value, LabelProperty); }
        }

        #endregion Property

        #region Constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="label">
        /// ラベル
        /// </param>
        /// <param name="iconName">
        /// アイコン名
        /// </param>
        /// <param name="selectedAction">
        /// 選択アクション
        /// </param> 
        public OptionMenuContentModel(string label, Action<OptionMenuContentModel> selectedAction, string iconName = "")
        {
            // Label goes through its setter, so a change notice is raised during construction.
            // SelectedAction and IconName are plain private-set properties and raise none.
            Label = label;
            SelectedAction = selectedAction;
            // An empty string is the default meaning "no icon", and the view hides the image when
            // it sees it.
            IconName = iconName;
        }



        #endregion Constructor
    }
}
