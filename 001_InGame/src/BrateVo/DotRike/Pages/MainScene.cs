using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Serialization;
using GeneratedCommon.Serialization.Json;
using GeneratedCommon.Tasks;
using WelneLio.Storage;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Development;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.Pages.Home;
using BrateVo.DotRike.Pages.Startup;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation.Behaviours;
using TaskNavigation.Navigatables.Dialogs;
using TaskNavigation.Navigation;
using UnityEngine;

namespace BrateVo.DotRike.Pages
{
    /// <summary>
    /// The scene root "Main" (beside ScreenSetting). It makes the game and its services, puts
    /// them in the root data bag under the types the pages and dialogs read them by, asks for the
    /// GDPR consent and then runs the pages: the title first, then home and the dungeon as the
    /// pages lead. It also stands for the loading screen and the application's pause and quit.
    /// </summary>
    public class MainScene : MainSceneBase, ILoading, ISuspend
    {
        /// <summary>
        /// The master data set under "Json/" in the asset bundle.
        /// </summary>
        const string BundleName = "dotrike";

        /// <summary>
        /// The parent of the pages (found by name as "Page" too).
        /// </summary>
        public RectTransform Page;

        /// <summary>
        /// The parent of the dark background behind the dialogs, drawn over the pages.
        /// </summary>
        public RectTransform LowerPanel;

        /// <summary>
        /// The parent of the dialogs and dramas, above the pages and the background.
        /// </summary>
        public RectTransform UpperPanel;

        /// <summary>
        /// Where the pages put the SpriteStudio characters shown on screen (the mesh that shows
        /// what the SpriteStudio camera sees), and those drawn into a render texture for the
        /// dialogs.
        /// </summary>
        public MeshRenderer SpriteStudioCameraView;

        public Transform SpriteStudioRenderTextureCameraView;

        /// <summary>
        /// Shown while a piece of work runs under LoadingOn.
        /// </summary>
        public GameObject Loading;

        [SerializeField]
        GamePadController _gamePadController = null;

        [SerializeField]
        AdController _adController = null;

        /// <summary>
        /// The debug overlay; only a development build shows it.
        /// </summary>
        [SerializeField]
        DebugInfoView _debugInfoView = null;

        [SerializeField]
        FramePerSecond _framePerSecond = null;

        readonly Subject<Unit> _pausedOrQuitted = new Subject<Unit>();
        readonly Subject<Unit> _returnFromSuspend = new Subject<Unit>();
        int _loadingCount;
        float? _bgmVolume;
        float? _seVolume;

        /// <summary>
        /// The running scene; null before it wakes and after it is destroyed.
        /// </summary>
        public static MainScene Current { get; private set; }

        public GameModel Game { get; private set; }

        public LocalizationManager LocalizationManager { get; private set; }

        public DialogManager DialogManager { get; } = new DialogManager();

        public IObservable<Unit> PausedOrQuitted => _pausedOrQuitted;

        public IObservable<Unit> ReturnFromSuspend => _returnFromSuspend;

        protected override void AwakeInternal()
        {
            base.AwakeInternal();
            Current = this;
            if (Loading != null)
            {
                Loading.SetActive(false);
            }
            Application.quitting += OnQuitting;
        }

        protected override void OnInitialized(CancellationToken ct)
        {
            base.OnInitialized(ct);
            RunAsync(ct).FireAndForget();
        }

        protected override void OnDestroyInternal()
        {
            base.OnDestroyInternal();
            Application.quitting -= OnQuitting;
            if (Current == this)
            {
                Current = null;
            }
        }

