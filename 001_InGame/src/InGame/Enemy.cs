using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GeneratedCommon.Tasks;
using WelneLio.Randoms;
using BrateVo.DotRike;
using ResourceModel = BrateVo.DotRike.ResourceModel;

namespace InGame
{
    public class Enemy : CharacterBase
    {
        /// <summary>
        /// 追従行動の状態
        /// </summary>
        public bool IsFollow { get; private set; }

        /// <summary>
        /// 追従対象の座標
        /// </summary>
        public Loc FollowLoc { get; private set; }

        public Loc NextLoc { get; private set; }

        int _offenseCorrection;
        int _expBonus;

        EnemyMaster _master;
        GameSettingMasterDungeon _settingMaster;
        /// <summary>持続型の特殊能力配列</summary>
        Ability[] _talentAbilities;

        /// <summary>モンスター図鑑データ</summary>
        public EnemyMaster Master { get { return _master; } }

        /// <summary>モンスター識別番号</summary>
        public int Id { get { return _master.Id; } }
        /// <summary>画像ID</summary>
        public int ImageId { get { return _master.ImageId; } }
        /// <summary>名称</summary>
        public override string Name { get { return _master.Name; } }
        /// <summary>タイプ</summary>
        public EnemyType Type { get { return _master.Type; } }
        /// <summary>攻撃力</summary>
        public int Atk { get { return _master.Atk; } }
        /// <summary>AI行動パターンID</summary>
        public StrategyType StrategyType { get; protected set; }

        /// <summary>AI戦略値１</summary>
        public int StrategyValue1 { get { return _master.StrategyValue1; } }
        /// <summary>AI戦略値２</summary>
        public int StrategyValue2 { get { return _master.StrategyValue2; } }

        /// <summary>戦略残余値の配列</summary>
        public int[] StrategyRestValues { get { return _master.StrategyRestValues; } }

        /// <summary>特定行動スキルID</summary>
        public SkillType SkillId { get { return _master.SkillId; } }

        /// <summary>スキル発動条件タイプ</summary>
        public SkillConditionType SkillConditionType { get { return _master.SkillConditionType; } }

        /// <summary>スキル発動条件値</summary>
        public int SkillConditionValue { get { return _master.SkillConditionValue; } }

        /// <summary>スキル発動確率</summary>
        public int SkillInvokeProbability { get { return _master.SkillInvokeProbability; } }

        /// <summary>スキル発動時メッセージ</summary>   
        public string SkillInvokeMessage { get { return _master.SkillInvokeMessage; } }

        /// <summary>　【モンスター】攻撃系の行動モーション　</summary>
        public EnemyAttackMotionType AttackMotionType { get { return _master.AttackMotionId; } }

        /// <summary>　【モンスター】特定行動系の行動モーション　</summary>
        public SkillMotionType SkillMotionType { get { return _master.SkillMotionId; } }

        /// <summary>ボスとの戦闘に入った時に演出する物語ID</summary>
        public int? BossEncounterDramaId { get { return _master.BossEncounterDramaId; } }

        /// <summary>ボス討伐時に演出する物語ID</summary>
        public int? BossDeathDramaId { get { return _master.BossDeathDramaId; } }

        /// <summary>ボス分身体か</summary>
        public bool IsPseudoBoss { get; set; }

        /// <summary>生捕成功率（0：生捕不可）</summary>
        public int CaptureSuccessRate { get { return _master.CaptureSuccessRate; } }

        /// <summary>初期配置時の軽眠り確率</summary>
        public int InitialLightSleepProbability { get { return _master.InitialLightSleepProbability; } }

        /// <summary>出現時の軽眠り確率</summary>
        public int PopupLightSleepProbability { get { return _master.PopupLightSleepProbability; } }

        /// <summary>怪物二形态ID</summary>
        public int? SecondFormEnemyMasterId { get { return _master.SecondFormEnemyMasterId; } }

        public override bool CanMoveWater { get { return _master.CanMoveWater; } }

        public override bool IsUseless
        {
            get
            {
                if (IsBoss)
                {
                    // ボスは有用扱いにしておく
                    return false;
                }
                return base.IsUseless;
            }
        }

        public override int Exp
        {
            get { return _master.Exp + _expBonus; }
            // Exp is always master exp plus bonus; assigning it fails an assertion instead of
            // storing.
            protected set { Assert.Fail("モンスターの経験値の上書きはできません"); }
        }

