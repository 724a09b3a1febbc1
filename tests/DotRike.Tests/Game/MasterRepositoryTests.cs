/*
 * These tests load the shipped master data through a GameTestWorld and check that keyed lookups
 * and cross-row references resolve to shared row instances. They also use reflection to check that
 * every named term key has display text. Finally they write a deliberately broken masters.json
 * into a temporary asset folder and expect loading to fail with a message that names the missing
 * row.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BrateVo.DotRike;
using GeneratedCommon.Serialization.Json;
using Xunit;

namespace DotRike.Tests.GameTests
{
    public class MasterRepositoryTests
    {
        [Fact]
        public void TheShippedDataLoadsAndKeyedLookupsFindTheirRows()
        {
            using (var world = new GameTestWorld())
            {
                var masters = world.StartGame().Masters;

                var potion = masters.GetItem(6);
                Assert.Equal("Healing Potion", potion.Name);
                Assert.Equal(ItemCategoryType.Potion, potion.Type);
                Assert.Equal(SkillType.SimpleCureHp, potion.SkillId);
                // An id with no row gives null rather than an exception.
                Assert.Null(masters.GetItem(999));

                var cave = masters.GetDungeon(3);
                // The keyed getter and the Dungeon table's identity lookup must hand back the very
                // same instance, not an equal copy.
                Assert.Same(cave, masters.Dungeon.GetItem(3.ToIdentity()));
                Assert.Equal(4, masters.GetGift(cave.TimeAttackInfo.GiftMaster.Id).Id);
                // Every floor of every dungeon has its row and its setting.
                foreach (var dungeon in masters.Dungeons)
                {
                    for (var n = 0; n < dungeon.FloorCount; n++)
                    {
                        // A dungeon's floors are taken as consecutive ids starting at FloorId. For
                        // FloorId 10 and FloorCount 3 this checks floors 10, 11 and 12, and that
                        // each floor's SettingId resolves.
                        Assert.NotNull(masters.GetFloorSetting(masters.GetFloor(dungeon.FloorId + n).SettingId));
                    }
                }

                Assert.Equal(StrategyType.ShootArrow, masters.GetEnemy(3).StrategyId);
                // Assert.Same proves the enemy's drop points at the shared item row built by the
                // load.
                Assert.Same(masters.GetItem(15), masters.GetEnemy(1).DropCrystal.ItemMaster);
                Assert.All(masters.FloorItems, x => Assert.Same(masters.GetItem(x.ItemId), x.ItemMaster));
                Assert.Equal(1, masters.GetCharacter(2).GetUnlockConditionPaid().ProductMaster.Id);
                // A character without a paid unlock condition gives null here.
                Assert.Null(masters.GetCharacter(1).GetUnlockConditionPaid());
                // The casts fail the test with InvalidCastException if either shop row loads as a
                // different subtype.
                Assert.IsType<PriceMedal>(((ShopMasterMedal)masters.GetShop(11)).ProductMaster.Price);
                Assert.IsType<ChargeShopProductHeadgearPack>(((ShopMasterCharge)masters.GetShop(22)).Product);
                Assert.Equal(8, masters.Gallerys.OfType<GalleryMasterEnemy>().Count());
                Assert.NotEmpty(masters.Aliass.First().Aliases);

                Assert.Equal("Close", masters.GetTermDefinition(new Identity("Common.Close")).DisplayTerm);
                // An unknown term key gives null, just as item lookups do.
                Assert.Null(masters.GetTermDefinition(new Identity("Common.NoSuchKey")));
                Assert.Equal("Close", BrateVo.DotRike.TermDefinition.Common.Close);
            }
        }

        [Fact]
        public void EveryTermKeyTheCodeNamesHasATextInTheData()
        {
            using (var world = new GameTestWorld())
            {
                world.StartGame();

                // Reflection gathers every public static property of every public type in the term
                // namespace, which yields one entry per named key.
                var keys = typeof(BrateVo.DotRike.TermDefinition.Common).Assembly.GetTypes()
                    .Where(t => t.Namespace == "BrateVo.DotRike.TermDefinition" && t.IsPublic)
                    .SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Static))
                    .ToArray();

                // The lower bound makes the test fail if the reflection query matches nothing,
                // which would otherwise let Assert.All pass on an empty array.
                Assert.True(keys.Length >= 548);
                // The failure message names the class and property whose text is missing or empty.
                Assert.All(keys, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.DeclaringType.Name + "." + p.Name));
            }
        }

        [Fact]
        public void ARowReferringToAMissingRowFailsTheLoad()
        {
            // The "N" format gives a GUID without hyphens, so each run gets its own folder.
            var assets = Path.Combine(Path.GetTempPath(), "dotrike-badmasters-" + Guid.NewGuid().ToString("N"));
            var folder = Path.Combine(assets, "StreamingAssets", "AssetBundles", "Standalone", "dotrike", "Json", "Default");
            Directory.CreateDirectory(folder);
            // The FloorItems row refers to ItemId 2, but only item 1 exists, so resolving that
            // reference must fail.
            File.WriteAllText(Path.Combine(folder, "masters.json"), "{ \"Items\": [ { \"Id\": 1, \"Name\": \"Bread\", \"Type\": \"Food\" } ], \"FloorItems\": [ { \"SettingId\": 1, \"ItemId\": 2, \"Probability\": 10 } ] }");
            // An empty terms list keeps the broken item reference as the only thing that can fail.
            File.WriteAllText(Path.Combine(folder, "terms.json"), "[]");
            try
            {
                using (var world = new GameTestWorld(assets))
                {
                    // LoadAsync is called directly instead of through StartGame, so the exception
                    // reaches the test unchanged.
                    var load = MasterRepository.LoadAsync(GameTestWorld.MasterProvider(), JsonSerializerFactory.Instance, CancellationToken.None);

                    // GetAwaiter().GetResult() rethrows the task's own exception rather than
                    // wrapping it in an AggregateException.
                    var error = Assert.Throws<InvalidOperationException>(() => load.GetAwaiter().GetResult());
                    Assert.Contains("ItemMaster 2", error.Message);
                }
            }
            finally
            {
                // The temporary tree is removed recursively even when an assertion above fails.
                Directory.Delete(assets, true);
            }
        }
    }
}
