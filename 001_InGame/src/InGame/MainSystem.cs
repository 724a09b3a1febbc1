using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrateVo.DotRike;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Pages.Dungeon;
using UnityEngine;
using WelneLio.UI.Controls;
using UnityEngine.UI;
using WelneLio.Graphs;
using WelneLio.Randoms;
using UniRx;

namespace InGame
{
    /// <summary>
    /// Runs a dungeon on the dungeon page: it builds each floor, places the player, enemies, items and traps,
    /// takes the player's input, drives the turns through <see cref="ActUpdater"/>, changes floors and ends the
    /// run in a result. The acts, skills and procs reach the dungeon's state and services through it.
    /// </summary>
    public partial class MainSystem : MonoBehaviour, IAudioConsumer, IDialogUser, IDramaConsumer
    {
        /// <summary>Floor turns between two enemies popping up.</summary>
        const int EnemyPopupTurns = 30;

        /// <summary>Most enemies a floor holds at once.</summary>
        const int MaxEnemyCount = 30;

        [SerializeField] private DungeonMessageView _messageView;
        [SerializeField] private UIView _uiView;
        [SerializeField] private KeyPad _keyPad;
        [SerializeField] private Image _sceneTransitionMask;

        DungeonPageModel _model;
        InterruptionManager _interruptionManager;
        ReplayManager _replayManager;
        DungeonResultManager _dungeonResultManager;
        CancellationToken _ct;

        Dungeon _dungeon;
        Floor _floor;
        MapView _mapView;
        readonly List<Enemy> _enemies = new List<Enemy>();
        readonly List<FieldItemContentModel> _fieldItems = new List<FieldItemContentModel>();
        readonly List<FieldTrap> _fieldTraps = new List<FieldTrap>();
        readonly List<FieldTips> _fieldTips = new List<FieldTips>();
        readonly List<Job> _jobs = new List<Job>();

        ActUpdater _actUpdater;
        Strategy _strategy;
        AStarPathFinder _pathFinder;
        AdjacentEnemyChecker _adjacentEnemyChecker;
        PopupEnemyManager _popupEnemyManager;
        PlayTimer _playTimer;
        DungeonAchievementRecorder _achievementRecorder;
        EnemyCrystalDropCountdownManager _enemyCrystalDropCountdownManager;
        HelpQueue _helpQueue;
        HelpManager _helpManager;

        /// <summary>
        /// The scene's help player, or one of the dungeon's own on the page's dialog group, made when a help is
        /// first asked about.
        /// </summary>
        HelpManager Help
        {
            get
            {
                if (_helpManager == null)
                {
                    _helpManager = this.GetDataBagValue<HelpManager>() ?? new HelpManager(this.GetDataBagValue<DramaManager>(),
                        this.GetDialogGroup(), () => Masters, _model.ReadDramaModel, _model.ReadTipsModel);
                }
                return _helpManager;
            }
        }
        FloorTransition _floorTransition;
        ReplayRecords _replayRecords;

        readonly ReactiveProperty<TimeSpan> _elapsedTime = new ReactiveProperty<TimeSpan>(TimeSpan.Zero);

        /// <summary>Set when the floor's enemies or items are shown on the whole floor until the next floor.</summary>
        bool _isFloorEnemyRevealed;
        bool _isFloorItemRevealed;

        /// <summary>Whether the characters have started the current turn.</summary>
        bool _isTurnStarted;

        /// <summary>How the run leaves the turn loop; None while it goes on.</summary>
        RunEnd _runEnd;

        enum RunEnd
        {
            None,
            NextFloor,
            PlayerDied,
            Escape,
            QuitToTitle,
            Cleared,
        }

        SkillEscapeDungeonType _escapeType;

        public MessageManager Msg { get; private set; }
        public Player Player { get; private set; }
        public Floor Floor => _floor;
        public MasterRepository Masters { get; private set; }
        public MasterGetter MasterGetter { get; private set; }
        public GameSettingMasterDungeon DungeonSettingMaster => Masters.DungeonSettingMaster;
        public OptionModel OptionModel => _model.OptionModel;
        public KeyPad KeyPad => _keyPad;

        /// <summary>The game-logic random: the dungeon's own, saved with the run so that replays repeat it.</summary>
        public RandomBase Random => _dungeon.Random;

