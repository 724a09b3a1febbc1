/*
 * Tests of the audio layer. Three tests use a FakeEngine that records every voice AudioPlayer asks
 * for; its FakeVoice counts as playing until it is stopped or a test marks it ended. Engine.Frame
 * and Engine.Frames advance time, which lets fades run and playlists move to the next track. The
 * first test instead plays through a real AudioSource from a temporary asset bundle folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using WelneLio.Audio;
using WelneLio.UI.Controls;
using Xunit;

namespace DotRike.Tests.WelneLioTests
{
    public class AudioTests
    {
        private class FakeVoice : AudioVoice
        {
            public Track Track { get; }

            public bool Stopped { get; private set; }

            public bool Ended { get; set; }

            public override float Volume { get; set; }

            /// <summary>
            /// Setting Ended is how a test makes a track finish, without the player having stopped
            /// it.
            /// </summary>
            public override bool IsPlaying => !Stopped && !Ended;

            public FakeVoice(Track track, float volume)
            {
                Track = track;
                Volume = volume;
            }

            public override void Stop() => Stopped = true;
        }

        private class FakeEngine : AudioEngine
        {
            public List<FakeVoice> Voices { get; } = new List<FakeVoice>();

            public override AudioVoice Play(Track track, float volume)
            {
                var voice = new FakeVoice(track, volume);
                Voices.Add(voice);
                return voice;
            }
        }

        private static IPlayList Bgm(string path)
        {
            // Music tracks loop forever at volume 0.4; effects play at 0.8 with no loop count
            // given.
            var list = new PlayList(AudioCategories.Bgm) { Name = path };
            list.Tracks.Add(new Track(path, 0.4f, TimeSpan.Zero, LoopCount.Infinity));
            return list;
        }

        private static IPlayList Se(string path)
        {
            var list = new PlayList(AudioCategories.SoundEffect) { Name = path };
            list.Tracks.Add(new Track(path, 0.8f, TimeSpan.Zero));
            return list;
        }

        [Fact]
        public void AViewPlaysMusicThroughAnAudioSource()
        {
            // A temporary folder is pointed to by DOTRIKE_ASSETS. The old value is restored and
            // the folder deleted in finally.
            var assets = Path.Combine(Path.GetTempPath(), "welnelio-sound-" + Guid.NewGuid().ToString("N"));
            var previous = Environment.GetEnvironmentVariable("DOTRIKE_ASSETS");
            Environment.SetEnvironmentVariable("DOTRIKE_ASSETS", assets);
            try
            {
                Engine.Reset();
                var file = Path.Combine(assets, "StreamingAssets", "AssetBundles", "Standalone", "welneliosound", "Sounds", "WelneLioTest", "TestBgm.ogg");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, new byte[16]);
                // The bundle must be initialized before the view plays, since the track path is
                // looked up in it.
                AssetBundleAssetLoader.InitializeAsync("welneliosound").Wait();
                var view = new GameObject("View").AddComponent<CommonView>();
                var bgm = Bgm("WelneLioTest/TestBgm");

                view.Play(bgm);
                var source = GameObject.Find("AudioPlayer").GetComponentInChildren<AudioSource>();
                Assert.True(source.isPlaying);
                Assert.True(source.loop);
                Assert.Equal(0.4f, source.volume, 3);
                Assert.Equal("TestBgm", source.clip.name, ignoreCase: true);
                Assert.Same(bgm, view.GetCurrentBgm());

                var fade = view.FadeOut(AudioCategories.Bgm);
                Engine.Frames(62);
                Assert.True(fade.IsCompletedSuccessfully);
                // A destroyed Unity object compares equal to null, so this checks that the fade
                // destroyed the source.
                Assert.True(source == null);
                Assert.Null(view.GetCurrentBgm());
            }
            finally
            {
                AssetBundle.UnloadAllAssetBundles(true);
                Environment.SetEnvironmentVariable("DOTRIKE_ASSETS", previous);
                Directory.Delete(assets, true);
            }
        }

        [Fact]
        public void MusicOwnsItsCategoryWhileEffectsPlayTogether()
        {
            Engine.Reset();
            var engine = new FakeEngine();
            var player = new AudioPlayer(engine);
            var title = Bgm("title");
            var home = Bgm("home");

            // Playing the same music twice starts it once, each effect play gets its own voice,
            // and null plays nothing: 1 + 2 + 0 gives the three voices asserted below.
            player.Play(title);
            player.Play(title);
            player.Play(Se("ok"));
            player.Play(Se("ok"));
            player.Play(null);
            Assert.Equal(3, engine.Voices.Count);
            Assert.Same(title, player.GetCurrent(AudioCategories.Bgm));

            // New music stops the old music's voice (index 0) but leaves both effect voices
            // playing.
            player.Play(home);
            Assert.True(engine.Voices[0].Stopped);
            Assert.False(engine.Voices[1].Stopped || engine.Voices[2].Stopped);
            Assert.Same(home, player.GetCurrent(AudioCategories.Bgm));

            // Exclusive play stops the other effect voices (1 and 2). Voice 3 is the home music,
            // which keeps playing.
            player.PlayExclusive(Se("victory"));
            Assert.True(engine.Voices[1].Stopped && engine.Voices[2].Stopped);
            Assert.False(engine.Voices[3].Stopped);
        }

        [Fact]
        public void FadeOutLowersTheCategoryThenStopsIt()
        {
            Engine.Reset();
            var engine = new FakeEngine();
            var player = new AudioPlayer(engine);
            player.SetVolume(AudioCategories.Bgm, 0.5f);
            player.Play(Bgm("home"));
            var voice = engine.Voices.Single();
            // The voice starts at 0.5, the category volume set above, not the track's 0.4.
            Assert.Equal(0.5f, voice.Volume);

            var fade = player.FadeOut(AudioCategories.Bgm, TimeSpan.FromSeconds(0.5));
            // After 15 frames the volume has dropped to about half of 0.5 and the fade is not
            // done; 31 frames in total finish it, stop the voice and clear the category.
            Engine.Frames(15);
            Assert.InRange(voice.Volume, 0.2f, 0.3f);
            Assert.False(fade.IsCompleted);
            Engine.Frames(16);

            Assert.True(fade.IsCompletedSuccessfully);
            Assert.True(voice.Stopped);
            Assert.Null(player.GetCurrent(AudioCategories.Bgm));
        }

        [Fact]
        public void APlaylistPlaysItsTracksInTurn()
        {
            Engine.Reset();
            var engine = new FakeEngine();
            var player = new AudioPlayer(engine);
            var list = new PlayList(AudioCategories.SoundEffect) { Name = "two" };
            list.Tracks.Add(new Track("first", 1f, TimeSpan.Zero));
            list.Tracks.Add(new Track("second", 1f, TimeSpan.Zero));

            // Only the first track plays until its voice ends. The next frame notices this and
            // starts the second; after the last one ends, the category has no current playlist.
            player.Play(list);
            Assert.Equal(new[] { "first" }, engine.Voices.Select(x => x.Track.Path));
            engine.Voices[0].Ended = true;
            Engine.Frame();

            Assert.Equal(new[] { "first", "second" }, engine.Voices.Select(x => x.Track.Path));
            engine.Voices[1].Ended = true;
            Engine.Frame();
            Assert.Null(player.GetCurrent(AudioCategories.SoundEffect));
        }
    }
}
