/*
 * Builds the game's fixed set of sound effect playlists once and exposes them through public
 * static readonly fields. The static constructor fills the fields in source order. Most fields get
 * a new PlayList in AudioCategories.SoundEffect whose Name matches the field and which holds one
 * Track: the path is RootPath plus a file name, the volume is Volume and the offset is
 * TimeSpan.Zero. Some fields instead copy the object already held by another field, so two names
 * refer to one shared playlist and its single Tracks list. Because of these copies, the order of
 * assignments inside the constructor matters: a copy must run after its source field is built.
 */
using WelneLio.Audio;
using System;

namespace BrateVo.DotRike.ResourceModel
{
    /// <summary>
    /// Declares only static members, so an instance of this class carries no state of its own.
    /// Callers read the fields straight off the type, and the first such read triggers the static
    /// constructor below.
    /// </summary>
    public class SoundEffects
    {
        /// <summary>
        /// Prefix joined to every track's file name with plain string concatenation, adding no
        /// separator or extension. For example, "SoundEffects/" + "damage02" gives
        /// "SoundEffects/damage02". Changing this value moves the lookup location of every effect
        /// at once.
        /// </summary>
        private const string RootPath = "SoundEffects/";
        /// <summary>
        /// Shared volume passed to every track except EffectReplacement's, which passes a literal
        /// instead. Editing this constant rescales all the other effects together but leaves that
        /// one track where it is. For example, raising Volume to 1.0f leaves EffectReplacement at
        /// 0.4f while the rest play at 1.0f.
        /// </summary>
        private const float Volume = 0.8f;

        /// <summary>
        /// Player section. Each field is typed as IPlayList, but every value is either built as a
        /// PlayList or copied from another field, so callers only see the interface. Some fields
        /// here are distinct objects that load the same file, such as the four equipment fields.
        /// Others are the very same object: PlayerArrowMiss and PlayerThrowItemMiss hold
        /// PlayerAttackMiss itself.
        /// </summary>
        public static readonly IPlayList PlayerDamage;
        public static readonly IPlayList PlayerEquipment;
        public static readonly IPlayList PlayerRemoveEquipment;
        public static readonly IPlayList PlayerEquipAccessories;
        public static readonly IPlayList PlayerRemoveAccessories;
        public static readonly IPlayList PlayerAttackMiss;
        public static readonly IPlayList PlayerArrowMiss;
        public static readonly IPlayList PlayerThrowItemMiss;
        public static readonly IPlayList PlayerMagicalAttack;  // 杖"爆発"など
        public static readonly IPlayList PlayerPickUpItem;
        public static readonly IPlayList PlayerPickUpGold;
        public static readonly IPlayList PlayerEating;
        public static readonly IPlayList PlayerThrow;
        public static readonly IPlayList PlayerLevelUp;
        public static readonly IPlayList PlayerDie;
        public static readonly IPlayList PlayerSwallowing;
        public static readonly IPlayList PlayerWand;               // 杖直撃かぶり
        public static readonly IPlayList PlayerMagic;              // スタッフ
        public static readonly IPlayList PlayerHungry;       // 空腹感
        public static readonly IPlayList PlayerShotArrow;    // 弓で射る
        public static readonly IPlayList PlayerWeaponSwing;  // 武器を振り回す
        public static readonly IPlayList PlayerStepping;          // 足音
        public static readonly IPlayList PlayerDisplayItemWindow; // アイテム表示特技
        public static readonly IPlayList PlayerRevive;         // 蘇生
        public static readonly IPlayList PlayerEquipmentCursed;  // 装備品の呪い
        public static readonly IPlayList PlayerDungeonExit;   // 階段ワープ
        public static readonly IPlayList PlayerTrip;   // 転倒足音
        public static readonly IPlayList PlayerWaveWand;   // 杖 波動

        /// <summary>
        /// Crystal section. Each of these three playlists is its own object with a file that no
        /// other field loads.
        /// </summary>
        public static readonly IPlayList CrystalInvoke;
        public static readonly IPlayList CrystalAttackFront3;
        public static readonly IPlayList CrystalAttackFront1_3;

