/*
 * Saves a suspended dungeon run through the interruption storage of a game started on an empty
 * temporary folder, reads it back, compares a sample of its fields, then deletes it. SuspendedRun
 * builds the data by hand and fills every array and the nested player record, so the nested types
 * go through the same save and read.
 */
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using Xunit;

namespace DotRike.Tests.GameTests
{
    public class InterruptionTests
    {
        /// <summary>
        /// Most checked values are nonzero, so a field read back as zero fails its compare.
        /// </summary>
        private static DungeonInterruptionData SuspendedRun()
        {
            var sword = new ItemInterruptionData(new Item(11, 1, 3, null, true), 0, true, null, ItemIdentificationState.Identified, null);
            // The potion is unidentified and carries a temporary ability; it sits second in Items,
            // which is where the read-back check looks for it.
            var potion = new ItemInterruptionData(new Item(12, 6, 0, null, false), 0, true, null, ItemIdentificationState.Unidentified, new Ability(AbilityType.ExpRate, 120));
            return new DungeonInterruptionData
            {
                Version = DungeonInterruptionStorage.DataVersion,
                DungeonId = 2,
                PlayerCharacterMasterId = 1,
                GameLogicRandomState = new byte[] { 1, 2, 3, 4 },
                FloorGenerationRandomSeed = 77,
                DungeonTurnCount = 40,
                FloorTurnCount = 12,
                FloorNumber = 2,
                LapRecordsSeconds = new[] { 95 },
                ItemInterruptionDataArray = new[] { new ItemInterruptionData(new Item(13, 8, 0, null, false), 0x0305, false, 4, ItemIdentificationState.Identified, null) },
                EnemyInterruptionDataArray = new[] { new EnemyInterruptionData { EnemyId = 3, Loc = 0x0407, Dir = Dir.East, Hp = 9, MaxHp = 14, StrategyType = StrategyType.ShootArrow, StatusData = new[] { 1, 2 } } },
                TrapInterruptionDataArray = new[] { new TrapInterruptionData { TrapId = 2, Loc = 0x0203, IsDiscovered = true } },
                TipsInterruptionDataArray = new TipsInterruptionData[0],
                PlayerInterruptionData = new PlayerInterruptionData
                {
                    Loc = 0x0102, Dir = Dir.West, Hp = 12, MaxHp = 15, Satiety = 80, MaxSatiety = 100, Gold = 42,
                    Items = new[] { sword, potion }, EquipmentItemIds = new[] { 11 }, Sealing = SealType.Food | SealType.Wand, DeathReason = 0,
                },
                EnemyAchievements = new[] { 0x0301 },
                ItemAchievements = new[] { 6 },
            };
        }

        [Fact]
        public void ASuspendedRunIsReadBackEqual()
        {
            using (var world = new GameTestWorld())
            {
                // StartGame loads the shipped masters and the empty save first; the storage is
                // reached through the game's DungeonModel.
                var storage = world.StartGame().DungeonModel.DungeonInterruptionStorage;
                storage.Save(SuspendedRun());

                Assert.True(storage.Exists());
                var read = storage.Read();
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, read.GameLogicRandomState);
                Assert.Equal(2, read.FloorNumber);
                // The lone map item's location and mimic id come from the second and fourth
                // arguments of its ItemInterruptionData.
                Assert.Equal(0x0305, read.ItemInterruptionDataArray.Single().Loc);
                Assert.Equal(4, read.ItemInterruptionDataArray.Single().MimicEnemyId);
                Assert.Equal(StrategyType.ShootArrow, read.EnemyInterruptionDataArray.Single().StrategyType);
                Assert.Equal(Dir.West, read.PlayerInterruptionData.Dir);
                Assert.Equal(SealType.Food | SealType.Wand, read.PlayerInterruptionData.Sealing);
                // EquipmentItemIds holds only 11, the sword's id, so exactly one equipped item
                // must come back, and it must read as cursed.
                var equipped = read.PlayerInterruptionData.EquippedItems.Single();
                Assert.Equal(11, equipped.Id);
                Assert.True(equipped.IsCursed);
                Assert.Equal(ItemIdentificationState.Unidentified, read.PlayerInterruptionData.Items[1].ItemIdentificationState);
                Assert.Equal(120, read.PlayerInterruptionData.Items[1].TemporaryAbility.Value);

                // Delete removes the saved run so Exists turns false; the world's Dispose removes
                // the whole folder afterwards.
                storage.Delete();
                Assert.False(storage.Exists());
            }
        }
    }
}
