using System;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace DotRike.Tests.GameTests
{
    public class PurchaseTests
    {
        /// <summary>
        /// Gives what the store confirms, as the game's store listener does: a paid product is
        /// given only from ProcessPurchase.
        /// </summary>
        private sealed class StoreListener : IStoreListener
        {
            private readonly GameModel _game;

            public IStoreController Controller { get; private set; }

            public PurchaseFailureReason? Failure { get; private set; }

            public StoreListener(GameModel game)
            {
                _game = game;
            }

            public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
            {
                Controller = controller;
            }

            public void OnInitializeFailed(InitializationFailureReason error)
            {
            }

            public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
            {
                _game.ProductModel.Purchase(int.Parse(args.purchasedProduct.definition.id));
                return PurchaseProcessingResult.Complete;
            }

            public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
            {
                Failure = failureReason;
            }
        }

        [Fact]
        public void APaidProductStaysLockedWhenTheBillingServiceAnswersUnpaid()
        {
            using (var world = new GameTestWorld())
            {
                var game = world.StartGame();
                var store = new StoreListener(game);
                var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                foreach (var product in game.Masters.Products.Where(x => x.ProductIds != null))
                {
                    builder.AddProduct(product.Id.ToString(), product.ProductType);
                }
                UnityPurchasing.Initialize(store, builder);
                Assert.True(Engine.RunUntil(() => store.Controller != null, 10));

                store.Controller.InitiatePurchase("1");
                Assert.True(Engine.RunUntil(() => store.Failure != null, 10));
                store.Controller.InitiatePurchase("2");
                Engine.Frames(2);

                Assert.False(game.CharacterModel.IsUnlocked(2));
                Assert.True(game.CharacterModel.IsUnlocked(1));
                Assert.False(game.HomeModel.HideAdBanner.Item);

                // Nothing else opens a paid product: not game currency, not the debug unlocks.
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

                // Once the store confirms a payment, the product's unlock follows.
                PurchaseStandIn.PaymentsSucceed = true;
                store.Controller.InitiatePurchase("1");
                Assert.True(Engine.RunUntil(() => game.CharacterModel.IsUnlocked(2), 10));
                Assert.False(game.HomeModel.HideAdBanner.Item);
            }
        }
    }
}
