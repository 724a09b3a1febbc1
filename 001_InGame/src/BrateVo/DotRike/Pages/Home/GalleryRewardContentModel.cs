/*
 * Turns one RewardItem into a fixed thumbnail and display name for a gallery reward list entry.
 */
using GeneratedCommon.Data;
using BrateVo.DotRike.Common.Thumbnail;

namespace BrateVo.DotRike.Pages.Home
{
    public class GalleryRewardContentModel : BindableBase
    {
        public ItemThumbnailContentModel Thumbnail { get; private set; }
        public string DisplayName { get; private set; }

        public GalleryRewardContentModel(RewardItem reward)
        {
            ItemMaster master = reward.ItemMaster;
            // Both properties are set only here, so the entry never raises a change.
            Thumbnail = new ItemThumbnailContentModel(master.Type, master.ImageId, false, false);
            // The name depends on the reward's Value as well as the master.
            DisplayName = master.GetDisplayName(reward.Value);
        }
    }
}