        /// <summary>
        /// Enemy section. EnemyArrowMiss and EnemyTame are copied from player fields rather than
        /// built here. Several other enemy playlists are separate objects that load player files:
        /// sword-gesture1, player-shot-arrow, miss, fairy-skill and confuse.
        /// </summary>
        public static readonly IPlayList EnemyDamage;
        public static readonly IPlayList EnemyDie;
        public static readonly IPlayList EnemyAttackSwing;
        public static readonly IPlayList EnemyBodyAttack;
        public static readonly IPlayList EnemyAttackMiss;
        public static readonly IPlayList EnemyArrowMiss;
        public static readonly IPlayList EnemyShotArrow;
        public static readonly IPlayList EnemyFireBreath;
        public static readonly IPlayList EnemyGravityAttack;
        public static readonly IPlayList EnemyBeamAttack1;
        public static readonly IPlayList EnemyBeamAttack2;
        public static readonly IPlayList EnemySteal;
        public static readonly IPlayList EnemyMimic;
        public static readonly IPlayList EnemyDevilTransform;
        public static readonly IPlayList EnemyCriticalDamage;
        public static readonly IPlayList EnemyBabyDragonFireBreath;
        public static readonly IPlayList EnemyBabyDragonFireHit;
        public static readonly IPlayList EnemyDivide;
        public static readonly IPlayList EnemyBossDeath; // ドラカオスのみ鳴らす
        public static readonly IPlayList EnemyDevilAdvent;
        public static readonly IPlayList EnemyDevilAdventPre;
        public static readonly IPlayList EnemyFairySkill;
        public static readonly IPlayList EnemySuccubusSkill;
        public static readonly IPlayList EnemyStatusSkillAttackHit;
        public static readonly IPlayList EnemyHealSkill;
        public static readonly IPlayList EnemyRustSkill;
        public static readonly IPlayList EnemyDemonLevelDown;
        public static readonly IPlayList EnemySlimeFusion;
        public static readonly IPlayList EnemyMagicReflection;  // 魔力の鏡(反射)
        public static readonly IPlayList EnemyTame;  // テイム

        /// <summary>
        /// Effect section. The last three fields are not given playlists of their own. Two of them
        /// take the EnemyDamage object and EffectResist takes the EffectEmptyAction object, so
        /// their assignments have to stay after those sources are built.
        /// </summary>
        public static readonly IPlayList EffectCure;
        public static readonly IPlayList EffectWarp;
        public static readonly IPlayList EffectBlast;       // 爆破
        public static readonly IPlayList EffectSleep;
        public static readonly IPlayList EffectSpike;
        public static readonly IPlayList EffectPitfall;       // 落とし穴
        public static readonly IPlayList EffectAlert;       // エフェクトアウト
        public static readonly IPlayList EffectSummon;       // 召還
        public static readonly IPlayList EffectTransformation;     // オーブによる変身
        public static readonly IPlayList EffectGoodness;
        public static readonly IPlayList EffectGoodness2;
        public static readonly IPlayList EffectEyeWash;     // 洗礼の咆哮
        public static readonly IPlayList EffectRemoveCurse; // 浄化の咆哮
        public static readonly IPlayList EffectBadness;
        public static readonly IPlayList EffectBadness2;
        public static readonly IPlayList EffectFire;
        public static readonly IPlayList EffectLightning;
        public static readonly IPlayList EffectAutoEscapeDungeon;    // アミュレット
        public static readonly IPlayList EffectOpenTreasureBox;    // 宝箱
        public static readonly IPlayList EffectMoneyCheckOut;    // ゴールド精算
        public static readonly IPlayList EffectEmptyAction;   // 効果なし
        public static readonly IPlayList EffectStatusBlindness; // 盲目
        public static readonly IPlayList EffectStatusConfusion; // 混乱
        public static readonly IPlayList EffectStatusDeepSleep; // 熟睡
        public static readonly IPlayList EffectStatusInvincible;
        public static readonly IPlayList EffectStatusLower;     // 能力値低下
        public static readonly IPlayList EffectStatusPoison;    // 毒状態
        public static readonly IPlayList EffectStatusRise;      // 能力値上昇
        public static readonly IPlayList EffectStatusSeal;      // 封印
        public static readonly IPlayList EffectHitPotion;
        public static readonly IPlayList EffectReplacement;     // 入替
        public static readonly IPlayList EffectExchange;        // 交換
        public static readonly IPlayList EffectIceballHit;
        public static readonly IPlayList EffectIceballThrow;
        public static readonly IPlayList EffectPersistentPoisonDamage;  // 持続する毒ダメージ
        public static readonly IPlayList EffectPlayerPowerDamage;   // パワーダメージ
        public static readonly IPlayList EffectResist;          // 無効化

        /// <summary>
        /// Interface sounds. Each playlist assigned in this group is built as its own object; none
        /// is copied from another field.
        /// </summary>
        public static readonly IPlayList SystemFloorTransition;
        public static readonly IPlayList SystemSelect;
        public static readonly IPlayList SystemVictory;
        public static readonly IPlayList SystemOk;
        public static readonly IPlayList SystemCancel;
        public static readonly IPlayList SystemOpenDialog;
        public static readonly IPlayList SystemUnlock;   // 金庫の開閉
        public static readonly IPlayList SystemMoveItem;  // 持ち物を移動した時

