using Xunit;

namespace DotRike.Tests.GameTests
{
    public class PurchaseTests
    {
        [Fact]
        public void APaidProductIsUnlockedOnlyByAConfirmedPurchase()
        {
            using (var world = new GameTestWorld())
            {
                var game = world.StartGame();

                // Nothing but the store opens a paid product: not game currency, not the debug unlocks.
                game.ItemModel.AddGold(100000);
                game.ItemModel.AddMedal(999);
                Assert.False(game.ProductModel.PurchaseWithGold(game.Masters.GetProduct(1)));
                Assert.False(game.ProductModel.PurchaseWithMedal(game.Masters.GetProduct(11)));
                game.CharacterModel.UnlockCharacter(2);
                game.HomeModel.UnlockHideAdBanner();
                Assert.False(game.CharacterModel.IsUnlocked(2));
                Assert.False(game.ExpeditionModel.IsUnlocked(3));
                Assert.False(game.HomeModel.HideAdBanner.Item);
                Assert.Equal(100000, game.ItemModel.Gold.Item);
                Assert.False(world.StartGame().CharacterModel.IsUnlocked(2));

                // What the store listener does once the store confirms a payment.
                game.ProductModel.Purchase(1);
                Assert.True(game.CharacterModel.IsUnlocked(2));
                Assert.False(game.HomeModel.HideAdBanner.Item);

                // Salvage is kept for every later fall; a consumable (tickets) is used up, so it is not recorded.
                Assert.True(game.ProductModel.PurchaseWithMedal(game.Masters.GetProduct(4)));
                Assert.True(game.ProductModel.PurchaseWithMedal(game.Masters.GetProduct(7)));
                Assert.True(game.DungeonModel.IsDungeonSalvation);
                Assert.Equal(new[] { 1, 4 }, game.BackupModel.GetBackup().SyncResult.PurchasedProductIds);
            }
        }
    }
}