        public int FloorNumber => _dungeon.FloorNumber;
        public int FloorTurnCount => _dungeon.FloorTurnCount;
        public bool IsBottomFloor => _dungeon.IsBottomFloor;
        public bool IsFixedFloor => _dungeon.IsFixedFloor(MasterGetter);
        public bool IsTutorialDungeon => _dungeon.IsTutorial;
        public bool IsPuzzleDungeon => _dungeon.IsPuzzle;
        public bool IsBossRushDungeon => _dungeon.IsBossRush;
        public bool CanCaptureEnemyDungeon => _dungeon.CanCaptureEnemy ?? false;
        public bool IsReplaying => _replayManager != null && _replayManager.IsReplaying;
        public ItemIdentificationType DungeonItemIdentificationFlags => _dungeon.ItemIdentificationFlags;
        public FieldTrap[] FieldTraps => _fieldTraps.ToArray();
        public IReadOnlyReactiveProperty<TimeSpan> ElapsedTime => _elapsedTime;

        /// <summary>While a boss is on the floor, no enemy pops up.</summary>
        public bool IsSuppressPopupEnemy => _enemies.Any(e => e.IsBoss);

        // ---- entry points the dungeon page calls ----

        /// <summary>
        /// A new run of the selected dungeon with the selected character, from the selected floor.
        /// </summary>
        public Task StartDungeonAsync(DungeonPageModel model, InterruptionManager interruptionManager, ReplayManager replayManager,
            DungeonResultManager dungeonResultManager, CancellationToken ct)
        {
            Setup(model, interruptionManager, replayManager, dungeonResultManager, ct);
            return RunAsync(StartNewIterator());
        }

        /// <summary>
        /// Resumes the run saved when the player left it.
        /// </summary>
        public Task ContinueDungeonAsync(DungeonPageModel model, InterruptionManager interruptionManager, ReplayManager replayManager,
            DungeonResultManager dungeonResultManager, CancellationToken ct)
        {
            Setup(model, interruptionManager, replayManager, dungeonResultManager, ct);
            return RunAsync(RestoreIterator(interruptionManager.Read()));
        }

        /// <summary>
        /// Plays a recorded run back: from the snapshot the recording starts at, the recorded player acts are
        /// repeated until they run out.
        /// </summary>
        public Task ReplayDungeonAsync(DungeonPageModel model, InterruptionManager interruptionManager, ReplayManager replayManager,
            CancellationToken ct)
        {
            Setup(model, interruptionManager, replayManager, null, ct);
            _replayRecords = replayManager.ReplayRecords;
            return RunAsync(RestoreIterator(replayManager.CreateDungeonInterruptionData()));
        }

        /// <summary>
        /// The short walk that brings an expedition's find home.
        /// </summary>
        public Task StartExpeditionAsync(DungeonPageModel model, ExpeditionResult expeditionResult, InterruptionManager interruptionManager,
            CancellationToken ct)
        {
            Setup(model, interruptionManager, new ReplayManager(), null, ct);
            return RunAsync(ExpeditionIterator(expeditionResult));
        }

        /// <summary>
        /// The opening scene before the tutorial.
        /// </summary>
        public Task StartOpeningAsync(DungeonPageModel model, InterruptionManager interruptionManager, CancellationToken ct)
        {
            Setup(model, interruptionManager, new ReplayManager(), null, ct);
            return RunAsync(OpeningIterator());
        }

        /// <summary>
        /// The result of a finished run as the result screens and the home need it.
        /// </summary>
        public static DungeonResult GetDungeonResult(MasterRepository masters, DungeonResultType resultType,
            DungeonResultManager dungeonResultManager, DungeonMaster dungeonMaster)
        {
            var data = dungeonResultManager.ResultData;
            var playerData = data.PlayerInterruptionData;
            var items = playerData.Items.Select(e => e.Item).ToArray();
            var equippedIds = playerData.EquipmentItemIds ?? Array.Empty<int>();
            var equippedItems = items.Where(e => equippedIds.Contains(e.Id)).ToArray();
            var cursedEquippedIds = equippedItems.Where(e => e.IsCursed).Select(e => e.Id).ToArray();

            // A lost run keeps nothing: the baggage goes home only when the run was won, salvaged or left
            // through an escape.
            var keepsItems = resultType != DungeonResultType.Lose;
            // A salvaged loss brings back only the worn weapon and shield and the over-cursed items.
            var baggage = !keepsItems ? Array.Empty<Item>() : resultType != DungeonResultType.Save ? items : items.Where(e => e.ItemMaster.Type == ItemCategoryType.OverCurseItem ||
                equippedIds.Contains(e.Id) && (e.ItemMaster.Type == ItemCategoryType.Weapon || e.ItemMaster.Type == ItemCategoryType.Shield)).ToArray();
            var score = ScoreCalculator.Calc(data.FloorNumber, playerData.Gold, baggage, 0, FloorReachingBonusScore);

            var adventureResult = new AdventureResult(DateTimeOffset.Now, dungeonMaster.Id, data.PlayerCharacterMasterId, resultType,
                data.ResultOutlineMessage, score, masters.PlayerExps.Count(e => e.Exp <= playerData.Exp), playerData.Exp,
                playerData.Gold, playerData.MaxHp, playerData.Power, playerData.MaxPower, data.ElapsedTime, data.DungeonTurnCount,
                data.LapRecordsSeconds, data.IsStartFromCheckpoint, playerData.IsBoosting,
                playerData.IsBoosting ? dungeonMaster.BoostAbility : null, playerData.Sealing,
                equippedItems.FirstOrDefault(e => e.ItemMaster.Type == ItemCategoryType.Weapon),
                equippedItems.FirstOrDefault(e => e.ItemMaster.Type == ItemCategoryType.Shield),
                equippedItems.FirstOrDefault(e => e.ItemMaster.Type == ItemCategoryType.Accessory),
                playerData.EquippedHeadgearMasterId, false).SetRepository(masters);

            return new DungeonResult(resultType, adventureResult,
                keepsItems ? equippedIds : Array.Empty<int>(),
                keepsItems ? cursedEquippedIds : Array.Empty<int>(),
                baggage,
                data.GalleryAchievements ?? Array.Empty<GalleryAchievement>());
        }