        /// <summary>
        /// 攻撃力
        /// 攻撃力補正や覚醒時の補正を含む
        /// </summary>
        public override int Offense => (_master.Atk + _offenseCorrection + AwakeningStatusBonus.Atk);

        public override int Defense => (_master.Def + AwakeningStatusBonus.Def);

        public override float WalkingMotionSpeed
        {
            get
            {
                if (IsMetalSlime) {
                    return 1f;
                }

                return base.WalkingMotionSpeed;
            }
        }

        /// <summary>
        /// アイテムを盗んでいるか
        /// </summary>
        public bool HasStolenItem { get { return StolenItem != null; } }

        /// <summary>
        /// 被ダメージ時の受動行動
        /// </summary>
        public EnemyPassiveAct PassiveAct { get; private set; }

        /// <summary>
        /// 特殊効果
        /// </summary>
        public SkillBase Skill { get; private set; }

        /// <summary>
        /// アニメーション時のパラメータ
        /// </summary>
        public EnemyAnimationParams AnimParams { get; private set; }

        /// <summary>
        /// ボスか
        /// </summary>
        public bool IsBoss { get { return _master.IsBoss; } }

        public override bool IsQuad { get { return _master.IsQuad; } }

        /// <summary>
        /// ミミック
        /// </summary>
        public bool IsMimic { get { return _master.SkillId == SkillType.Mimic; } }

        /// <summary>
        /// ボマー系か
        /// </summary>
        bool IsBomberSeries { get { return _master.ImageId == 15 || _master.ImageId == 34; } }

        /// <summary>
        /// メタルスライムか
        /// </summary>
        public bool IsMetalSlime { get { return _master.ImageId == 11; } }

        /// <summary>
        /// デビルか
        /// </summary>
        public bool IsDevil { get { return _master.ImageId == 18; } }

        /// <summary>
        /// デビルドラゴンか
        /// </summary>
        public bool IsDevilDragon { get { return _master.ImageId == 19; } }

        /// <summary>
        /// ゴーストファミリーか
        /// </summary>
        public bool IsGhostFamily { get { return _master.ImageId == 42 || _master.ImageId == 43; } }

        /// <summary>
        /// メタルキングスライムか
        /// </summary>
        public bool IsMetalKingSlime { get { return _master.ImageId == 40; } }

        /// <summary>
        /// ジェネラルナイトか
        /// </summary>
        public bool IsGeneralKnight { get { return _master.ImageId == 58; } }

        /// <summary>
        /// ロードベアーか
        /// </summary>
        public bool IsRoadBear { get { return _master.ImageId == 32; } }

        /// <summary>
        /// ダークドラゴンか
        /// </summary>
        public bool IsDarkDragon { get { return _master.ImageId == 28; } }

        /// <summary>
        /// キングスライムか
        /// </summary>
        public bool IsKingSlime { get { return _master.ImageId == 69; } }

        /// <summary>
        /// アイテムを盗まれたことがあるか
        /// </summary>
        public bool IsLooted { get; private set; }

        /// <summary>
        /// 接近して直接攻撃できる状況か
        /// </summary>
        public bool DirectAttackEnabled
        {
            get
            {
                switch (StrategyType)
                {
                    case StrategyType.None:
                    case StrategyType.Bow:
                    case StrategyType.Magic:
                    case StrategyType.DeepSleep:
                    case StrategyType.Bomber:
                    case StrategyType.Reincarnation:
                    case StrategyType.Seek:
                    case StrategyType.FuriousBlow:
                    case StrategyType.HpThreshold:
                    case StrategyType.Dreamer:
                    case StrategyType.LifeThreshold:
                    case StrategyType.Eat:
                    case StrategyType.CowardFuriousBlow:
                        return true;
                    // Approach-status enemies may only melee while paralyzed.
                    case StrategyType.ApproachStatus:
                        if (IsStatus(StatusType.Paralyze))
                        {
                            return true;
                        }
                        return false;
                    case StrategyType.Coward:
                        return false;
                    default: return false;
                }
            }
        }

