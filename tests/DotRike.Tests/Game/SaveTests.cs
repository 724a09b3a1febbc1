/*
 * These tests play a game in memory, then start a new game from the same storage and check that
 * what was saved is read back. A damaged sync-result file is expected to make loading throw until
 * DeleteSyncResult clears it, after which the save starts empty. A serialized backup is expected
 * to restore both the live and the stored state, and undecodable bytes are expected to be
 * rejected.
 */
using System;
using System.IO;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using GeneratedCommon.Serialization.Json;
using Xunit;

namespace DotRike.Tests.GameTests
{
    public class SaveTests
    {
        [Fact]
        public void ASaveWrittenThroughTheStoragesIsReadBackEqual()
        {
            using (var world = new GameTestWorld())
            {
                var game = world.StartGame();
                game.ItemModel.AddGold(1000);
                game.ItemModel.AddMedal(7);
                // The later checks expect shop row 3 to cost 60 gold and to put one baggage entry
                // of item 5 with value 10 into the bag.
                game.ShopModel.BuyItem((ShopMasterGold)game.Masters.GetShop(3));
                game.ItemModel.EquipHeadgear(1, 19);
                game.CharacterModel.SetLatestSelectedCharacterId(1);
                game.ReadDramaModel.SetDramaAsRead(DramaCategory.Help, 4, 0);
                var weapon = new Item(900, 1, 2, new BonusAbility(1, new Ability(AbilityType.SlimeKiller, 150)), false);
                // The values this result should carry into the ranking are the date, score 1234,
                // the laps 100 and 250, the two-line content, the weapon and headgear 19.
                var result = new AdventureResult(new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.Zero), 2, 1, DungeonResultType.Win,
                    "4F\nCleared the forest.", 1234, 5, 100, 250, 40, 8, 8, 600, 321, new[] { 100, 250 }, false, false,
                    null, SealType.Potion, weapon, null, null, 19, false);
                // The result is recorded, and true is expected back.
                Assert.True(game.DungeonModel.AddAdventureResult(DungeonResultType.Win, result));
                // The forest's clear unlocks Tess at once.
                Assert.Contains(3, game.CharacterModel.UnlockedCharacterIds.Item);

                // A second StartGame builds a fresh game from the saved files, so every assertion
                // on again checks persisted state rather than the live objects.
                var again = world.StartGame();

                Assert.Equal(1000 - 60, again.ItemModel.Gold.Item);
                Assert.Equal(7, again.ItemModel.Medal.Item);
                var arrows = again.ItemModel.BaggageItems.Items.Single();
                // The baggage item keeps its own id through the save, not only its master id.
                Assert.Equal(game.ItemModel.BaggageItems.Items.Single().Id, arrows.Id);
                Assert.Equal(5, arrows.MasterId);
                Assert.Equal(10, arrows.Value);
                // After the reload the item is linked to the new game's master row, not to the
                // first game's.
                Assert.Same(again.Masters.GetItem(5), arrows.ItemMaster);
                Assert.Equal(19, again.ItemModel.GetEquippedHeadgear(1).Id);
                Assert.Equal(1, again.CharacterModel.LatestSelectedCharacterId);
                Assert.False(again.ReadDramaModel.IsUnread(DramaCategory.Help, 4));
                Assert.Equal(1, again.DungeonModel.GetAchievedCount(2));
                Assert.Equal(SealType.Potion, again.DungeonModel.GetSealed(again.Masters.GetDungeon(2)));
                Assert.True(again.DungeonModel.GetAchievement(2)[DungeonAchievementType.Clear]);
                // Only this one run was recorded for dungeon 2, so the ranking holds a single
                // entry, ranked first.
                var ranked = again.DungeonModel.RankingStorage.GetRanking(2).Single();
                Assert.Equal(result.Date, ranked.Date);
                Assert.Equal(1234, ranked.Score);
                Assert.Equal(1, ranked.Rank);
                Assert.Equal(new[] { 100, 250 }, ranked.LapRecordsSeconds);
                Assert.Equal("4F\nCleared the forest.", ranked.ResultContent);
                // The weapon is stored with its bonus ability, so the ranking entry can show it
                // after a reload.
                Assert.Equal(AbilityType.SlimeKiller, ranked.Weapon.BonusAbility.Ability.Id);
                Assert.Equal(6, ranked.Weapon.Offense);
                Assert.Same(again.Masters.GetItem(19), ranked.HeadgearItemMaster);
            }
        }

        [Fact]
        public void ADamagedSaveIsRefusedUntilItIsDeleted()
        {
            using (var world = new GameTestWorld())
            {
                var game = world.StartGame();
                game.ItemModel.AddGold(50);
                // The truncated JSON overwrites the saved sync result, making it unreadable.
                File.WriteAllText(Path.Combine(world.PersistentPath, "syncresult.json"), "{ \"Gold\": ");

                // ThrowsAny accepts any exception type, so the test does not depend on which JSON
                // error the reader raises.
                Assert.ThrowsAny<Exception>(() => game.LoadSyncResult());

                game.DeleteSyncResult();
                game.LoadSyncResult();
                // Once the file is deleted the load starts from an empty save, so the 50 gold
                // added earlier is gone.
                Assert.Equal(0, game.ItemModel.Gold.Item);
            }
        }

        [Fact]
        public void ABackupRestoresTheSaveItWasTakenFrom()
        {
            using (var world = new GameTestWorld())
            {
                var game = world.StartGame();
                game.ItemModel.AddGold(300);
                // The bytes capture the state holding 300 gold, before the extra 700 is added.
                var bytes = game.BackupModel.Serialize(game.BackupModel.GetBackup());
                game.ItemModel.AddGold(700);

                game.BackupModel.ResetFromBackup(game.BackupModel.Deserialize(bytes));

                Assert.Equal(300, game.ItemModel.Gold.Item);
                // A fresh game also sees 300, so the restore was written through to storage and
                // not only to the live model.
                Assert.Equal(300, world.StartGame().ItemModel.Gold.Item);
                Assert.ThrowsAny<Exception>(() => game.BackupModel.Deserialize(new byte[] { 1, 2, 3 }));
            }
        }
    }
}