        // ---- setup ----

        void Setup(DungeonPageModel model, InterruptionManager interruptionManager, ReplayManager replayManager,
            DungeonResultManager dungeonResultManager, CancellationToken ct)
        {
            _model = model;
            _interruptionManager = interruptionManager;
            _replayManager = replayManager;
            _dungeonResultManager = dungeonResultManager;
            _ct = ct;
            _runEnd = RunEnd.None;
            _replayRecords = null;

            Masters = model.Masters;
            MasterGetter = new MasterGetter(Masters, new Logger());
            Msg = new MessageManager(this, _messageView);

            _actUpdater = new ActUpdater();
            _pathFinder = new AStarPathFinder();
            _strategy = new Strategy(_pathFinder);
            _adjacentEnemyChecker = new AdjacentEnemyChecker();
            _helpQueue = new HelpQueue();
            _jobs.Clear();

            _helpManager = null;

            var screenSetting = this.GetDataBagValue<ScreenSetting>();
            if (screenSetting != null)
            {
                Config.ViewSetting(screenSetting);
            }

            SetupLayers();
        }

        /// <summary>
        /// The camera, the drawing layers and the sprite view the dungeon's objects are put under, where the
        /// scene gives none of them.
        /// </summary>
        void SetupLayers()
        {
            if (Camera.main == null)
            {
                var camera = CreateChild("Main Camera");
                camera.tag = "MainCamera";
                camera.AddComponent<Camera>().orthographic = true;
            }

            if (Global.SpriteStudioView == null)
            {
                var spriteStudioView = this.GetDataBagValue<Transform>("SpriteStudioCameraView");
                Global.SpriteStudioView = spriteStudioView != null ? spriteStudioView : CreateChild("SpriteStudioView").transform;
            }

            if (LayerManager.GetLayer("Map Layer") == null)
            {
                var mapLayer = CreateChild("Map Layer");
                mapLayer.AddComponent<MeshFilter>();
                mapLayer.AddComponent<MeshRenderer>();
                LayerManager.SetLayer(mapLayer);
            }

            if (LayerManager.GetLayer("Minimap Layer") == null)
            {
                var minimapLayer = CreateChild("Minimap Layer");
                minimapLayer.AddComponent<RectTransform>();
                LayerManager.SetLayer(minimapLayer);
            }
        }

        GameObject CreateChild(string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(transform, false);
            return child;
        }

        /// <summary>
        /// Seeds for a new run: the floor layouts and the game-logic random both come from the engine's random,
        /// so a run is repeated by seeding it.
        /// </summary>
        static (int floorSeed, byte[] randomState) CreateSeeds()
        {
            var floorSeed = UnityEngine.Random.Range(0, int.MaxValue);
            var random = new XorshiftRandom((uint)UnityEngine.Random.Range(1, int.MaxValue));
            var state = new byte[random.StateLength];
            random.SaveState(state, 0);
            return (floorSeed, state);
        }

        /// <summary>
        /// Runs a body as a coroutine of this component and completes the returned task when it ends; an
        /// exception inside the body fails the task.
        /// </summary>
        Task RunAsync(IEnumerator body)
        {
            var completion = new TaskCompletionSource<bool>();
            StartCoroutine(Guard(body, completion));
            return completion.Task;
        }

        /// <summary>
        /// Steps a coroutine with its nested coroutines itself, so that an exception anywhere ends it through
        /// the completion instead of stopping it silently.
        /// </summary>
        static IEnumerator Guard(IEnumerator body, TaskCompletionSource<bool> completion)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(body);
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    completion.TrySetException(e);
                    yield break;
                }

                if (!moved)
                {
                    stack.Pop();
                    continue;
                }

                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }

                yield return top.Current;
            }
            completion.TrySetResult(true);
        }
    }
}
