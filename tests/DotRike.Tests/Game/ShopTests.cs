/*
 * These tests check that the shop lineup and prices follow the gold and medal shop rows in their
 * Order. Buying is expected to take gold, put the item in the bag, remove that row from the lineup
 * and announce the new lineup. A purchase is expected to be refused when the row is already sold
 * or the gold is short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using Xunit;

namespace DotRike.Tests.GameTests
{
    public class ShopTests
    {
        [Fact]
        public void TheLineupAndPricesFollowTheMasters()
        {
            using (var world = new GameTestWorld())
            {
                var game = world.StartGame();
                var shop = game.ShopModel;
                var masters = game.Masters;

                // Only gold and medal rows are listed, sorted by Order, so charge rows never
                // appear.
                var expected = masters.Shops.Where(x => x is ShopMasterGold || x is ShopMasterMedal).OrderBy(x => x.Order).Select(x => x.Id);
                Assert.Equal(expected, shop.SellingItems.Select(x => x.Id));
                // The gold prices appear in lineup order, not in id order.
                Assert.Equal(new[] { 100, 80, 60, 120, 500 }, shop.SellingItems.OfType<ShopMasterGold>().Select(x => x.SellingPrice));
                Assert.Equal(20, ((PriceMedal)((ShopMasterMedal)shop.SellingItems.First(x => x.Id == 11)).ProductMaster.Price).Value);

                IEnumerable<ShopMaster> announced = null;
                // The subscription keeps the last lineup the shop announced.
                shop.SellingItemChanged.Subscribe(x => announced = x);
                game.ItemModel.AddGold(550);
                var sword = (ShopMasterGold)masters.GetShop(5);

                Assert.True(shop.BuyItem(sword));
                // 550 gold minus the sword's 500 leaves 50.
                Assert.Equal(50, shop.Gold.Item);
                var bought = game.ItemModel.BaggageItems.Items.Single();
                Assert.Equal(1, bought.MasterId);
                Assert.Equal(2, bought.Value);
                // A row sold once leaves the lineup.
                Assert.DoesNotContain(shop.SellingItems, x => x.Id == 5);
                // The announced value is the same sequence object that SellingItems returns.
                Assert.Same(shop.SellingItems, announced);
                Assert.False(shop.BuyItem(sword));

                // Short of gold, nothing is bought.
                Assert.False(shop.BuyItem((ShopMasterGold)masters.GetShop(1)));
                Assert.Equal(50, shop.Gold.Item);
                Assert.Single(game.ItemModel.BaggageItems.Items);
            }
        }
    }
}