        void Update()
        {
            // The sound settings write the volumes into the options; they are heard from the next
            // frame on.
            var option = Game?.OptionModel;
            if (option == null)
            {
                return;
            }
            if (_bgmVolume != option.BgmVolume)
            {
                _bgmVolume = option.BgmVolume;
                AudioConsumerExtensions.AudioPlayer.SetVolume(AudioCategories.Bgm, option.BgmVolume);
            }
            if (_seVolume != option.SeVolume)
            {
                _seVolume = option.SeVolume;
                AudioConsumerExtensions.AudioPlayer.SetVolume(AudioCategories.SoundEffect, option.SeVolume);
            }
        }

        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                _pausedOrQuitted.OnNext(Unit.Default);
            }
            else
            {
                _returnFromSuspend.OnNext(Unit.Default);
            }
        }

        void OnQuitting()
        {
            _pausedOrQuitted.OnNext(Unit.Default);
        }

        /// <summary>
        /// Makes and joins the services in the order they need each other, then runs the pages.
        /// </summary>
        async Task RunAsync(CancellationToken ct)
        {
            // The save and the options (read at once, for the language below).
            var storage = new LocalFolderStorage(Application.persistentDataPath);
            var game = new GameModel(storage);
            Game = game;
            _gamePadController.Initialize(game.OptionModel);
            ISerializerFactory serializer = JsonSerializerFactory.Instance;
            var dialogGroup = DialogManager.Create(UpperPanel.gameObject, LowerPanel.gameObject, ct);

            this.SetDataBagValue<ILoading>(this);
            this.SetDataBagValue<ISuspend>(this);
            this.SetDataBagValue(GetComponent<ScreenSetting>());
            this.SetDataBagValue("SpriteStudioCameraView", SpriteStudioCameraView.transform);
            this.SetDataBagValue("SpriteStudioRenderTextureCameraView", SpriteStudioRenderTextureCameraView);

            // The language, the masters in it, and the save joined to them.
            LocalizationManager = new LocalizationManager(game, dialogGroup, "Json/" + MasterSelection.Default, serializer);
            LocalizationManager.Initialize();
            this.SetDataBagValue(LocalizationManager);
            await AssetBundleAssetLoader.InitializeAsync(BundleName);
            await LocalizationManager.LoadMastersAsync(LocalizationManager.LanguageCode, ct);

            this.SetDataBagValue(_gamePadController);

            _adController.Initialize(true);
            this.SetDataBagValue(new AdManager(game, _adController, dialogGroup, this));

            // The products come from the masters.
            this.SetDataBagValue(new IAPManager(game, this));

            var social = new SocialController(game, dialogGroup);
            this.SetDataBagValue(social);
            // The cloud storage activates Play Games, so it comes before the sign-in, which then
            // signs in on that platform.
            this.SetDataBagValue(new CloudStorage(social));
            // Signs in again only when the player was signed in last time.
            social.SignIn().FireAndForget();
            this.SetDataBagValue(new ReplayController(social));

            this.SetDataBagValue(new LocalNotificationController(game.OptionModel, game.ExpeditionModel, this));
            this.SetDataBagValue(new ReviewManager(game));
            this.SetDataBagValue(new ClipboardController());
            var drama = new DramaManager(() => game.Masters, UpperPanel.gameObject, new AssetManager().Dramas, AudioConsumerExtensions.AudioPlayer, _gamePadController);
            this.SetDataBagValue(drama);
            this.SetDataBagValue(new HelpManager(drama, dialogGroup, () => game.Masters, game.ReadDramaModel, game.ReadTipsModel));
            this.SetDataBagValue(new DialogModelFactory(game));

            if (_debugInfoView != null)
            {
                if (Debug.isDebugBuild)
                {
                    _debugInfoView.DataContext = new DebugInfoViewModel(game, storage, _framePerSecond);
                }
                else
                {
                    _debugInfoView.gameObject.SetActive(false);
                }
            }

            await GdprController.GdprConsentRequestAsync(dialogGroup, game, ct);

            // A key's group model is the one the leaving page chose; without one the route starts
            // afresh. Home's ranch button leads to "Ranch", for which there is no page: no route.
            GroupNavigator = new GroupNavigator(this, Page);
            GroupNavigator.AddRoute("StartupTitle", _ => new StartupNavigator(new StartupGroupModel(game)));
            GroupNavigator.AddRoute("Home", groupModel => new HomeNavigator(groupModel as HomeGroupModel ?? new HomeGroupModel(game)));
            GroupNavigator.AddRoute("Dungeon", groupModel => new DungeonNavigator(groupModel as DungeonGroupModel ?? new DungeonGroupModel(game)));
            await GroupNavigator.RunAsync(new TransitionKey("StartupTitle"), ct);
        }

        /// <summary>
        /// Runs the work with the loading screen shown until it ends, and gives the work's own
        /// task.
        /// </summary>
        public Task LoadingOn(Func<CancellationToken, Task> work, CancellationToken ct = default(CancellationToken))
        {
            var task = work(ct);
            if (task.IsCompleted)
            {
                return task;
            }

            _loadingCount++;
            SetLoadingVisible();
            task.ContinueWith(_ =>
            {
                _loadingCount--;
                SetLoadingVisible();
            }, TaskScheduler.FromCurrentSynchronizationContext());
            return task;
        }

        void SetLoadingVisible()
        {
            if (Loading != null)
            {
                Loading.SetActive(_loadingCount > 0);
            }
        }
    }
}
