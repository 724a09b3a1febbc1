/*
 * Holds the reward item and result type of one expedition outcome, which are fixed at construction
 * and never changed afterward.
 */
using GeneratedCommon.Data;
using BrateVo.DotRike.ResourceModel;

namespace BrateVo.DotRike.Pages.Home
{
    public class ExpeditionResultDialogModel : BindableBase
    {
        public Item RewardItem { get; private set; }
        public ResultType ResultType { get; private set; }

        public ExpeditionResultDialogModel(Item rewardItem, ResultType resultType)
        {
            RewardItem = rewardItem;
            ResultType = resultType;
        }
    }
}
