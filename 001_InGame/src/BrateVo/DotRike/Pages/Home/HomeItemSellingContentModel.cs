/*
 * Holds one item for the selling list: its colored display name and the selling price from its
 * master and value, both fixed at construction.
 */
using GeneratedCommon.Data;
using BrateVo.DotRike.Game;

namespace BrateVo.DotRike.Pages.Home
{
    public class HomeItemSellingContentModel : BindableBase
    {
        public string Name { get; private set; }
        
        public int Price { get; private set; }

        public HomeItemSellingContentModel(Item item)
        {
            Name = item.GetDisplayNameWithColor();
            Price = item.ItemMaster.GetSellingPrice(item.Value);
        }
    }
}
