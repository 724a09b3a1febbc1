using WelneLio.Common;
using GeneratedCommon.Data;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Pages;
using System;

namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// メモリアルコンテンツModel
    /// </summary>
    public class MemoriesContentModel : BindableBase
    {
        #region Property

        /// <summary>
        /// Label
        /// </summary>
        public string Label { get; private set; }

        /// <summary>
        /// メモリアルダイアログ結果
        /// </summary>
        public MemoriesDialogResult MemoriesDialogResult { get; private set; }

        /// <summary>
        /// 進行度
        /// </summary>
        public Fraction<int> Progress { get; private set; }

        #endregion Property

        #region Constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="label">
        /// ラベル
        /// </param>
        /// <param name="memoriesDialogResult">
        /// メモリアルダイアログ結果
        /// </param>
        /// <param name="progress">
        /// 進行度
        /// </param>
        public MemoriesContentModel(string label, MemoriesDialogResult memoriesDialogResult, Fraction<int> progress = null)
        {
            // The constructor is the only place these values are set, because the setters are
            // private.
            Label = label;
            this.MemoriesDialogResult = memoriesDialogResult;
            // Progress defaults to null, and a null Progress tells the view to hide its progress
            // display.
            Progress = progress;
        }

        #endregion Constructor
    }
}
