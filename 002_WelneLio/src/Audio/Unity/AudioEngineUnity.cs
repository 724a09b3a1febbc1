/*
 * Play starts loading the clip and hands back a SourceVoice at once. The voice makes its source
 * object right away and starts playback only when the load finishes, either inside the constructor
 * or in a continuation. Stop, volume changes and the end of the load can come in any order, so
 * each checks _isStopped and _source before touching the source.
 */
using System.Threading.Tasks;
using UnityEngine;
using WelneLio.Resource;

namespace WelneLio.Audio.Unity
{
    /// <summary>
    /// Plays tracks through the engine's AudioSource: each track gets an object with its own
    /// AudioSource under the audio root, removed again when the track is stopped. Clips are loaded
    /// by path from the resource provider; a track whose clip is not found plays nothing.
    /// </summary>
    public class AudioEngineUnity : AudioEngine
    {
        private readonly GameObject _audioRoot;

        public IResourceProvider ResourceProvider { get; set; }

        public AudioEngineUnity(GameObject audioRoot)
        {
            _audioRoot = audioRoot;
        }

        public override AudioVoice Play(Track track, float volume)
        {
            // With no ResourceProvider the task is null, and the voice starts out stopped.
            var clipTask = ResourceProvider?.LoadAsync<AudioClip>(track.Path);
            return new SourceVoice(_audioRoot, track, volume, clipTask);
        }

        private class SourceVoice : AudioVoice
        {
            private readonly Track _track;
            private Task<AudioClip> _clipTask;
            private float _volume;
            private AudioSource _source;
            private bool _isStopped;

            public SourceVoice(GameObject root, Track track, float volume, Task<AudioClip> clipTask)
            {
                _track = track;
                _volume = volume;
                _clipTask = clipTask;
                // With no source, IsPlaying is false from the start, so AudioPlayer's loop goes
                // straight on to the next track.
                if (clipTask == null || root == null)
                {
                    _isStopped = true;
                    return;
                }

                var go = new GameObject(track.Path);
                go.transform.SetParent(root.transform, false);
                _source = go.AddComponent<AudioSource>();

                // ExecuteSynchronously runs StartSource as the load completes rather than queueing
                // it.
                if (clipTask.IsCompleted) StartSource();
                else clipTask.ContinueWith(_ => StartSource(), TaskContinuationOptions.ExecuteSynchronously);
            }

            public override float Volume
            {
                get { return _volume; }
                set
                {
                    _volume = value;
                    // The source plays at the track volume times this factor, for example 0.8
                    // times 0.5 gives 0.4. Until the source exists only the factor is kept, and
                    // StartSource applies it.
                    if (_source != null) _source.volume = _track.Volume * _volume;
                }
            }

            /// <summary>
            /// True while the clip is loading or its source plays.
            /// </summary>
            public override bool IsPlaying => !_isStopped && _source != null && (!_clipTask.IsCompleted || _source.isPlaying);

            public override void Stop()
            {
                // The flag is set first so that a StartSource arriving later does nothing. A
                // second Stop finds _source null and has no effect.
                _isStopped = true;
                if (_source != null)
                {
                    _source.Stop();
                    Object.Destroy(_source.gameObject);
                }
                _source = null;
            }

            private void StartSource()
            {
                if (_isStopped || _source == null) return;
                // A faulted or cancelled load, or a null clip, stops the voice and removes its
                // object.
                if (_clipTask.Status != TaskStatus.RanToCompletion || _clipTask.Result == null)
                {
                    Stop();
                    return;
                }

                _source.clip = _clipTask.Result;
                _source.volume = _track.Volume * _volume;
                _source.loop = _track.Loop.IsInfinity;
                // The clip starts at the track's offset, for example 1.5 seconds in.
                _source.time = (float)_track.Start.TotalSeconds;
                _source.Play();
            }
        }
    }
}
