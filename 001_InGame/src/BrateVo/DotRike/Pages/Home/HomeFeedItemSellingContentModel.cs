/*
 * Captures an item's colored display name once at construction; later changes to the item are not
 * reflected.
 */
using GeneratedCommon.Data;

namespace BrateVo.DotRike.Pages.Home
{
    public class HomeFeedItemSellingContentModel : BindableBase
    {
        public HomeFeedItemSellingContentModel(Item item)
        {
            Name = item.GetDisplayNameWithColor();
        }

        public string Name { get; private set; }
    }
}
