/*
 * Keeps the master data and gallery state that gallery completion needs, and offers the one query
 * MemoriesDialog calls for each gallery entry.
 */
using WelneLio.Common;
using GeneratedCommon.Data;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Pages;

namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// メモリアルダイアログModel
    /// </summary>
    public class MemoriesDialogModel : BindableBase
    {
        #region フィールド

        /// <summary>
        /// マスター
        /// </summary>
        MasterRepository _masters;
        /// <summary>
        /// ギャラリーモデル
        /// </summary>
        GalleryModel _galleryModel;

        #endregion フィールド

        #region Constructor

        /// <summary>
        /// constructor
        /// </summary>
        public MemoriesDialogModel(
            MasterRepository masters, 
            GalleryModel galleryModel)
        {
            // Both references are stored as passed, with no null check.
            _masters = masters;
            // The gallery state is held so that progress is read at the moment each entry is
            // built.
            _galleryModel = galleryModel;
        }

        #endregion Constructor

        /// <summary>
        /// ギャラリーの進行度
        /// </summary>
        /// <param name="type">
        /// ギャラリーの種類
        /// </param>
        /// <returns>
        /// 指定したギャラリー種別の進行度
        /// </returns>
        public Fraction<int> GetGalleryProgress(GalleryMasterType type)
        {
            // Passes the call on to the static GallerySelectionDialogModel method with null as its
            // third argument. Whatever comes back, including null, becomes the entry's Progress,
            // and null hides the progress group in MemoriesContent.
            return GallerySelectionDialogModel.GetGalleryProgress(_masters, _galleryModel, null, type);
        }
    }
}
