/*
 * Builds the rows of the reward selection dialog from either the ranch reward list or the gallery
 * reward list. Each row is marked achieved if its gift id is among the gallery's opened gift ids.
 */
using System.Linq;
using GeneratedCommon.Data;
using BrateVo.DotRike.Game.Children;

namespace BrateVo.DotRike.Pages.Home
{
    public class GalleryRewardSelectionDialogModel : BindableBase
    {
        private GalleryModel _galleryModel;

        public GalleryRewardSelectionContentModel[] RewardContentModels { get; private set; }

        public GalleryRewardSelectionDialogModel(MasterRepository masters, GalleryModel galleryModel, bool isRanchReward)
        {
            _galleryModel = galleryModel;
            // The flag picks which master list is shown, and the rows keep that list's order.
            var rewards = isRanchReward ? masters.GallerySettingMaster.RanchRewards : masters.GallerySettingMaster.GalleryRewards;
            RewardContentModels = rewards
                .Select(x => new GalleryRewardSelectionContentModel(x, IsAcquiredReward(x.GiftMasterId)))
                .ToArray();
        }

        /// <summary>
        /// Example: if OpenedGalleryGiftIds holds 5, a reward whose GiftMasterId is 5 is shown as
        /// achieved and one with 6 is not.
        /// </summary>
        private bool IsAcquiredReward(int giftMasterId)
        {
            return _galleryModel.OpenedGalleryGiftIds.Contains(giftMasterId);
        }
    }
}
