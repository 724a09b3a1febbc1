using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace WelneLio.Audio
{
    /// <summary>
    /// Plays playlists on an engine, each category at its own volume. A looping playlist owns its
    /// category: playing one stops what else plays there, and asking for the one already playing
    /// lets it go on. Other playlists play over each other.
    /// </summary>
    public class AudioPlayer
    {
        private readonly AudioEngine _engine;
        private readonly List<Playing> _playing = new List<Playing>();
        private readonly Dictionary<string, float> _volumes = new Dictionary<string, float>();

        public AudioPlayer(AudioEngine engine)
        {
            _engine = engine;
        }

        /// <summary>
        /// A null playlist plays nothing.
        /// </summary>
        public void Play(IPlayList playList)
        {
            if (playList == null) return;

            if (IsLooping(playList))
            {
                if (_playing.Any(x => x.PlayList == playList && !x.IsStopped)) return;
                Stop(playList.Category);
            }

            var playing = new Playing(playList);
            _playing.Add(playing);
            TaskHelper.StartCoroutine(PlayIterator(playing));
        }

        /// <summary>
        /// Stops everything in the playlist's category, then plays it.
        /// </summary>
        public void PlayExclusive(IPlayList playList)
        {
            if (playList == null) return;
            Stop(playList.Category);
            Play(playList);
        }

        public void Stop(string category)
        {
            foreach (var x in _playing.Where(x => x.PlayList.Category == category)) x.Stop();
            _playing.RemoveAll(x => x.IsStopped);
        }

        public void StopAll()
        {
            foreach (var x in _playing) x.Stop();
            _playing.Clear();
        }

        /// <summary>
        /// Lowers the category to silence over the duration of engine time, then stops it.
        /// </summary>
        public Task FadeOut(string category, TimeSpan duration)
        {
            var targets = _playing.Where(x => x.PlayList.Category == category && !x.IsStopped).ToArray();
            if (targets.Length == 0) return Task.CompletedTask;
            return TaskHelper.StartCoroutine(FadeOutIterator(targets, (float)duration.TotalSeconds));
        }

        /// <summary>
        /// The playlist that started last of those still playing in the category, or null.
        /// </summary>
        public IPlayList GetCurrent(string category)
        {
            return _playing.LastOrDefault(x => x.PlayList.Category == category && !x.IsStopped)?.PlayList;
        }

        /// <summary>
        /// The volume of a category, 1 until set; it applies to what plays there now and later.
        /// </summary>
        public void SetVolume(string category, float volume)
        {
            _volumes[category] = volume;
            foreach (var x in _playing.Where(x => x.PlayList.Category == category)) x.CategoryVolume = volume;
        }

        private float GetVolume(string category)
        {
            return _volumes.TryGetValue(category, out var v) ? v : 1f;
        }

        private static bool IsLooping(IPlayList playList)
        {
            return playList.Tracks.Any(x => x.Loop.IsInfinity);
        }

        private IEnumerator PlayIterator(Playing playing)
        {
            playing.CategoryVolume = GetVolume(playing.PlayList.Category);
            foreach (var track in playing.PlayList.Tracks.ToArray())
            {
                if (playing.IsStopped) break;
                playing.Start(_engine, track);
                while (playing.IsVoicePlaying) yield return null;
            }
            _playing.Remove(playing);
        }

        private static IEnumerator FadeOutIterator(Playing[] targets, float seconds)
        {
            var elapsed = 0f;
            while (elapsed < seconds)
            {
                yield return null;
                elapsed += Time.deltaTime;
                foreach (var x in targets) x.Fade = Mathf.Clamp01(1f - elapsed / seconds);
            }
            foreach (var x in targets) x.Stop();
        }

        private class Playing
        {
            private AudioVoice _voice;
            private float _categoryVolume = 1f;
            private float _fade = 1f;

            public IPlayList PlayList { get; }

            public bool IsStopped { get; private set; }

            public bool IsVoicePlaying => !IsStopped && _voice != null && _voice.IsPlaying;

            public float CategoryVolume
            {
                get { return _categoryVolume; }
                set
                {
                    _categoryVolume = value;
                    if (_voice != null) _voice.Volume = _categoryVolume * _fade;
                }
            }

            public float Fade
            {
                get { return _fade; }
                set
                {
                    _fade = value;
                    if (_voice != null) _voice.Volume = _categoryVolume * _fade;
                }
            }

            public Playing(IPlayList playList)
            {
                PlayList = playList;
            }

            public void Start(AudioEngine engine, Track track)
            {
                _voice = engine.Play(track, _categoryVolume * _fade);
            }

            public void Stop()
            {
                IsStopped = true;
                _voice?.Stop();
            }
        }
    }
}
