/*
 * Holds a fixed snapshot of one reward tier: whether it is achieved, the count it requires, and
 * its gift master.
 */
namespace BrateVo.DotRike.Pages.Home
{
    public class GalleryRewardSelectionContentModel
    {
        public bool IsAchieved { get; private set; }

        public int RequiredCount { get; private set; }

        public GiftMaster GiftMaster { get; private set; }

        /// <summary>
        /// isAchieved is decided by the caller; this class does not look it up.
        /// </summary>
        public GalleryRewardSelectionContentModel(GalleryReward reward, bool isAchieved)
        {
            IsAchieved = isAchieved;
            RequiredCount = reward.Count;
            GiftMaster = reward.GiftMaster;
        }
    }
}
