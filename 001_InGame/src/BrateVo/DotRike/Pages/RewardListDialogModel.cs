/*
 * Carries the row models for the reward list dialog; the array is fixed at construction and stored
 * as given.
 */
using WelneLio.ComponentModel;

namespace BrateVo.DotRike.Pages
{
    public class RewardListDialogModel : DisposeOnDetachingBindableBase
    {
        public RewardItemContentModel[] ContentModels { get; private set; }
        public RewardListDialogModel(RewardItemContentModel[] contents)
        {
            ContentModels = contents;
        }
    }
}
