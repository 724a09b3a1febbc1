/*
 * This checks that a recorder rebuilt from a suspended run's item list, plus one item acquired
 * after resuming, yields gallery achievements that mark shared entry 101 as acquired. The two
 * items are expected to produce exactly one item entry between them, not two.
 */
using System.Linq;
using BrateVo.DotRike;
using DotRike.Tests.GameTests;
using InGame;
using Xunit;
using Assert = Xunit.Assert;

namespace DotRike.Tests.InGameTests
{
    public class AchievementRecorderTests
    {
        [Fact]
        public void ItemsFoundInAResumedRunThatShareAGalleryEntryReachTheGallery()
        {
            using (var world = new GameTestWorld())
            {
                var game = world.StartGame();
                // The speed potion was found before the run was suspended, the healing potion after; both
                // belong to gallery entry 101.
                var recorder = DungeonAchievementRecorder.FromInterruptionData(game.Masters, game.GalleryModel, new int[0], new[] { 7 });
                recorder.AcquiredItem(6);

                game.GalleryModel.AddGalleryAchievements(recorder.GetGalleryAchievements());

                var entry = (GalleryAchievementItem)game.GalleryModel.GalleryAchievements.GetItem(101.ToIdentity());
                Assert.True(entry.IsAcquired);
                Assert.Single(game.GalleryModel.GalleryAchievements.Items.OfType<GalleryAchievementItem>());
            }
        }
    }
}
