using System;
using System.Threading.Tasks;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;
using WelneLio.Audio;
using WelneLio.Audio.Unity;

/// <summary>
/// The game's sound calls, all going to one shared AudioPlayer. The player is made on first use:
/// it plays through AudioSources under an "AudioPlayer" object that lives across scenes, with
/// clips from the game's sound resources.
/// </summary>
public static class AudioConsumerExtensions
{
    private static readonly TimeSpan DefaultFadeOutDuration = TimeSpan.FromSeconds(1);

    private static AudioPlayer _audioPlayer;
    private static GameObject _audioRoot;

    public static AudioPlayer AudioPlayer
    {
        get
        {
            // The player goes with its root object, so a reset engine gets a new one.
            if (_audioRoot == null)
            {
                _audioRoot = new GameObject(nameof(AudioPlayer));
                UnityEngine.Object.DontDestroyOnLoad(_audioRoot);
                _audioPlayer = new AudioPlayer(new AudioEngineUnity(_audioRoot) { ResourceProvider = new AssetManager().Sounds });
            }
            return _audioPlayer;
        }
    }

    public static void Play(this IAudioConsumer consumer, IPlayList playList)
    {
        AudioPlayer.Play(playList);
    }

    /// <summary>
    /// Stops everything in the playlist's category, then plays it.
    /// </summary>
    public static void PlayExclusive(this IAudioConsumer consumer, IPlayList playList)
    {
        AudioPlayer.PlayExclusive(playList);
    }

    public static void Stop(this IAudioConsumer consumer, string category)
    {
        AudioPlayer.Stop(category);
    }

    public static Task FadeOut(this IAudioConsumer consumer, string category)
    {
        return FadeOut(consumer, category, DefaultFadeOutDuration);
    }

    public static Task FadeOut(this IAudioConsumer consumer, string category, TimeSpan duration)
    {
        return AudioPlayer.FadeOut(category, duration);
    }

    /// <summary>
    /// The background music playing now, or null.
    /// </summary>
    public static IPlayList GetCurrentBgm(this IAudioConsumer consumer)
    {
        return AudioPlayer.GetCurrent(AudioCategories.Bgm);
    }
}
