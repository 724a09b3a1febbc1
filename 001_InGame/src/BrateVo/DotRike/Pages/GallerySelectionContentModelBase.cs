/*
 * Base model for one gallery cell, holding its list position, its achievement record and whether
 * it is unlocked; subclasses work out the unlocked flag from their own achievement type.
 */
using WelneLio.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// ギャラリー選択画面のアイテム情報
    /// </summary>
    public class GallerySelectionContentModelBase : GeneratedCommon.Data.BindableBase
    {
        public GallerySelectionContentModelBase(int index, GalleryAchievement galleryAchievement, bool isUnlocked)
        {
            // Index is the position in the ordered ContentModels array, and the selection dialog
            // uses it to index that array.
            Index = index;
            GalleryAchievement = galleryAchievement;
            IsUnlocked = isUnlocked;
        }

        public int Index { get; private set; }

        public bool IsUnlocked { get; private set; }

        public GalleryAchievement GalleryAchievement { get; private set; }
    }
}
