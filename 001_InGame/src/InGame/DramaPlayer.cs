/*
 * Plays a drama scene whose data comes from standard input. Once the asset bundle loader's
 * initialization succeeds, it reads three lines, deserializes the second and third as JSON, and
 * hands them to the serialized DramaView together with drama assets and an audio player. The audio
 * player and the asset manager behind it are created on first use and then reused, and destroying
 * the audio root object is left to Disposables.
 */
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.Audio;
using WelneLio.Audio.Unity;
using WelneLio.UI.Controls;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using System;
using System.Reactive.Disposables;
using UnityEngine;

namespace InGame
{
    public class DramaPlayer : TypedMonoBehaviour
    {
        [SerializeField]
        private DramaView _dramaView;

        [SerializeField]
        private GameObject _audioRoot;

        private AssetManager _assetManager;
        /// <summary>
        /// Created on first access and then reused; its Sounds provider feeds the audio engine
        /// built in AudioPlayer.
        /// </summary>
        public AssetManager AssetManager => _assetManager ?? (_assetManager = new AssetManager());

        private AudioPlayer _audioPlayer;
        public AudioPlayer AudioPlayer
        {
            get
            {
                // Setup runs only once, so the disposable that destroys _audioRoot is registered a
                // single time and later reads return the same player.
                if (_audioPlayer == null)
                {
                    Disposables.Add(Disposable.Create(() => Destroy(_audioRoot)));
                    var audioEngine = new AudioEngineUnity(_audioRoot)
                    {
                        ResourceProvider = AssetManager.Sounds,
                    };
                    _audioPlayer = new AudioPlayer(audioEngine);
                    // Without a TaskHelperBehaviour instance, no StopAll hook is attached to its
                    // Destroyed signal.
                    if (TaskHelperBehaviour.Instance != null)
                    {
                        TaskHelperBehaviour.Instance.Destroyed.Subscribe(() => _audioPlayer.StopAll());
                    }
                }
                return _audioPlayer;
            }
        }

        protected override void Awake()
        {
            // Fixes a 432 by 768 windowed resolution before the base Awake runs.
            Screen.SetResolution(432, 768, false);
            base.Awake();
        }

        protected override void Start()
        {
            // Start does not wait on the loader; input is read only inside the success callback.
            AssetBundleAssetLoader.InitializeAsync("dotrike").OnSuccess(() =>
            {
                // The lines are read in a fixed order: polling rate, then libretto JSON, then
                // master drama JSON. An empty libretto line skips playback entirely.
                var pollingRateForGamePad = Console.In.ReadLine();
                var libretto = Console.In.ReadLine();
                var masterDrama = Console.In.ReadLine();

                if (!string.IsNullOrEmpty(libretto))
                {
                    // テキスト入力
                    var drama = GeneratedCommon.Serialization.Json.JsonSerializerFactory
                        .Deserialize<DramaLibretto>(libretto);

                    var masterData = GeneratedCommon.Serialization.Json.JsonSerializerFactory
                        .Deserialize<GameSettingMasterDrama>(masterDrama);

                    // A new AssetManager, separate from the AssetManager property, supplies the
                    // drama assets, while the AudioPlayer property supplies sound.
                    var assetManager = new AssetManager();
                    var assetProvider = assetManager.Dramas;

                    _dramaView.Play(
                        pollingRateForGamePad,
                        drama,
                        masterData,
                        assetProvider,
                        AudioPlayer,
                        null,
                        false,
                        System.Threading.CancellationToken.None);
                }
            }).FireAndForget();
        }
    }
}