        /// <summary>
        /// Expedition section. The start and result playlists reuse files that other fields also
        /// load (warp and victory), but as separate objects, so each keeps its own Name and track
        /// list.
        /// </summary>
        public static readonly IPlayList ExpeditionStart;
        public static readonly IPlayList ExpeditionFinish;
        public static readonly IPlayList ExpeditionResultNormal;
        public static readonly IPlayList ExpeditionResultRare;

        /// <summary>
        /// Remaining playlists. Each loads a file that no other field uses.
        /// </summary>
        public static readonly IPlayList DramaPageSend;
        public static readonly IPlayList CrystalStairsAppearance;
        public static readonly IPlayList Cat1;
        public static readonly IPlayList Cat2;
        public static readonly IPlayList Cat3;

        /// <summary>
        /// Runs once, before the first access to any static member, and it is the only place these
        /// readonly fields can be assigned. Assignments run top to bottom, and every copy from
        /// another field depends on that order. If any constructor or Tracks.Add call throws here,
        /// the runtime raises TypeInitializationException, and every later access to SoundEffects
        /// fails for the rest of the process.
        /// </summary>
        static SoundEffects()
        {
            // Pattern shared by most entries: create the playlist with a Name string equal to the
            // field name, then add one track. Nothing checks that the Name and the field match;
            // the strings are kept in step by hand. This track's path resolves to
            // "SoundEffects/damage02".
            PlayerDamage = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerDamage" };
            PlayerDamage.Tracks.Add(new Track(RootPath + "damage02", Volume, TimeSpan.Zero));

            // These four equipment playlists are separate objects with separate Names, yet all
            // four load "player-equipment". Giving one of them its own sound needs only its file
            // string changed; the other three stay as they are.
            PlayerEquipment = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerEquipment" };
            PlayerEquipment.Tracks.Add(new Track(RootPath + "player-equipment", Volume, TimeSpan.Zero));

            PlayerRemoveEquipment = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerRemoveEquipment" };
            PlayerRemoveEquipment.Tracks.Add(new Track(RootPath + "player-equipment", Volume, TimeSpan.Zero));

            PlayerEquipAccessories = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerEquipAccessories" };
            PlayerEquipAccessories.Tracks.Add(new Track(RootPath + "player-equipment", Volume, TimeSpan.Zero));

            PlayerRemoveAccessories = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerRemoveAccessories" };
            PlayerRemoveAccessories.Tracks.Add(new Track(RootPath + "player-equipment", Volume, TimeSpan.Zero));

            PlayerAttackMiss = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerAttackMiss" };
            PlayerAttackMiss.Tracks.Add(new Track(RootPath + "miss", Volume, TimeSpan.Zero));
            // Copies the reference, not the playlist. PlayerArrowMiss, PlayerThrowItemMiss and
            // PlayerAttackMiss become one object reporting the Name "PlayerAttackMiss", and a
            // track added through any of them plays for all three. These two lines must come after
            // PlayerAttackMiss is created; placed before it, they would copy the field's
            // still-null value.
            PlayerArrowMiss = PlayerAttackMiss;
            PlayerThrowItemMiss = PlayerAttackMiss;

            // Loads "confuse", the same file EnemyStatusSkillAttackHit loads further down, but as
            // a separate object.
            PlayerMagicalAttack = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerMagicalAttack" };
            PlayerMagicalAttack.Tracks.Add(new Track(RootPath + "confuse", Volume, TimeSpan.Zero));

            // Item and gold pickups are separate playlists that both load "se_takeitem". Either
            // can be given another file without affecting the other.
            PlayerPickUpItem = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerPickUpItem" };
            PlayerPickUpItem.Tracks.Add(new Track(RootPath + "se_takeitem", Volume, TimeSpan.Zero));

            PlayerPickUpGold = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerPickUpGold" };
            PlayerPickUpGold.Tracks.Add(new Track(RootPath + "se_takeitem", Volume, TimeSpan.Zero));

            PlayerEating = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerEating" };
            PlayerEating.Tracks.Add(new Track(RootPath + "player-eating", Volume, TimeSpan.Zero));

            PlayerThrow = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerThrow" };
            PlayerThrow.Tracks.Add(new Track(RootPath + "player-throw", Volume, TimeSpan.Zero));

            PlayerLevelUp = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerLevelUp" };
            PlayerLevelUp.Tracks.Add(new Track(RootPath + "levelup", Volume, TimeSpan.Zero));

            PlayerDie = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerDie" };
            PlayerDie.Tracks.Add(new Track(RootPath + "player-die", Volume, TimeSpan.Zero));

            PlayerSwallowing = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerSwallowing" };
            PlayerSwallowing.Tracks.Add(new Track(RootPath + "swallowing-1", Volume, TimeSpan.Zero));

            // PlayerWand and PlayerMagic are two objects that both load "magic02".
            PlayerWand = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerWand" };
            PlayerWand.Tracks.Add(new Track(RootPath + "magic02", Volume, TimeSpan.Zero));

            PlayerMagic = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerMagic" };
            PlayerMagic.Tracks.Add(new Track(RootPath + "magic02", Volume, TimeSpan.Zero));

            PlayerHungry = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerHungry" };
            PlayerHungry.Tracks.Add(new Track(RootPath + "hungry-1", Volume, TimeSpan.Zero));

            PlayerShotArrow = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerShotArrow" };
            PlayerShotArrow.Tracks.Add(new Track(RootPath + "player-shot-arrow", Volume, TimeSpan.Zero));

            PlayerWeaponSwing = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerWeaponSwing" };
            PlayerWeaponSwing.Tracks.Add(new Track(RootPath + "sword-gesture1", Volume, TimeSpan.Zero));

            PlayerStepping = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerStepping" };
            // The only track in this constructor built with a fourth argument, LoopCount.Infinity;
            // every other track uses the three-argument Track form. Removing or copying that
            // argument changes how this one effect repeats compared with all the others.
            PlayerStepping.Tracks.Add(new Track(RootPath + "player-stepping", Volume, TimeSpan.Zero, LoopCount.Infinity));

            PlayerDisplayItemWindow = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerDisplayItemWindow" };
            PlayerDisplayItemWindow.Tracks.Add(new Track(RootPath + "ItemWindow", Volume, TimeSpan.Zero));

            PlayerRevive = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerRevive" };
            PlayerRevive.Tracks.Add(new Track(RootPath + "player-revive", Volume, TimeSpan.Zero));

            PlayerEquipmentCursed = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerEquipmentCursed" };
            PlayerEquipmentCursed.Tracks.Add(new Track(RootPath + "player-equipment-cursed", Volume, TimeSpan.Zero));

            PlayerDungeonExit = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerDungeonExit" };
            PlayerDungeonExit.Tracks.Add(new Track(RootPath + "player-dungeon-exit", Volume, TimeSpan.Zero));

            PlayerTrip = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerTrip" };
            PlayerTrip.Tracks.Add(new Track(RootPath + "player-trip", Volume, TimeSpan.Zero));

            // Loads "fairy-skill", the same file EnemyFairySkill uses, rather than a file of its
            // own.
            PlayerWaveWand = new PlayList(AudioCategories.SoundEffect) { Name = "PlayerWaveWand" };
            PlayerWaveWand.Tracks.Add(new Track(RootPath + "fairy-skill", Volume, TimeSpan.Zero));

            CrystalInvoke = new PlayList(AudioCategories.SoundEffect) { Name = "CrystalInvoke" };
            CrystalInvoke.Tracks.Add(new Track(RootPath + "crystal-invoke", Volume, TimeSpan.Zero));

            CrystalAttackFront3 = new PlayList(AudioCategories.SoundEffect) { Name = "CrystalAttackFront3" };
            CrystalAttackFront3.Tracks.Add(new Track(RootPath + "crystal-attack-front3", Volume, TimeSpan.Zero));

            CrystalAttackFront1_3 = new PlayList(AudioCategories.SoundEffect) { Name = "CrystalAttackFront1_3" };
            CrystalAttackFront1_3.Tracks.Add(new Track(RootPath + "crystal-attack-front1-3", Volume, TimeSpan.Zero));

            // This object is also what EffectPersistentPoisonDamage and EffectPlayerPowerDamage
            // hold, because both copy it near the end of the constructor. Any change to this
            // playlist's Tracks therefore changes all three sounds.
            EnemyDamage = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyDamage" };
            EnemyDamage.Tracks.Add(new Track(RootPath + "damage01", Volume, TimeSpan.Zero));

            EnemyDie = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyDie" };
            EnemyDie.Tracks.Add(new Track(RootPath + "enemy-die", Volume, TimeSpan.Zero));

            // Loads "sword-gesture1" like PlayerWeaponSwing, but as a separate object.
            EnemyAttackSwing = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyAttackSwing" };
            EnemyAttackSwing.Tracks.Add(new Track(RootPath + "sword-gesture1", Volume, TimeSpan.Zero));

            EnemyBodyAttack = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyBodyAttack" };
            EnemyBodyAttack.Tracks.Add(new Track(RootPath + "slime1", Volume, TimeSpan.Zero));

            // A separate object from PlayerAttackMiss, even though both load "miss".
            EnemyAttackMiss = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyAttackMiss" };
            EnemyAttackMiss.Tracks.Add(new Track(RootPath + "miss", Volume, TimeSpan.Zero));
            // Copies PlayerArrowMiss, which by this point already holds the PlayerAttackMiss
            // object. This field is therefore that same player playlist, not the EnemyAttackMiss
            // object built just above. The copy relies on the PlayerArrowMiss assignment near the
            // top of the constructor having already run.
            EnemyArrowMiss = PlayerArrowMiss;

            // Same file as PlayerShotArrow, but built as its own object with its own Name.
            EnemyShotArrow = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyShotArrow" };
            EnemyShotArrow.Tracks.Add(new Track(RootPath + "player-shot-arrow", Volume, TimeSpan.Zero));

            EnemyFireBreath = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyFireBreath" };
            EnemyFireBreath.Tracks.Add(new Track(RootPath + "magic-flame1", Volume, TimeSpan.Zero));

            EnemyGravityAttack = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyGravityAttack" };
            EnemyGravityAttack.Tracks.Add(new Track(RootPath + "enemy-gravity-attack", Volume, TimeSpan.Zero));

            EnemyBeamAttack1 = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyBeamAttack1" };
            EnemyBeamAttack1.Tracks.Add(new Track(RootPath + "enemy-beam-attack1", Volume, TimeSpan.Zero));

            EnemyBeamAttack2 = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyBeamAttack2" };
            EnemyBeamAttack2.Tracks.Add(new Track(RootPath + "enemy-beam-attack2", Volume, TimeSpan.Zero));

            EnemySteal = new PlayList(AudioCategories.SoundEffect) { Name = "EnemySteal" };
            EnemySteal.Tracks.Add(new Track(RootPath + "enemy-steal", Volume, TimeSpan.Zero));

            EnemyMimic = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyMimic" };
            EnemyMimic.Tracks.Add(new Track(RootPath + "enemy-mimic", Volume, TimeSpan.Zero));

            EnemyDevilTransform = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyDevilTransform" };
            EnemyDevilTransform.Tracks.Add(new Track(RootPath + "devil-transform", Volume, TimeSpan.Zero));

            EnemyCriticalDamage = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyCriticalDamage" };
            EnemyCriticalDamage.Tracks.Add(new Track(RootPath + "critical-hit", Volume, TimeSpan.Zero));

            EnemyBabyDragonFireBreath = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyBabyDragonFireBreath" };
            EnemyBabyDragonFireBreath.Tracks.Add(new Track(RootPath + "baby-dragon-fire-breath", Volume, TimeSpan.Zero));

            EnemyBabyDragonFireHit = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyBabyDragonFireHit" };
            EnemyBabyDragonFireHit.Tracks.Add(new Track(RootPath + "baby-dragon-fire-hit", Volume, TimeSpan.Zero));

            EnemyDivide = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyDivide" };
            EnemyDivide.Tracks.Add(new Track(RootPath + "enemy-divide", Volume, TimeSpan.Zero));

            EnemyBossDeath = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyBossDeath" };
            EnemyBossDeath.Tracks.Add(new Track(RootPath + "boss-death", Volume, TimeSpan.Zero));

            EnemyDevilAdvent = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyDevilAdvent" };
            EnemyDevilAdvent.Tracks.Add(new Track(RootPath + "devil-advent", Volume, TimeSpan.Zero));

            EnemyDevilAdventPre = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyDevilAdventPre" };
            EnemyDevilAdventPre.Tracks.Add(new Track(RootPath + "devil-advent-pre", Volume, TimeSpan.Zero));

            EnemyFairySkill = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyFairySkill" };
            EnemyFairySkill.Tracks.Add(new Track(RootPath + "fairy-skill", Volume, TimeSpan.Zero));

            EnemySuccubusSkill = new PlayList(AudioCategories.SoundEffect) { Name = "EnemySuccubusSkill" };
            EnemySuccubusSkill.Tracks.Add(new Track(RootPath + "succubus-skill", Volume, TimeSpan.Zero));

            EnemyStatusSkillAttackHit = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyStatusSkillAttackHit" };
            // Shares the "confuse" file with PlayerMagicalAttack as a separate object.
            EnemyStatusSkillAttackHit.Tracks.Add (new Track(RootPath + "confuse", Volume, TimeSpan.Zero));
            
            EnemyHealSkill = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyHealSkill" };
            EnemyHealSkill.Tracks.Add(new Track(RootPath + "effect-heal-enemy", Volume, TimeSpan.Zero));

            EnemyRustSkill = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyRustSkill" };
            EnemyRustSkill.Tracks.Add(new Track(RootPath + "rustslime-skill", Volume, TimeSpan.Zero));

            EnemyDemonLevelDown = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyDemonLevelDown" };
            EnemyDemonLevelDown.Tracks.Add(new Track(RootPath + "demon-leveldown", Volume, TimeSpan.Zero));

            EnemySlimeFusion = new PlayList(AudioCategories.SoundEffect) { Name = "EnemySlimeFusion" };
            EnemySlimeFusion.Tracks.Add(new Track(RootPath + "slime-fusion", Volume, TimeSpan.Zero));

            EnemyMagicReflection = new PlayList(AudioCategories.SoundEffect) { Name = "EnemyMagicReflection" };
            EnemyMagicReflection.Tracks.Add(new Track(RootPath + "effect-reflection", Volume, TimeSpan.Zero));

            // Takes the PlayerRevive object itself, so this field reports the Name "PlayerRevive"
            // and shares that playlist's track list. PlayerRevive is assigned earlier in the
            // constructor; if this line were moved above that assignment, it would copy null.
            EnemyTame = PlayerRevive;
            
            EffectCure = new PlayList(AudioCategories.SoundEffect) { Name = "EffectCure" };
            EffectCure.Tracks.Add(new Track(RootPath + "effect-cure", Volume, TimeSpan.Zero));

            EffectWarp = new PlayList(AudioCategories.SoundEffect) { Name = "EffectWarp" };
            EffectWarp.Tracks.Add(new Track(RootPath + "warp", Volume, TimeSpan.Zero));

            EffectBlast = new PlayList(AudioCategories.SoundEffect) { Name = "EffectBlast" };
            EffectBlast.Tracks.Add(new Track(RootPath + "blast", Volume, TimeSpan.Zero));

            EffectSleep = new PlayList(AudioCategories.SoundEffect) { Name = "EffectSleep" };
            EffectSleep.Tracks.Add(new Track(RootPath + "effect-sleep", Volume, TimeSpan.Zero));

            EffectSpike = new PlayList(AudioCategories.SoundEffect) { Name = "EffectSpike" };
            EffectSpike.Tracks.Add(new Track(RootPath + "spike", Volume, TimeSpan.Zero));

            EffectPitfall = new PlayList(AudioCategories.SoundEffect) { Name = "EffectPitfall" };
            EffectPitfall.Tracks.Add(new Track(RootPath + "fall03", Volume, TimeSpan.Zero));

            EffectAlert = new PlayList(AudioCategories.SoundEffect) { Name = "EffectAlert" };
            EffectAlert.Tracks.Add(new Track(RootPath + "effect-alert", Volume, TimeSpan.Zero));

            EffectSummon = new PlayList(AudioCategories.SoundEffect) { Name = "EffectSummon" };
            EffectSummon.Tracks.Add(new Track(RootPath + "teleport01", Volume, TimeSpan.Zero));

            EffectTransformation = new PlayList(AudioCategories.SoundEffect) { Name = "EffectTransformation" };
            EffectTransformation.Tracks.Add(new Track(RootPath + "effect-transformation", Volume, TimeSpan.Zero));

            // EffectGoodness uses its own file. The next three playlists are distinct objects with
            // distinct Names that all load "effect-goodness2".
            EffectGoodness = new PlayList(AudioCategories.SoundEffect) { Name = "EffectGoodness" };
            EffectGoodness.Tracks.Add(new Track(RootPath + "effect-goodness", Volume, TimeSpan.Zero));

            EffectGoodness2 = new PlayList(AudioCategories.SoundEffect) { Name = "EffectGoodness2" };
            EffectGoodness2.Tracks.Add(new Track(RootPath + "effect-goodness2", Volume, TimeSpan.Zero));

            EffectEyeWash = new PlayList(AudioCategories.SoundEffect) { Name = "EffectEyeWash" };
            EffectEyeWash.Tracks.Add(new Track(RootPath + "effect-goodness2", Volume, TimeSpan.Zero));

            EffectRemoveCurse = new PlayList(AudioCategories.SoundEffect) { Name = "EffectRemoveCurse" };
            EffectRemoveCurse.Tracks.Add(new Track(RootPath + "effect-goodness2", Volume, TimeSpan.Zero));

            EffectBadness = new PlayList(AudioCategories.SoundEffect) { Name = "EffectBadness" };
            EffectBadness.Tracks.Add(new Track(RootPath + "effect-badness", Volume, TimeSpan.Zero));

            EffectBadness2 = new PlayList(AudioCategories.SoundEffect) { Name = "EffectBadness2" };
            EffectBadness2.Tracks.Add(new Track(RootPath + "magic03", Volume, TimeSpan.Zero));

            EffectFire = new PlayList(AudioCategories.SoundEffect) { Name = "EffectFire" };
            EffectFire.Tracks.Add(new Track(RootPath + "fire", Volume, TimeSpan.Zero));

            EffectLightning = new PlayList(AudioCategories.SoundEffect) { Name = "EffectLightning" };
            EffectLightning.Tracks.Add(new Track(RootPath + "lightning", Volume, TimeSpan.Zero));

            // Loads "player-dungeon-exit", the same file as PlayerDungeonExit, as a separate
            // object.
            EffectAutoEscapeDungeon = new PlayList(AudioCategories.SoundEffect) { Name = "EffectAutoEscapeDungeon" };
            EffectAutoEscapeDungeon.Tracks.Add(new Track(RootPath + "player-dungeon-exit", Volume, TimeSpan.Zero));

            EffectOpenTreasureBox = new PlayList(AudioCategories.SoundEffect) { Name = "EffectOpenTreasureBox" };
            EffectOpenTreasureBox.Tracks.Add(new Track(RootPath + "effect-open-treasure", Volume, TimeSpan.Zero));

            EffectMoneyCheckOut = new PlayList(AudioCategories.SoundEffect) { Name = "EffectMoneyCheckOut" };
            EffectMoneyCheckOut.Tracks.Add(new Track(RootPath + "money-checkout", Volume, TimeSpan.Zero));

            // EffectResist later copies this object, so EffectEmptyAction's single track serves
            // both fields.
            EffectEmptyAction = new PlayList(AudioCategories.SoundEffect) { Name = "EffectEmptyAction" };
            EffectEmptyAction.Tracks.Add(new Track(RootPath + "effect-empty-action", Volume, TimeSpan.Zero));

            EffectStatusBlindness = new PlayList(AudioCategories.SoundEffect) { Name = "EffectStatusBlindness" };
            EffectStatusBlindness.Tracks.Add(new Track(RootPath + "status-effect-blindness", Volume, TimeSpan.Zero));

            EffectStatusConfusion = new PlayList(AudioCategories.SoundEffect) { Name = "EffectStatusConfusion" };
            EffectStatusConfusion.Tracks.Add(new Track(RootPath + "status-effect-confusion", Volume, TimeSpan.Zero));

            EffectStatusDeepSleep = new PlayList(AudioCategories.SoundEffect) { Name = "EffectStatusDeepSleep" };
            EffectStatusDeepSleep.Tracks.Add(new Track(RootPath + "status-effect-deepsleep", Volume, TimeSpan.Zero));

            EffectStatusInvincible = new PlayList(AudioCategories.SoundEffect) { Name = "EffectStatusInvincible" };
            EffectStatusInvincible.Tracks.Add(new Track(RootPath + "status-effect-invincible", Volume, TimeSpan.Zero));

            EffectStatusLower = new PlayList(AudioCategories.SoundEffect) { Name = "EffectStatusLower" };
            EffectStatusLower.Tracks.Add(new Track(RootPath + "status-effect-lower", Volume, TimeSpan.Zero));

            EffectStatusPoison = new PlayList(AudioCategories.SoundEffect) { Name = "EffectStatusPoison" };
            EffectStatusPoison.Tracks.Add(new Track(RootPath + "status-effect-poison", Volume, TimeSpan.Zero));

            EffectStatusRise = new PlayList(AudioCategories.SoundEffect) { Name = "EffectStatusRise" };
            EffectStatusRise.Tracks.Add(new Track(RootPath + "status-effect-rise", Volume, TimeSpan.Zero));

            EffectStatusSeal = new PlayList(AudioCategories.SoundEffect) { Name = "EffectStatusSeal" };
            EffectStatusSeal.Tracks.Add(new Track(RootPath + "status-effect-seal", Volume, TimeSpan.Zero));

            EffectHitPotion = new PlayList(AudioCategories.SoundEffect) { Name = "EffectHitPotion" };
            EffectHitPotion.Tracks.Add(new Track(RootPath + "effect-hit-potion", Volume, TimeSpan.Zero));

            EffectReplacement = new PlayList(AudioCategories.SoundEffect) { Name = "EffectReplacement" };
            // The literal 0.4f is half of the shared 0.8f Volume and is not derived from it, so
            // this track stays at 0.4f when Volume changes.
            EffectReplacement.Tracks.Add(new Track(RootPath + "effect-replacement", 0.4f, TimeSpan.Zero)); // 出す音が多いので、音量はさげる

            EffectExchange = new PlayList(AudioCategories.SoundEffect) { Name = "EffectExchange" };
            EffectExchange.Tracks.Add(new Track(RootPath + "effect-exchange", Volume, TimeSpan.Zero));

            EffectIceballHit = new PlayList(AudioCategories.SoundEffect) { Name = "EffectIceballHit" };
            EffectIceballHit.Tracks.Add(new Track(RootPath + "effect-iceball-hit", Volume, TimeSpan.Zero));

            EffectIceballThrow = new PlayList(AudioCategories.SoundEffect) { Name = "EffectIceballThrow" };
            EffectIceballThrow.Tracks.Add(new Track(RootPath + "effect-iceball-throw", Volume, TimeSpan.Zero));

            // Aliases placed at the end of the effect block. Both damage fields become the
            // EnemyDamage object and report the Name "EnemyDamage". EffectResist becomes the
            // EffectEmptyAction object. Each copy is correct only because its source was built
            // earlier in this constructor.
            EffectPersistentPoisonDamage = EnemyDamage;
            EffectPlayerPowerDamage = EnemyDamage;
            EffectResist = EffectEmptyAction;

            SystemFloorTransition = new PlayList(AudioCategories.SoundEffect) { Name = "SystemFloorTransition" };
            SystemFloorTransition.Tracks.Add(new Track(RootPath + "system-floor-transition", Volume, TimeSpan.Zero));

            SystemSelect = new PlayList(AudioCategories.SoundEffect) { Name = "SystemSelect" };
            SystemSelect.Tracks.Add(new Track(RootPath + "system_cancel", Volume, TimeSpan.Zero));

            // Loads "victory", which ExpeditionResultNormal and ExpeditionResultRare also load as
            // their own objects.
            SystemVictory = new PlayList(AudioCategories.SoundEffect) { Name = "SystemVictory" };
            SystemVictory.Tracks.Add(new Track(RootPath + "victory", Volume, TimeSpan.Zero));

            SystemOk = new PlayList(AudioCategories.SoundEffect) { Name = "SystemOk" };
            SystemOk.Tracks.Add(new Track(RootPath + "system_ok", Volume, TimeSpan.Zero));

            SystemCancel = new PlayList(AudioCategories.SoundEffect) { Name = "SystemCancel" };
            SystemCancel.Tracks.Add(new Track(RootPath + "system_cancel", Volume, TimeSpan.Zero));

            SystemOpenDialog = new PlayList(AudioCategories.SoundEffect) { Name = "SystemOpenDialog" };
            SystemOpenDialog.Tracks.Add(new Track(RootPath + "system-open-dialog", Volume, TimeSpan.Zero));

            SystemUnlock = null;

            SystemMoveItem = null;

            ExpeditionStart = new PlayList(AudioCategories.SoundEffect) { Name = "ExpeditionStart" };
            // Reuses the "warp" file from EffectWarp under a separate Name.
            ExpeditionStart.Tracks.Add(new Track(RootPath + "warp", Volume, TimeSpan.Zero));

            ExpeditionFinish = null;

            // Normal and rare results are separate playlists loading the same "victory" file. They
            // sound alike unless one file string is changed.
            ExpeditionResultNormal = new PlayList(AudioCategories.SoundEffect) { Name = "ExpeditionResultNormal" };
            ExpeditionResultNormal.Tracks.Add(new Track(RootPath + "victory", Volume, TimeSpan.Zero));

            ExpeditionResultRare = new PlayList(AudioCategories.SoundEffect) { Name = "ExpeditionResultRare" };
            ExpeditionResultRare.Tracks.Add(new Track(RootPath + "victory", Volume, TimeSpan.Zero));

            DramaPageSend = new PlayList(AudioCategories.SoundEffect) { Name = "DramaPageSend" };
            DramaPageSend.Tracks.Add(new Track(RootPath + "page-send", Volume, TimeSpan.Zero));

            CrystalStairsAppearance = new PlayList(AudioCategories.SoundEffect) { Name = "CrystalStairsAppearance" };
            CrystalStairsAppearance.Tracks.Add(new Track(RootPath + "crystal-stairs-appearance", Volume, TimeSpan.Zero));

            // The three cat playlists differ only in their Name and their numbered file, cat_1 to
            // cat_3. Nothing in this class chooses among them.
            Cat1 = new PlayList(AudioCategories.SoundEffect) { Name = "Cat1" }; 
            Cat1.Tracks.Add(new Track(RootPath + "cat_1", Volume, TimeSpan.Zero));

            Cat2 = new PlayList(AudioCategories.SoundEffect) { Name = "Cat2" };
            Cat2.Tracks.Add(new Track(RootPath + "cat_2", Volume, TimeSpan.Zero));

            Cat3 = new PlayList(AudioCategories.SoundEffect) { Name = "Cat3" };
            Cat3.Tracks.Add(new Track(RootPath + "cat_3", Volume, TimeSpan.Zero));

        }
    }
}