        /// <summary>
        /// 敵を初期化する
        /// </summary>
        /// <param name="enemyMaster">敵情報マスタ</param>
        /// <param name="strategyType">AI戦略ID</param>
        /// <param name="hp">HP</param>
        /// <param name="loc">マップ上の座標</param>
        /// <param name="dir">向きの情報</param>
        /// <param name="stolenItem">盗んだアイテム</param>
        /// <param name="isLooted">アイテムを盗まれたことがあるフラグ</param>
        /// <param name="expBonus">経験値ボーナス</param>
        /// <param name="offenseCorrection">攻撃力補正値</param>
        /// <param name="followLoc">追従する座標</param>
        /// <param name="settingMaster">ダンジョン毎の設定ファイル</param>
        /// <param name="animParams">アニメーション時のパラメータ</param>
        public Enemy(HpData hp, StrategyType strategyType, Loc loc, Dir dir, DungeonItem stolenItem, bool isLooted, int expBonus, int offenseCorrection, Loc? followLoc, SSCharacter ssCharacter,
            EnemyAnimationParams animParams, EnemyMaster enemyMaster, GameSettingMasterDungeon settingMaster) : base(loc, dir, ssCharacter)
        {

            _master = enemyMaster;
            _settingMaster = settingMaster;
            // A null ability list becomes empty so the ability lookups never need a null check.
            _talentAbilities = (_master.Abilities ?? Enumerable.Empty<Ability>()).ToArray();

            HpData.Value = hp;
            StrategyType = strategyType;
            StolenItem = stolenItem;
            IsLooted = isLooted;
            _expBonus = expBonus;
            _offenseCorrection = offenseCorrection;
            AnimParams = animParams;

            PassiveAct = EnemyPassiveAct.None;

            Position = Loc.ToPosition();

            // NextLoc starts at the current tile and is reset to Loc after every move and turn
            // end.
            NextLoc = loc;
            if (followLoc.HasValue)
            {
                IsFollow = true;
                FollowLoc = followLoc.Value;
            }

            // 特定行動
            Skill = SkillFactory.Create(enemyMaster.Skill, new SkillOwner(SkillOwnerType.Enemy, enemyMaster.SkillId, enemyMaster));

            PlayWalk(Dir, false);

            if (IsBoss)
            {
                // Boss HP view creation is started without waiting, so the constructor returns
                // before it exists.
                BossHpProgressView.CreateAsync(ssCharacter, HpData).FireAndForget();
            }
        }


        public EnemyInterruptionData ToInterruptionData()
        {
            return new EnemyInterruptionData
            {
                Loc = Loc.ToInterruptionData(),
                Dir = Dir,
                Hp = Hp,
                MaxHp = MaxHp,
                StatusData = ToStatusInterruptionData(),
                EnemyId = _master.Id,
                OffenseCorrection = _offenseCorrection,
                FollowLoc = (IsFollow ? FollowLoc.ToInterruptionData() : 0),
                StrategyType = StrategyType,
                StolenItem = StolenItem == null ? null : StolenItem.ToInterruptionData(0, 0, false),
                IsLooted = IsLooted,
                ExpBonus = _expBonus,
            };
        }

        /// <summary>
        /// 攻撃力補正値を増加させる
        /// </summary>
        /// <param name="value">値</param>
        public void IncreaseOffenseCorrection(int value)
        {
            _offenseCorrection += value;
        }

        /// <summary>
        /// 経験値ボーナスを増加させる
        /// </summary>
        /// <param name="value">値</param>
        public void IncreaseExpBonus(int value)
        {
            _expBonus += value;
        }

        /// <summary>
        /// 戦略残余値を取得する
        /// </summary>
        /// <param name="index">添字</param>
        /// <returns>戦略残余値</returns>
        public int? GetStrategyRestValue(int index)
        {
            var array = StrategyRestValues;
            if (array == null) return null;
            // Out-of-range or negative index returns null rather than throwing.
            if (index >= 0 && index < array.Length) return array[index];
            return null;
        }

