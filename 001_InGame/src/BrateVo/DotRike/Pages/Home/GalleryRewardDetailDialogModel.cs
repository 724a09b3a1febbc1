/*
 * Builds the data for a gift detail dialog, with one content model per gift item and the gift
 * name.
 */
using System.Linq;
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Home
{
    public class GalleryRewardDetailDialogModel : BindableBase
    {
        public GalleryRewardContentModel[] ContentModels { get; private set; }
        public string Name { get; private set; }

        public GalleryRewardDetailDialogModel(GiftMaster giftMaster)
        {
            // Entries keep the order of giftMaster.Items, and an empty list gives an empty array.
            ContentModels = giftMaster.Items.Select(x => new GalleryRewardContentModel(x)).ToArray();
            Name = giftMaster.Name;
        }
    }
}
