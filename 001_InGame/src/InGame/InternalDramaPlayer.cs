/*
 * Plays one drama on its own in a scene so it can be checked. It loads the asset bundles, loads
 * the master data JSON for the chosen master and language, looks up the drama by category and id,
 * and picks the libretto for the chosen character. It then plays the drama in the DramaView. Start
 * launches this as a coroutine and only logs any error it raises, while the audio player is
 * created on first use and tied to the component's disposables.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using GeneratedCommon.Serialization.Json;
using WelneLio;
using WelneLio.Audio;
using WelneLio.Audio.Unity;
using WelneLio.Resource;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Game;
using GeneratedCommon.Tasks;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 動作確認用。
    /// </summary>
    public class InternalDramaPlayer : TypedMonoBehaviour
    {
        [SerializeField]
        private DramaView _dramaView = null;

        [SerializeField]
        private MasterSelection _master;

        [SerializeField]
        private DramaCategory _category = DramaCategory.General;

        [SerializeField]
        private int _dramaId = 1;

        [SerializeField]
        private int _characterId;

        /// <summary>
        /// An empty language selects the master's root JSON folder; any other value is appended as
        /// a subfolder.
        /// </summary>
        [SerializeField]
        private string _language = "";

        [SerializeField]
        private GameObject _audioRoot;

        private AssetManager _assetManager;
        
        public AssetManager AssetManager
        {
            get { return _assetManager ?? (_assetManager = new AssetManager()); }
        }

        private AudioPlayer _audioPlayer;

        public AudioPlayer AudioPlayer
        {
            get
            {
                if (_audioPlayer == null)
                {
                    // Registered when the player is first created, so disposing the component's
                    // Disposables destroys the audio root object.
                    this.Disposables.Add(Disposable.Create(() =>
                    {
                        Destroy(_audioRoot);
                    }));
                    var audioEngine = new AudioEngineUnity(_audioRoot)
                    {
                        ResourceProvider = this.AssetManager.Sounds,
                    };
                    _audioPlayer = new AudioPlayer(audioEngine);

                    // When the task helper singleton exists, all sounds stop on its Destroyed
                    // notification.
                    if (SingletonBehaviour<TaskHelperBehaviour>.Instance != null)
                    {
                        SingletonBehaviour<TaskHelperBehaviour>.Instance.Destroyed.Subscribe(() =>
                        {
                            _audioPlayer.StopAll();
                        });
                    }
                }
                return _audioPlayer;
            }
        }

        protected override void Start()
        {
            gameObject.AddComponent<DiagnosticsBehaviour>();

            TaskHelper.StartCoroutine(PlayDramaIterator(CancellationToken.None)).OnError(e =>
            {
                Debug.LogError(e);
            });
        }

        private IEnumerator PlayDramaIterator(CancellationToken ct)
        {
            yield return AssetBundleAssetLoader.InitializeAsync(new[] { "dotrike" });

            var jsonResource = new RawDataResourceProvider(new AssetBundleResourceProvider()
            {
                RootPath = "Json/" + _master.ToString() + (string.IsNullOrEmpty(_language) ? "" : "/" + _language)
            });
            var loadingTask = MasterRepository.LoadAsync(jsonResource, JsonSerializerFactory.Instance, ct);

            yield return loadingTask;
            var master = loadingTask.Result;

            var library = master.GetDrama((int)_category);
            var drama = library.Dramas.FirstOrDefault(x => x.Id == _dramaId);
            // A character id of 0 matches the libretto whose CharacterMasterId is null; any other
            // id matches that exact id.
            var libretto = drama.Librettos.FirstOrDefault(x => x.CharacterMasterId == (_characterId != 0 ? _characterId : (int?)null));

            var assetManager = new AssetManager();

            // The drama's assets come from a new AssetManager, while sound goes through the
            // AudioPlayer property.
            yield return _dramaView.Play(drama.Title, libretto, master.DramaSettingMaster, assetManager.Dramas, this.AudioPlayer, null, false, ct);
        }
    }
}