        /// <summary>
        /// リスト内のabilityTypeに相当するデータを見つける
        /// </summary>
        /// <param name="abilityType">特殊能力の種類</param>
        /// <returns>特殊能力の情報。見つからなければnull</returns>
        Ability FindAbility(AbilityType abilityType)
        {
            for (int i = 0; i < _talentAbilities.Length; i++)
            {
                if (_talentAbilities[i].Id == abilityType)
                {
                    return _talentAbilities[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 対象の特殊能力を持つか
        /// </summary>
        /// <param name="abilityType">特殊能力の種類</param>
        /// <returns>判定結果</returns>
        public override bool HasAbility(AbilityType abilityType) { return FindAbility(abilityType) != null; }

        public override int? GetAbilitySumValue(AbilityType abilityType)
        {
            var hit = false;
            var result = 0;
            for (int i = 0; i < _talentAbilities.Length; ++i)
            {
                if (_talentAbilities[i].Id == abilityType)
                {
                    result += _talentAbilities[i].Value;
                    hit = true;
                }
            }
            // Null means the ability is absent, distinct from a sum of 0.
            return hit ? result as int? : null;
        }

        public override float? GetAbilityProductValue(AbilityType abilityType, Func<int, float> selector)
        {
            var hit = false;
            var result = 1f;
            for (int i = 0; i < _talentAbilities.Length; ++i)
            {
                if (_talentAbilities[i].Id == abilityType)
                {
                    result *= selector(_talentAbilities[i].Value);
                    hit = true;
                }
            }
            // Null means absent; with matches the selector results are multiplied, starting from
            // 1.
            return hit ? result as float? : null;
        }

        public override int[] GetAbilityValues(AbilityType abilityType)
        {
            return _talentAbilities.Where(e => e.Id == abilityType).Select(e => e.Value).ToArray();
        }

        public override bool ApplyStatus(StatusType statusType, StatusParams statusParams)
        {
            // ボマー系でHPが一定割合以下ならば、覚醒状態の付与を無効化する
            if (IsBomberSeries && statusType == StatusType.Awake && (100f * Hp / MaxHp <= StrategyValue1))
            {
                return false;
            }
            return base.ApplyStatus(statusType, statusParams);
        }

        public IEnumerator AwakeByEatingBread(DungeonItem breadItem, MainSystem sys)
        {
            Assert.IsTrue(StrategyType == StrategyType.Eat);
            Assert.IsTrue(breadItem.IsFood);

            sys.Message(string.Format(TermDefinition.DungeonPage.EatItemFormat, Name, breadItem.DisplayNameWithColor));
            sys.Play(ResourceModel.SoundEffects.PlayerEating);

            if (Utils.InScreen(this, sys))
            {
                yield return ActionEat(Dir);
            }

            var skillMasterId = StrategyValue1;
            var duration = StrategyValue2; // 持続ターン
            var abilityValue = StrategyRestValues.SafeGet(0, 0);
            var skillOwner = new SkillOwner(SkillOwnerType.Enemy, SkillType.Awakening, _master);
            var awake = new SkillAwakening(new Skill(SkillType.Awakening, abilityValue, skillMasterId, duration), skillOwner);
            yield return awake.Use(this, sys);
        }

        void DoPassive(DamageCause cause, RandomBase random)
        {
            // ボマー系でHPが一定割合以下ならば、警告の演出を実行させる
            if (IsBomberSeries)
            {
                // Alert takes precedence over Active; an undamaged bomber (Hp equal to MaxHp)
                // above the threshold keeps its current mode.
                if (100f * Hp / MaxHp <= StrategyValue1)
                {
                    View.ChangeBlastMode(BlastMode.Alert);
                }
                else if (Hp < MaxHp)
                {
                    View.ChangeBlastMode(BlastMode.Active);
                }
            }

            // Paralysis is read once before any passive is chosen; the final check below overrides
            // every earlier choice, including the steal-and-warp rule.
            var paralyzed = IsStatus(StatusType.Paralyze);
            PassiveAct = EnemyPassiveAct.None;
            if (StrategyType == StrategyType.Bomber)
            {
                // Despite the name this is a percentage of max HP, not per-myriad; e.g. Hp 30 of
                // MaxHp 120 gives 25, compared against StrategyValue2 (blast) and then
                // StrategyValue1 (slow only).
                var hpPermyriad = 100f * Hp / MaxHp;
                if (hpPermyriad <= StrategyValue2)
                {
                    PassiveAct = EnemyPassiveAct.Blast;
                    if (cause.DisallowEnemyBlast || paralyzed)
                    {
                        PassiveAct = EnemyPassiveAct.None;

                        // ボマーの演出のために特定のステータスを付与
                        ApplyStatus(StatusType.Slow);
                    }
                }
                else if (hpPermyriad <= StrategyValue1)
                {
                    // ボマーの演出のために特定のステータスを付与
                    ApplyStatus(StatusType.Slow);
                }
            }
            else if (StrategyType == StrategyType.Reincarnation || StrategyType == StrategyType.FuriousBlow || StrategyType == StrategyType.CowardFuriousBlow || StrategyType == StrategyType.Dreamer || StrategyType == StrategyType.LifeThreshold)
            {
                if (!cause.DisallowEnemyDivision && !paralyzed)
                {
                    switch (cause.Type)
                    {
                        case CauseType.ArrowAttack:
                        case CauseType.Battle:
                        case CauseType.Direct:
                        case CauseType.EnemyDirectAttackReflection:
                            if (Utils.IsFire(StrategyValue1, random))
                            {
                                PassiveAct = EnemyPassiveAct.Division;
                            }
                            break;
                    }
                }
            }

            // Metal king slime warps on a coin flip, which replaces any blast or division chosen
            // above; the steal rule below can still force a warp afterwards.
            if (IsMetalKingSlime && !paralyzed && random.Next(2) == 0)
            {
                PassiveAct = EnemyPassiveAct.Warp;
            }
            // A thief that has gained exp bonus (after stealing) always warps away when hit,
            // unless paralyzed.
            if (SkillId == SkillType.StealTreasure && _expBonus > 0)
            {
                PassiveAct = EnemyPassiveAct.Warp;
            }

            if (paralyzed)
            {
                PassiveAct = EnemyPassiveAct.None;
            }
        }

        public override void IncreaseMaxHp(int value)
        {
            HpData.Value = new HpData(HpData.Value.Hp + value, HpData.Value.MaxHp + value);
        }

        public override void SwapHp(int toHp)
        {
            HpData.Value = new HpData(Math.Max(1,toHp), HpData.Value.MaxHp);
        }


        public override void DamageHp(int damage, DamageCause cause, RandomBase random)
        {
            base.DamageHp(damage, cause, random);
            // Passive reactions only run for a survivor; a killed enemy never explodes, splits or
            // warps from this hit.
            if (Hp <= 0)
            {
                return;
            }
            DoPassive(cause, random);
        }

        /// <summary>
        /// ボマー系の爆発演出のモードを変更する
        /// </summary>
        public void ReadyBlast()
        {
            if (IsBomberSeries)
            {
                View.ChangeBlastMode(BlastMode.Alert);
            }
        }

        public override void ChangeStrategy(StrategyType strategyType)
        {
            StrategyType = strategyType;
        }

        public override string ToString()
        {
            return string.Format("E:{0} {1}", Loc, Name);
        }

        /// <summary>
        /// (確率で)軽眠り状態の解除
        /// </summary>
        /// <param name="wakeUpProbability">解除確率[%]</param>
        /// <returns>軽眠り状態から覚めたか</returns>
        public bool WakeUpLightSleepIf(int wakeUpProbability, RandomBase random)
        {
            if (IsStatus(StatusType.SleepLight) && Utils.IsFire(wakeUpProbability, random))
            {
                RemoveStatus(StatusType.SleepLight);
                FinishAct();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 特定行動スキルが発動可能か
        /// </summary>
        public bool CanInvokeSkill()
        {
            if (IsStatus(StatusType.Paralyze))
            {
                return false;
            }

            if (Skill.IsAdditional || Skill.IsSideEffect)
            {
                return false;
            }

            switch (SkillId)
            {
                case SkillType.None:
                case SkillType.Mimic:
                    return false;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// 自分に隣接する座標を列挙する。
        /// </summary>
        public Loc[] Neighbors()
        {
            if (!IsQuad)
            {
                return Loc.Neighbors();
            }

            // 四方の全座標。
            var body = Locs;

            // For a quad body, neighbours of every occupied tile are merged, excluding the body
            // itself, with duplicates removed.
            return body
                .SelectMany(e => e.Neighbors())
                .Where(e => Array.IndexOf(body, e) == -1)
                .Distinct()
                .ToArray();
        }

        /// <summary>
        /// 自身を倒した時のアイテムドロップを実行するか
        /// </summary>
        /// <param name="isCrystalDropPromised">クリスタルがドロップすることが確定しているか</param>
        /// <param name="isItemDropPromised">このフロアでアイテムがドロップすることが確定しているか</param>
        /// <param name="sys">Mainシステム</param>
        /// <returns>何かをドロップしたか</returns>
        bool DropItemIf(bool isCrystalDropPromised, bool isItemDropPromised, MainSystem sys)
        {
            // The stolen item is dropped and cleared first, which the asserts in the crystal and
            // item drop helpers rely on.
            var isDroppedStolenItem = false;
            // 盗んでいたアイテム
            if (StolenItem != null)
            {
                var fieldItemModel = FieldItemFactory.CreateWithDiscovered(StolenItem, Loc, sys.IsPlayerBlindness, false);
                sys.DropItemToFloor(Loc, fieldItemModel);
                StolenItem = null;
                isDroppedStolenItem = true;
            }

            var isDroppedItem = false;
            // Promised drops come first; a promised item is only tried when the promised crystal
            // did not drop, so at most one promised drop happens.
            if (isCrystalDropPromised)
                isDroppedItem = DropCrystalFromProbability(true, sys); // クリスタル
            if (isItemDropPromised && !isDroppedItem)
                isDroppedItem = DropItemFromProbability(true, sys); // アイテム

            // The probabilistic chain runs only when nothing dropped yet, and stops at the first
            // success: crystal, then item, then gold.
            if (!isDroppedStolenItem && !isDroppedItem)
            {
                isDroppedItem = DropCrystalFromProbability(false, sys); // クリスタル
                if (!isDroppedItem) isDroppedItem = DropItemFromProbability(false, sys); // アイテム
                if (!isDroppedItem) isDroppedItem = DropGoldFromProbability(sys); // Gold
            }
            return isDroppedStolenItem || isDroppedItem;
        }

        /// <summary>
        /// クリスタル
        /// </summary>
        /// <param name="isCrystalDropPromised">クリスタルがドロップすることが確定しているか</param>
        /// <param name="sys">Mainシステム</param>
        bool DropCrystalFromProbability(bool isCrystalDropPromised, MainSystem sys)
        {
            Assert.IsNull(StolenItem);
            return sys.DropCrystalFromProbability(_master, Loc, isCrystalDropPromised);
        }

        /// <summary>
        /// アイテム
        /// </summary>
        bool DropItemFromProbability(bool isItemDropPromised, MainSystem sys)
        {
            Assert.IsNull(StolenItem);
            if (IsLooted) // アイテム盗難された敵はドロップしない仕様
                return false;
            return sys.DropItemFromProbability(_master, Loc, ItemDropProbabilityBonus, isItemDropPromised);
        }

        /// <summary>
        /// Gold
        /// </summary>
        bool DropGoldFromProbability(MainSystem sys)
        {
            if ((_master.GoldBaseValue > 0) && sys.IsFirePermyriad(_master.GoldDropProbability))
            {
                var baseValue = _master.GoldBaseValue;
                // Gold varies by up to GoldCorrectionRate percent either way; e.g. base 100, rate
                // 20, minus sign gives 80, and the result is never below 1.
                var sign = sys.Random.Next(2) == 0 ? +1 : -1;
                // Negative correction rates are clamped to 0, so Next gets at least 1 and returns
                // 0 there.
                var rate = sys.Random.Next(Math.Max(0, _master.GoldCorrectionRate) + 1);
                var correction = (int)(sign * baseValue * rate / 100f);
                var goldValue = Math.Max(1, baseValue + correction);
                // ドロップ
                var itemMaster = sys.MasterGetter.FindGoldItemMaster();
                if (itemMaster != null)
                {
                    var item = DungeonItemFactory.CreateWithValue(itemMaster, goldValue, null, ItemIdentificationType.All);
                    var fieldItemModel = FieldItemFactory.CreateWithDiscovered(item, Loc, sys.IsPlayerBlindness, false);
                    return sys.DropItemToFloor(Loc, fieldItemModel);
                }
            }
            return false;
        }

        /// <summary>
        /// 盗んだアイテムがあればだす、なければドロップテーブルからアイテムを選んでだす
        /// </summary>
        /// <param name="sys">Main</param>
        /// <returns>盗んでいたアイテム、もしくは盗まれたアイテム</returns>
        public DungeonItem TakeAwayStealableItem(MainSystem sys)
        {
            DungeonItem item = null;
            if (StolenItem != null)
            {
                item = StolenItem;
                SetStolenItem(null);
            }
            else
            {
                if (!IsLooted)
                {
                    item = sys.ChooseDropItemOrNull(_master);
                }
                // Choosing a drop-table item marks the enemy looted, so it cannot be stolen from
                // again and drops no table item on death.
                if (item != null) IsLooted = true;
            }
            return item;
        }

        public override void OnTurnStart()
        {
            ClearPassiveAct();

            // Act count is rebuilt every turn from strategy and status, so temporary changes from
            // FinishAct do not carry over.
            ActCount = StrategyType == StrategyType.DoubleSpeed ? 2 : 1;

            if (IsStatus(StatusType.Awake))
            {
                ActCount = 2;
            }
            else if (IsStatus(StatusType.Slow))
            {
                // Slow first cancels the double speed; a normal-speed enemy instead skips every
                // even elapsed turn of Slow.
                if (ActCount == 2)
                {
                    ActCount = 1;
                }
                else
                {
                    var elapsedTurns = TryGetStatusElapsedTurns(StatusType.Slow);
                    if (elapsedTurns.HasValue && elapsedTurns.Value % 2 == 0)
                    {
                        ActCount = 0;
                    }
                }
            }

            // Applied last so it overrides Awake: a paralyzed metal slime acts at most once.
            if (IsMetalSlime || IsMetalKingSlime)
            {
                // 麻痺状態では行動回数が２→１
                if (IsStatus(StatusType.Paralyze) && (ActCount == 2))
                {
                    ActCount = 1;
                }
            }
        }

        public void ClearPassiveAct()
        {
            PassiveAct = EnemyPassiveAct.None;
        }

        public override void OnTurnEnd(int turnCount, bool isElapseTurn, RandomBase random)
        {
            base.OnTurnEnd(turnCount, isElapseTurn, random);
            NextLoc = Loc;
        }

        public override void OnDied(DeathCauseType deathCauseType, bool isItemDropPromised, MainSystem sys)
        {
            base.OnDied(deathCauseType, isItemDropPromised, sys);

            switch (deathCauseType)
            {
                case DeathCauseType.System: break;
                case DeathCauseType.OwnerDied: break;
                default:
                    // Counting down the crystal countdown is a side effect, so it runs once per
                    // qualifying death even when the status alone would already promise a drop.
                    var isCrystalDropPromised = sys.StepEnemyCrystalDropCountdown() || IsStatus(StatusType.EnemyCrystalDrop); // クリスタルドロップのカウントダウン & ドロップ確率のステータス
                    DropItemIf(isCrystalDropPromised, isItemDropPromised, sys);
                    break;
            }

            if (IsBoss && deathCauseType != DeathCauseType.System)
            {
                if (IsPseudoBoss)
                {
                    sys.RemoveEnemy(this, deathCauseType);
                }
                else
                {
                    // A real boss is not removed here; it is kept visible with statuses cleared,
                    // and resumes walking when it has a second form.
                    sys.OnBossDied(_master);
                    Visible = true;
                    RemoveStatusAll();

                    if (SecondFormEnemyMasterId != null)
                    {
                        PlayWalk();
                    }
                }
            }
            else
            {
                sys.RemoveEnemy(this, deathCauseType);
            }

            // Kills only count outside boss rush and only for the listed player-side death causes.
            if (!sys.IsBossRushDungeon)
            {
                // ボスラッシュモード中は除外する
                if (deathCauseType == DeathCauseType.Player || deathCauseType == DeathCauseType.Button || deathCauseType == DeathCauseType.Battle || deathCauseType == DeathCauseType.PseudoBoss || deathCauseType == DeathCauseType.SubPlayer)
                {
                    sys.IncreaseEnemyKilledCount(_master.Id);
                }
            }
        }

        public override void UpdateLoc(Loc loc)
        {
            base.UpdateLoc(loc);
            if (IsFollow)
            {
                if (loc == FollowLoc)
                {
                    // 追従対象の座標に到達した場合、追従状態を解除する
                    CancelFollow();
                }
            }
            NextLoc = Loc;
        }

        public void UpdateNextLoc(Loc nextLoc)
        {
            NextLoc = nextLoc;
        }

        public void Follow(Loc followLoc)
        {
            IsFollow = true;
            FollowLoc = followLoc;
        }

        public void CancelFollow()
        {
            IsFollow = false;
        }

        public bool InSight(Loc targetLoc, Floor floor)
        {
            return floor.InSight(Loc, Dir, targetLoc, 2);
        }

        // 初期ステータスを取得する
        public StatusType GetInitialStatusType(RandomBase random)
        {
            if (StrategyType == StrategyType.DeepSleep)
            {
                return StatusType.SleepForever;
            }
            // Light sleep only when the roll fires; deep-sleep strategy always sleeps forever.
            if (!Utils.IsFire(InitialLightSleepProbability, random))
            {
                return StatusType.Sleep;
            }
            return StatusType.SleepLight;
        }

        /// <summary>
        /// ターンを何もしないで消費すべきか
        /// </summary>
        public bool CannotAct()
        {
            if (IsStatusSleepFamily())
            {
                return true;
            }
            return false;
        }

        public void FinishAct()
        {
            ActCount = 0;
        }

        Act CreateActAttack(CharacterBase target, Loc targetLoc, DirectDamageResult damage, RandomBase random)
        {
            switch (AttackMotionType)
            {
                case EnemyAttackMotionType.攻撃:
                case EnemyAttackMotionType.呪詛攻撃:
                case EnemyAttackMotionType.寒い攻撃:
                case EnemyAttackMotionType.熱い攻撃:
                case EnemyAttackMotionType.Zzz追加攻撃:
                case EnemyAttackMotionType.大攻撃:
                    return new ActEnemyAttack(this, target, targetLoc, damage);
                case EnemyAttackMotionType.体当たり:
                    return new ActEnemyBodyAttack(this, target, targetLoc, damage);
                case EnemyAttackMotionType.弓:
                    return new ActEnemyShootArrowAttack(this, target, targetLoc, damage);
                case EnemyAttackMotionType.二回攻撃:
                case EnemyAttackMotionType.二回攻撃攻撃:
                    // A paralyzed double attacker swings only once; otherwise a second hit roll
                    // and damage are computed independently.
                    if (IsStatus(StatusType.Paralyze))
                    {
                        return new ActEnemySlashAttack(this, target, targetLoc, damage);
                    }
                    return new ActEnemyDoubleAttack(this, target, targetLoc, damage, CalcDamageResult(target, random));
                case EnemyAttackMotionType.TetsuOnlySwing:
                    return new ActEnemyBossAttack(this, target, targetLoc, damage);
            }
            // Motion types not listed fall back to the normal attack.
            return new ActEnemyAttack(this, target, targetLoc, damage);
        }

        /// <summary>
        /// 通常攻撃の行動
        /// </summary>
        public Act CreateActAttack(CharacterBase target, Loc targetLoc, RandomBase random)
        {
            var damage = CalcDamageResult(target, random);
            return CreateActAttack(target, targetLoc, damage, random);
        }

        /// <summary>
        /// 特定行動の攻撃アクションを作る
        /// </summary>
        public Act CreateActSkillAttack(CharacterBase target, Loc? targetLoc = null)
        {
            return new ActEnemySkillAttack(this, target, targetLoc);
        }

        bool CalcHit(CharacterBase target, RandomBase random)
        {
            if (HasAbility(AbilityType.HitRate100Percent))
            {
                return true;
            }
            // Settings hold percentages; times 100 gives per-myriad, e.g. 95 becomes 9500, and
            // evade sum is subtracted in the same unit.
            var hitProbability = (StrategyType == StrategyType.Bow ? _settingMaster.EnemyArrowHitProbability : _settingMaster.EnemyAttackHitProbability) * 100; // 百分率を万分率に変換
            var abilitySumValue = target.GetAbilitySumValue(AbilityType.EvadeRate);
            if (abilitySumValue != null) hitProbability -= (int)abilitySumValue;

            var isHit = Utils.IsFirePermyriad(hitProbability, random);
            return isHit;
        }

        /// <summary>
        /// 命中判定を行い、結果のダメージを算出する
        /// </summary>
        DirectDamageResult CalcDamageResult(CharacterBase target, RandomBase random)
        {
            var isHit = CalcHit(target, random);
            var damage = 0;
            if (isHit && !target.IsStatus(StatusType.Invincible))
            {
                damage = (target is Player) ? DamageCalculator.CalcPlayerDamage(this, target, random) : DamageCalculator.CalcEnemyDamageFromEnemy(this, target, random);
            }
            return new DirectDamageResult(damage, !isHit);
        }

        public void OnInitialFloorPlaced()
        {
            // Bomberの初期表示専用。
            // 眠っている場合は Silent に。
            if (IsBomberSeries && IsStatusAny(StatusType.SleepLight, StatusType.SleepForever))
            {
                View.ChangeBlastMode(BlastMode.Silent);
            }
        }

        /// <summary>
        /// キャラクターから目的地までのChebyshev距離を取る
        /// </summary>
        public int ChebyshevDistance(Loc loc)
        {
            if (IsQuad)
            {
                // 占有する座標のうち最も近いものの距離。
                var result = int.MaxValue;
                foreach (var body in Locs)
                {
                    result = Math.Min(result, body.ChebyshevDistance(loc));
                }
                return result;
            }
            return Loc.ChebyshevDistance(loc);
        }
    }
}
