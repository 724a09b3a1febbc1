/*
 * Holds the shared rules and state of a grid character (cell and facing, HP, satiety, power,
 * level, gold, action count and status ailments) and passes its visual actions to an SSCharacter
 * view. HP, satiety and level live in ReactiveProperty wrappers, and each change assigns a new
 * value so subscribers are notified through the Observe properties. Status ailments are kept in a
 * Status object whose add and remove events the constructor routes into OnStatusAdded and
 * OnStatusRemoved, which update the view, facing and action count. The coroutine methods start an
 * animation, wait on the view, then usually return to the walk pose. Dispose releases the view and
 * the subscriptions together.
 */
using System;
using BrateVo.DotRike;
using System.Collections;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using UnityEngine;
using UniRx;

namespace InGame
{
    /// <summary>
    /// Abstract base for characters: subclasses supply Name, Exp, ability lookups and HP growth,
    /// and may override the virtual hooks for damage, status, turns and death.
    /// </summary>
    public abstract class CharacterBase : IDisposable, ILocatable
    {
        private Vector3 _position;
        private SSCharacter _ssCharacter;
        private Status _status;
        /// <summary>
        /// Collects the view and the status subscriptions so that Dispose releases them in one
        /// call; AddDisposable asserts that it has not been disposed yet.
        /// </summary>
        private CompositeDisposable _disposable = new CompositeDisposable();
        protected SSCharacter View {get{return _ssCharacter;}}
        public int Row {get{return Loc.Row;}}
        public int Col {get{return Loc.Col;}}
        public abstract string Name {get;}
        /// <summary>
        /// A character with zero or negative HP counts as useless here; subclasses may widen the
        /// test.
        /// </summary>
        public virtual bool IsUseless {get{return Hp <= 0;}}
        public Loc Loc { get; private set; }
        /// <summary>
        /// A quad character occupies the cells returned by Loc.Quad(); any other character occupies
        /// only Loc. A new array is built on each read.
        /// </summary>
        public Loc[] Locs 
        {
            get{
                if (!IsQuad) return new Loc[]{ Loc };
                return Loc.Quad();
            }
        }
        public Dir Dir { get; private set; }
        public bool Visible
        {
            get{ return _ssCharacter.Visible; }
            set{ _ssCharacter.Visible = value; }
        }
        
        protected ReactiveProperty<int> Level { get; private set; }
        public int LevelValue {get {return Level.Value;}}
        public IObservable<int> ObserveLevelChanged { get { return Level.AsObservable(); } }

        public abstract int Exp { get; protected set; }

        /// <summary>
        /// HP and max HP are stored together; every HP change below assigns a newly built HpData,
        /// which is what lets ObserveHpDataChanged publish it.
        /// </summary>
        protected ReactiveProperty<HpData> HpData { get; private set; }
        public IObservable<HpData> ObserveHpDataChanged { get { return HpData.AsObservable(); } }

        public int Hp {get { return HpData.Value.Hp; }}
        public int MaxHp { get { return HpData.Value.MaxHp; } }
        public virtual int MaxHpUpperLimit { get { return int.MaxValue; } }
        /// <summary>
        /// Exact equality, so an HP above MaxHp would not count as full.
        /// </summary>
        public bool IsFullHp {get{ return Hp == MaxHp; }}
        public abstract void IncreaseMaxHp(int value);
        public abstract void SwapHp(int toHp);
        public int Satiety {get { return SatietyData.Value.Satiety; }}
        public int MaxSatiety { get { return SatietyData.Value.MaxSatiety; } }
        public int Power {get; protected set;}
        public int MaxPower{get; protected set;}
        public virtual int Offense {get {return 0;}}
        public virtual int Defense {get {return 0;}}
        public virtual bool IsQuad {get {return false;}}
        public virtual bool CanMoveWater {get {return false;}}
        /// <summary>
        /// PlayWalk overloads without an explicit speed use this, so Speedup plays the walk at 1.5
        /// times speed.
        /// </summary>
        public virtual float WalkingMotionSpeed {get{ return IsStatus(StatusType.Speedup) ? 1.5f : 1.0f; }}

        protected ReactiveProperty<SatietyData> SatietyData { get; private set; }
        public IObservable<SatietyData> ObserveSatietyDataChanged { get { return SatietyData.AsObservable(); } }

        public ReactiveProperty<int> Gold {get; private set;}
        public DungeonItem StolenItem {get; protected set;}
        // 一般的な描画用
        public Vector3 Position
        {
            get{ return _position; }
            // Assigns the stored position first, then updates the view only when one is attached.
            set 
            { 
                _position = value; 
                if (_ssCharacter != null) _ssCharacter.UpdatePosition(value);
            }
        }

        // ポップアップの描画用
        // IsQuadのときはwm01で回転した結果、Transformの描画位置が変わっているので
        // 回転した後のPositionを取得し、ポップアップ表示位置として
        // 異なる値を提供する
        public Vector3 PopupPosition
        {
            get
            {
                if (!IsQuad) return Position;

                // IsQuadなときはPositionは
                // SnapTransform的な変形をしていないときの配置座標であり、Quad座標
                // Transformした後の位置は問い合わせる必要がある
                return _ssCharacter.Position;
            }
        }
        
        // wm01で回転した結果、Transformの描画位置が変わっているので
        // 回転した後のPositionを取得
        public Vector3 ActualPosition
        {
            get
            {
                // Unlike PopupPosition, this always asks the view, quad or not.
                return _ssCharacter.Position;
            }
        }

        public float PositionZ { get { return _ssCharacter.PositionZ; } }

        /// <summary>
        /// Actions left in the current turn. The three methods below keep it within 0..MaxActCount,
        /// while OnStatusAdded sets it directly to 2 for Speedup and to 0 for Slow.
        /// </summary>
        public int ActCount {get; protected set;}
        public void ConsumeActCount(int value)
        {
            // Floors at zero: ActCount 1 minus 2 gives 0.
            ActCount = Math.Max(0, ActCount - value);
        }
        public void GrantActCount(int value)
        {
            // Caps at MaxActCount: ActCount 1 plus 3 gives 2.
            ActCount = Math.Min(MaxActCount, ActCount + value);
        }
        public void SetActCount(int value)
        {
            // Passes 0 and MaxActCount to Utils.Clamp as the bounds.
            ActCount = Utils.Clamp(value, 0, MaxActCount);
        }

        const int MaxActCount = 2;

        public bool IsBlindness { get { return IsStatus(StatusType.Blindness); } }
        public int ItemDropProbabilityBonus { get { return _status.ItemDropProbabilityBonus; } }

        // 経験値ボーナス効果(%)
        public int ExpBonus { get { return _status.ExpBonus; } }

        /// <summary>
        /// Multiplies exp by the ability product (each ability value mapped to v/100) and by
        /// AdversityExpFactor when present, then adds ExpBonus percent of that result and rounds
        /// up. Example: exp 10, ability product 1.5, no adversity factor, ExpBonus 20 gives 15,
        /// then 15 + 3 = 18; exp 7 with product 1.5 alone gives 10.5, which rounds to 11.
        /// </summary>
        public int CalcExpMagnification(int exp)
        {
            // 様々なExp増加ファクターを累積的に乗算する
            var value = 1.0f;
            var expBonusFactor = GetAbilityProductValue(AbilityType.ExpBonusAbilityType, v => v / 100f);
            if (expBonusFactor != null) value *= expBonusFactor.Value;
            var adversityExpFactor = AdversityExpFactor;
            if (adversityExpFactor != null) value *= adversityExpFactor.Value;
            var exp2 = exp * value;

            // ExpBonusStatusはボーナス効果なので累積処理と常識的に排他になるよう別途処理。
            // 累積すると想定以上の値になって、それはそれで楽しい組み合わせかもしれないが。
            var bonus = ExpBonus;
            // The percentage is taken of the already scaled value; zero or negative bonuses are
            // skipped.
            if (bonus > 0) exp2 += exp2 * bonus / 100f;

            return Mathf.CeilToInt(exp2);
        }

        protected AwakeningStatusBonus AwakeningStatusBonus { get { return _status.AwakeningStatusBonus; } }
        public int? DirectDamageReflectionValue { get {return _status.DirectAttackReflectionValue; } }
        /// <summary>
        /// Null when the character lacks AdversityTolerance; otherwise the status's SafeGetValue(1,
        /// 100) result divided by 100, so 50 becomes 0.5. CalcPoisonDamage scales by it.
        /// </summary>
        public float? AdversityDamageFactor 
        { 
            get 
            { 
                var s = TryGetStatusOne(StatusType.AdversityTolerance);
                if (s == null) return null;
                return s.SafeGetValue(1,100) / 100f;
            }
        }
        /// <summary>
        /// Same as above but reads SafeGetValue(2, 100); CalcExpMagnification multiplies by it.
        /// </summary>
        public float? AdversityExpFactor 
        { 
            get 
            { 
                var s = TryGetStatusOne(StatusType.AdversityTolerance);
                if (s == null) return null;
                return s.SafeGetValue(2,100) / 100f;
            }
        }

        /// <summary>
        /// The view is assigned before UpdateLoc so that the Position setter can forward the start
        /// position. Level starts at 1, satiety at 100 of 100, gold at 0, and HpData at its default
        /// value. UpdateLoc is virtual and runs before _status is created and before any subclass
        /// constructor body.
        /// </summary>
        public CharacterBase(Loc loc, Dir dir, SSCharacter ssCharacter)
        {
            ActCount = 0;
            Loc = loc;
            _ssCharacter = ssCharacter;
            AddDisposable(_ssCharacter);
            Level = new ReactiveProperty<int>(1);
            HpData = new ReactiveProperty<HpData>();
            SatietyData = new ReactiveProperty<SatietyData>(new SatietyData(100, 100));
            Gold = new ReactiveProperty<int>(0);
            Dir = dir;
            UpdateLoc(loc);
            _status = new Status();
            // Every add and remove reported by the Status collection reaches OnStatusAdded or
            // OnStatusRemoved only through these two subscriptions, which Dispose tears down.
            AddDisposable(_status.ObserveAdd().Subscribe(e => OnStatusAdded(e.Key)));
            AddDisposable(_status.ObserveRemove().Subscribe(e => OnStatusRemoved(e.Key)));
        }

        public abstract int[] GetAbilityValues(AbilityType abilityTYpe);

        public void Dispose()
        {
            _disposable.Dispose();
        }

        protected void AddDisposable(IDisposable item)
        {
            Assert.IsFalse(_disposable.IsDisposed);
            _disposable.Add(item);
        }

        /// <summary>
        /// Wraps destruction of the GameObject so that disposing the character destroys it too.
        /// </summary>
        protected void AddDisposable(GameObject gameObject)
        {
            AddDisposable(Disposable.Create(() => GameObject.Destroy(gameObject)));
        }

        public void ActivateStatusIcon()
        {
            _ssCharacter.ActivateStatusIcon();
        }
        public void DeactivateStatusIcon()
        {
            _ssCharacter.DeactivateStatusIcon();
        }

        public void SetAlpha(float a)
        {
            _ssCharacter.SetAlpha(a);
        }

        /// <summary>
        /// No-op here; subclasses that gain experience override it.
        /// </summary>
        public virtual void ObtainExp(int exp, int incLevel, float expGauge, int attackBaseValue, WelneLio.Randoms.RandomBase random) {}

        public Loc Front()
        {
            return Loc.Forward(Dir);
        }

        /// <summary>
        /// A negative heal lowers HP, but the clamp keeps the result within 0..MaxHp: Hp 8, MaxHp
        /// 10, heal 5 gives 10.
        /// </summary>
        public void HealHp(int heal)
        {
            var hp = Utils.Clamp(Hp + heal, 0, MaxHp);
            HpData.Value = new HpData(hp, MaxHp);
        }

        /// <summary>
        /// Returns whether Power was below MaxPower, then refills it either way.
        /// </summary>
        public bool RecoverPower()
        {
            var recovered = Power < MaxPower;
            Power = MaxPower;
            return recovered;
        }

        public void HealPower(int value)
        {
            // Negative values are treated as zero and the sum is capped: Power 7, MaxPower 8,
            // value 3 gives 8.
            Power = Math.Min(Power + Math.Max(0, value), MaxPower);
        }

        public virtual void IncreaseMaxPower(int delta)
        {
            // Only raises the cap; negative deltas are ignored and current Power is left as is.
            MaxPower += Math.Max(0, delta);
        }

        public void IncreaseSatiety(int value)
        {
            // The sum goes to SatietyData as is; this method neither caps it at MaxSatiety nor
            // floors it at zero.
            SatietyData.Value = new SatietyData(Satiety + value, MaxSatiety);
        }

        public void DecreaseSatiety(int value)
        {
            // Zero or negative values change nothing; otherwise satiety is floored at 0.
            if (value > 0) SatietyData.Value = new SatietyData(Math.Max(0, Satiety - value), MaxSatiety);
        }

        public void IncreaseMaxSatiety(int delta)
        {
            // Current satiety is kept even if the new maximum is lower.
            SatietyData.Value = new SatietyData(Satiety, MaxSatiety + delta);
        }

        public void HalveHp()
        {
            // Integer halving that never goes below 1: 7 becomes 3, and 1 stays 1.
            HpData.Value = new HpData(Math.Max(1, Hp / 2), MaxHp);
        }

        /// <summary>
        /// Floors HP at 0. The cause and random source are not used here and exist for overrides.
        /// </summary>
        public virtual void DamageHp(int damage, DamageCause cause, WelneLio.Randoms.RandomBase random)
        {
            var hp = Math.Max(0, Hp - damage);
            HpData.Value = new HpData(hp, MaxHp);
        }

        public void DamagePower(int value)
        {
            // Power stays between 1 and MaxPower: Power 3 damaged by 5 becomes 1, and a negative
            // value raises Power up to the cap.
            Power = Utils.Clamp(Power - value, 1, MaxPower);
        }
        
        /// <summary>
        /// Moves both the logical cell and the drawn position, which the Position setter forwards
        /// to the view.
        /// </summary>
        public virtual void UpdateLoc(Loc loc)
        {
            Loc = loc;
            Position = loc.ToPosition();
        }
        
        /// <summary>
        /// A quad character matches any of its cells; others match only Loc.
        /// </summary>
        public bool IsOccupy(Loc loc)
        {
            if (!IsQuad)
                return Loc == loc;

            var quad = Loc.Quad();
            foreach (var l in quad)
                if (l == loc)
                    return true;
            return false;
        }

        /// <summary>
        /// True when any occupied cell is a neighbor of loc according to Loc.IsNeighbor.
        /// </summary>
        public bool IsNeighbor(Loc loc)
        {
            if (!IsQuad)
                return Loc.IsNeighbor(loc);

            foreach (var l in Locs)
                if (l.IsNeighbor(loc))
                    return true;
            return false;
        }

        public virtual void ChangeStrategy(StrategyType strategyType) {}

        public void TurnAround(CharacterBase character)
        {
            UpdateDir(Toward(character));
        }

        /// <summary>
        /// Quad facing quad: for each own cell, finds the nearest target cell and keeps the
        /// direction with the smallest squared distance, so ties keep the earlier cell. Down is
        /// returned only if no cell is checked. Quad facing a single cell uses the Loc overload. A
        /// single cell facing a quad takes the quad's direction toward this character and reverses
        /// it.
        /// </summary>
        public Dir Toward(CharacterBase targetCharacter)
        {
            if (IsQuad) {
                if (targetCharacter.IsQuad) {
                    // this.Quad()のいずれのLocからもtargetCharacterのいずれのLocまでの距離が遠い
                    // それ距離が近い方向を向くことにする
                    var nearest = Dir.Down;
                    var min = int.MaxValue;
                    var tlocs = targetCharacter.Locs;
                    foreach (var loc in Locs) {
                        var nearestLoc = loc.NearestLoc(tlocs);
                        var distance = nearestLoc.SquareDistance(loc);
                        if (min > distance) {
                            min = distance;
                            nearest = loc.Toward(nearestLoc);
                        }
                    }
                    return nearest;
                } else {
                    return Toward(targetCharacter.Loc);
                }
            } else {
                // targetCharacterがquadだとした場合、相対的なダメージ方向が分からなくなるのでDirそのものを利用する
                if (targetCharacter.IsQuad) return targetCharacter.Toward(this).Opposite();
                return Loc.Toward(targetCharacter.Loc);
            }
        }

        /// <summary>
        /// For a quad, picks the own cell nearest the target and measures the direction from that
        /// cell.
        /// </summary>
        public Dir Toward(Loc targetLoc)
        {
            if (IsQuad) {
                var loc = targetLoc.NearestLoc(Loc.Quad());
                return loc.Toward(targetLoc);
            } else {
                return Loc.Toward(targetLoc);
            }
        }
        
        public virtual bool HasAbility(AbilityType abilityType)
        {
            return false;
        }

        /// <summary>
        /// A null sum becomes defaultValue; any non-null sum, even zero, is returned as is.
        /// </summary>
        public int GetAbilitySumValueOrDefault(AbilityType abilityType, int defaultValue = 0)
        {
            var value = GetAbilitySumValue(abilityType);
            return value != null ? value.GetValueOrDefault() : defaultValue;
        }

        public abstract int? GetAbilitySumValue(AbilityType abilityType);
        public abstract float? GetAbilityProductValue(AbilityType abilityType, Func<int,float> selector);

        public virtual bool HasItem(SkillType skillType, bool onlyIdentified)
        {
            return false;
        }

        public virtual bool HasItem(SkillType skillType, bool onlyIdentified, out DungeonItem dungeonItem)
        {
            dungeonItem = null;
            return false;
        }

        public abstract void OnTurnStart();

        public bool Guard(AbilityType guardAbility, WelneLio.Randoms.RandomBase random)
        {
            return DrawGuardProbability(guardAbility, random);
        }

        /// <summary>
        /// If GetAbilitySumValue returns null the guard fails without drawing from random;
        /// otherwise Utils.IsFire decides using the value.
        /// </summary>
        protected bool DrawGuardProbability(AbilityType guardAbility, WelneLio.Randoms.RandomBase random)
        {
            var value = GetAbilitySumValue(guardAbility);
            return value != null && Utils.IsFire(value.Value, random);
        }

        // ステータス異常の「完全耐性」と「ダメージ軽減」はこの計算をしない
        // 「ダメージ軽減」は、累積的にダメージが軽減されるよう被ダメージ計算で乗算で計算する
        // 「完全耐性」は、防御確率値100で防ぐという計算方法がそもそも不適切
        public bool DrawStatusAilmentGuardProbability(StatusType statusType, WelneLio.Randoms.RandomBase random)
        {
            // Statuses with no guard ability type return false without a draw.
            var guardAbilityType = statusType.ToGuardAbilityType();
            return guardAbilityType != null && DrawGuardProbability(guardAbilityType.Value, random);
        }

        public bool ApplyStatus(StatusType statusType)
        {
            // Uses Status.MaximumEffectiveTurns as the duration.
            return ApplyStatus(statusType, new StatusParams(Status.MaximumEffectiveTurns));
        }

        /// <summary>
        /// Virtual so that subclasses can add checks; ForceApplyStatus calls _status.Apply directly
        /// and so skips any such override.
        /// </summary>
        public virtual bool ApplyStatus(StatusType statusType, StatusParams statusParams)
        {
            return _status.Apply(statusType, statusParams);
        }

        // 武器印(一時行動不能)の状態異常の例外付与をするための特別メソッド
        // 異常度や効果確率を操作しないので透明性(副作用)が高い
        public bool ForceApplyStatus(StatusType statusType, int turns = Status.MaximumEffectiveTurns)
        {
            return _status.Apply(statusType, new StatusParams(turns));
        }

        /// <summary>
        /// Rebuilds statuses from data made by ToStatusInterruptionData; doubleSpeedStep is not
        /// used at this level.
        /// </summary>
        public virtual void RestoreStatus(int[] interruptionData, int? doubleSpeedStep)
        {
            _status.Restore(interruptionData);
        }

        public bool RemoveStatus(StatusType statusType)
        {
            return _status.Remove(statusType);
        }

        // 終わらせて良い状態異常をすべて終わらせる
        public void RemoveStatusAll()
        {
            _status.RemoveAll();
        }

        public void RemoveStatusAll(params StatusType[] exclusions)
        {
            _status.RemoveAll(exclusions);
        }

        public void ClearStatus()
        {
            _status.Clear();
        }

        public void ClearPermanentStatusFlags()
        {
            _status.ClearPermanentFlags();
        }

        protected int[] ToStatusInterruptionData()
        {
            return _status.ToInterruptionData();
        }

        public bool CanOverwriteStatus(StatusType statusType, StatusParams statusParams)
        {
            return _status.CanOverwrite(statusType, statusParams);
        }

        /// <summary>
        /// Scales a non-null damage by AdversityDamageFactor and truncates: damage 7 with factor
        /// 0.5 gives 3. A null damage stays null, and no minimum is applied here.
        /// </summary>
        public int? CalcPoisonDamage()
        {
            var damage = _status.CalcPoisonDamage(MaxHp);
            // peekmonsterとの関係で、マイナスにはならないようにしていたが
            // ここまでClampされてしまうと盗賊M得意の状態異常ガードの効果量が見えなくなってしまう
            // (最終的にHP1以上にならないよう処理されてしまう)
            // 全ての呼び出し箇所の利用用途を精査するのが筋ではあるものの最小の切り分けとして
            // このメソッドでの最小HPのClampをやめる
            if (damage != null) {
                var factor = AdversityDamageFactor;
                if (factor != null) return (int)(damage.Value * factor.Value);
            }
            return damage;
        }

        public void UpdateDir(Dir dir)
        {
            Dir = dir;
        }

        public bool IsStatusSleepFamily()
        {
            return IsStatusAny(StatusType.Sleep, StatusType.DeepSleep, StatusType.Nemurigas);
        }

        /// <summary>
        /// Each removal that succeeds raises OnStatusRemoved, which plays the walk animation.
        /// </summary>
        public void RemoveStatusSleepFamily()
        {
            RemoveStatus(StatusType.Sleep);
            RemoveStatus(StatusType.DeepSleep);
            RemoveStatus(StatusType.Nemurigas);
        }

        public bool IsStatus(StatusType st)
        {
            return _status.Contains(st);
        }

        public bool IsStatusAny(StatusType st1, StatusType st2)
        {
            return IsStatus(st1) || IsStatus(st2);
        }

        public bool IsStatusAny(StatusType st1, StatusType st2, StatusType st3)
        {
            return IsStatus(st1) || IsStatus(st2) || IsStatus(st3);
        }

        public void SetStolenItem(DungeonItem stolenItem)
        {
            StolenItem = stolenItem;
        }

        public float CalcDamageReductionFactorByAbility(AbilityType abilityType)
        {
            // 被ダメージを複数の要素でReductionする場合、Reductionは累積的であることが期待されるので
            // 同じAbilityTypeを複数所持してた場合にそれが複数となるため、乗算で計算をしています。
            // (1.0 - value1*0.01)*(1.0 - value2*0.01)*... つまり、(100 - value1)*(100 - value2)*...
            return GetAbilityProductValue(abilityType, v => v / 100f) ?? 1.0f;
        }
        
        public virtual bool ExistsLosableItem()
        {
            return false;
        }
        
        public virtual DungeonItem TakeAwayRandomStealableItem(WelneLio.Randoms.RandomBase random)
        {
            Assert.IsTrue(ExistsLosableItem());
            return null;
        }
        
        public virtual DungeonItem[] Trip(int n, WelneLio.Randoms.RandomBase random)
        {
            return Stubs.Empty<DungeonItem>();
        }
        
        public virtual void OnTurnEnd(int turnCount, bool isElapseTurn, WelneLio.Randoms.RandomBase random)
        {
            if (isElapseTurn) _status.ElapseTurn();
        }
        
        /// <summary>
        /// Keeps the view's status display in step, then reacts by type. Sleep types play the sleep
        /// pose. Speedup grants two actions and walks only when not asleep so the sleep pose is not
        /// replaced. Slow leaves no actions this turn.
        /// </summary>
        public virtual void OnStatusAdded(StatusType statusType)
        {
            _ssCharacter.OnStatusAdded(statusType);
            switch (statusType)
            {
                case StatusType.Sleep:
                case StatusType.DeepSleep:
                case StatusType.Nemurigas:
                    // Only non-player characters are turned to face down when they fall asleep;
                    // the player keeps its facing.
                    if (!(this is Player)) UpdateDir(Dir.Down);
                    PlaySleep();
                    break;
                case StatusType.Speedup:
                    ActCount = 2;
                    if (!IsStatusSleepFamily()) PlayWalk();
                    break;
                case StatusType.Slow:
                    ActCount = 0;
                    break;
            }
        }
        
        /// <summary>
        /// Ending a sleep type returns to walking in the current Dir. Ending Speedup lowers a full
        /// count of 2 to 1 and leaves lower counts as they are.
        /// </summary>
        public virtual void OnStatusRemoved(StatusType statusType)
        {
            _ssCharacter.OnStatusRemoved(statusType);
            switch (statusType)
            {
                case StatusType.Sleep:
                case StatusType.DeepSleep:
                case StatusType.Nemurigas:
                    PlayWalk();
                    break;
                case StatusType.Speedup:
                    if (ActCount == 2) ActCount = 1;
                    if (!IsStatusSleepFamily()) PlayWalk();
                    break;
                case StatusType.Slow:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Assigns HP 0 through a new HpData so that HP observers see the death, then hides the
        /// view.
        /// </summary>
        public virtual void OnDied(DeathCauseType deathCauseType, bool isItemDropPromised, MainSystem sys)
        {
            HpData.Value = new HpData(0, MaxHp);
            Visible = false;
        }
        
        public Transform GetBody()
        {
            return _ssCharacter.GetBody();
        }
        
        public void SyncShadowPosition(Vector3 position)
        {
            _ssCharacter.SyncShadowPosition(position);
        }
        
        public void StopAnimation()
        {
            _ssCharacter.StopAnimation();
        }
        
        public int AnimationFrameNoNow {get{ return _ssCharacter.FrameNoNow; }}
        
        // 必要なところでのみ利用する
        public void PlayWalk()
        {
            _ssCharacter.PlayWalk(Dir, WalkingMotionSpeed, false);
        }
        
        public void PlayWalk(Dir dir, bool dontRestoreEquipment=false)
        {
            UpdateDir(dir);
            _ssCharacter.PlayWalk(dir, WalkingMotionSpeed, dontRestoreEquipment);
        }
 
        /// <summary>
        /// Updates Dir but uses the given speed in place of WalkingMotionSpeed.
        /// </summary>
        public void PlayWalkWithSpeed(Dir dir, float speed)
        {
            UpdateDir(dir);
            _ssCharacter.PlayWalk(dir, speed, false);
        }
       
        public void PlayStepping(Dir dir)
        {
            UpdateDir(dir);
            _ssCharacter.PlayStepping(dir);
        }
 
        public void PlayAttack()
        {
            _ssCharacter.PlayAttack(Dir);
        }
        
        public void PlaySlashAttack()
        {
            _ssCharacter.PlaySlashAttack(Dir);
        }

        public void PlayAttack(Dir dir)
        {
            UpdateDir(dir);
            _ssCharacter.PlayAttack(dir);
        }
        
        public void PlaySkill(Dir dir)
        {
            UpdateDir(dir);
            _ssCharacter.PlaySkill(dir);
        }
        
        /// <summary>
        /// Dir is always updated, but a sleeping character plays the damage motion facing down.
        /// </summary>
        public void PlayDamage(Dir dir)
        {
            UpdateDir(dir);
            var downDir = IsStatusAny(StatusType.Sleep, StatusType.Nemurigas, StatusType.DeepSleep) ? Dir.Down : dir;
            _ssCharacter.PlayDamage(downDir);
        }
        
        public void PlayEat()
        {
            _ssCharacter.PlayEat();
        }
        
        public void PlayDrink()
        {
            _ssCharacter.PlayDrink();
        }
        
        public void HideWeapon()
        {
            _ssCharacter.HideWeapon();
        }
        
        public void PlayRead()
        {
            _ssCharacter.PlayRead();
        }
        
        public void PlayWand(Dir dir)
        {
            UpdateDir(dir);
            _ssCharacter.PlayWand(dir);
        }
        
        public void PlayThrow(Dir dir)
        {
            UpdateDir(dir);
            _ssCharacter.PlayThrow(dir);
        }
        
        public void PlaySleep()
        {
            _ssCharacter.PlaySleep();
        }
        
        public void PlayJoy0()
        {
            _ssCharacter.PlayJoy0();
        }
        
        public void PlayJoy1()
        {
            _ssCharacter.PlayJoy1();
        }
        
        public void PlayExit()
        {
            _ssCharacter.PlayExit(true);
        }

        public void PlayShoot(Dir dir, int arrowImageId)
        {
            UpdateDir(dir);
            _ssCharacter.PlayShoot(dir, arrowImageId);
        }

        public void PlayTrip()
        {
            _ssCharacter.PlayTrip();
        }

        public void FreezeFalldownLast()
        {
            _ssCharacter.FreezeFalldownLast();
        }
        
        public bool IsAnimationRunning()
        {
            return _ssCharacter.IsAnimarionRunning;
        }
        
        public IEnumerator WaitAttackAnimation()
        {
            return View.WaitAttackAnimation();
        }
        
        public IEnumerator WaitAnimation(int frameCount=-1)
        {
            return View.WaitAnimation(frameCount);
        }
        
        /// <summary>
        /// Waits for the running animation, up to the given frame when one is passed, then returns
        /// to walking.
        /// </summary>
        public IEnumerator RestoreWalkAnimation(int toWaitFrameNo = -1)
        {
            yield return WaitAnimation(toWaitFrameNo);
            PlayWalk();
        }
        
        /// <summary>
        /// Returns at once if the view is already walking; otherwise waits for the current
        /// animation to finish first.
        /// </summary>
        public IEnumerator PlaybackWalkIfNot()
        {
            if (View.IsWalking)
                yield break;
            yield return WaitAnimation();
            PlayWalk();
        }

        /// <summary>
        /// The drawn position is moved to pos only after the attack animation ends, then the walk
        /// resumes facing dir.
        /// </summary>
        public IEnumerator ActionAttack(Dir dir, Vector3 pos)
        {
            PlayAttack(dir);
            yield return WaitAnimation();
            Position = pos;
            PlayWalk(dir);
        }
        
        public IEnumerator ActionSkill(Dir dir)
        {
            PlaySkill(dir);
            yield return WaitAnimation();
            PlayWalk(dir);
        }

        /// <summary>
        /// A character that is still asleep after the skill goes back to the sleep pose instead of
        /// walking.
        /// </summary>
        public IEnumerator ActionReflectionSkill(Dir dir)
        {
            PlaySkill(dir);
            yield return WaitAnimation();
            if (IsStatusSleepFamily()) PlaySleep();
            else PlayWalk(dir);
        }
        
        public IEnumerator ActionDamage(Dir dir, bool isWakeUpDeepSleep)
        {
            return ActionDamage(dir, dir, isWakeUpDeepSleep);
        }
        
        /// <summary>
        /// Sleep and Nemurigas are always removed, DeepSleep only when isWakeUpDeepSleep is set.
        /// Their removal plays the walk, which PlayDamage then replaces. Afterwards a player, or
        /// any character with HP left, goes back to sleep if still in DeepSleep or walks in
        /// walkDir; a non-player at 0 HP stays on the damage pose.
        /// </summary>
        public IEnumerator ActionDamage(Dir damageDir, Dir walkDir, bool isWakeUpDeepSleep)
        {
            RemoveStatus(StatusType.Sleep);
            RemoveStatus(StatusType.Nemurigas);
            if (isWakeUpDeepSleep) RemoveStatus(StatusType.DeepSleep);
            PlayDamage(damageDir);
            yield return WaitAnimation();
            if (this is Player || Hp > 0)
            {
                if (IsStatus(StatusType.DeepSleep))
                    PlaySleep();
                else
                    PlayWalk(walkDir);
            }
        }
        
        /// <summary>
        /// Uses the current Dir for both the damage and the walk direction.
        /// </summary>
        public IEnumerator ActionDamageWithPopup(int damage, bool isCritical, bool isWakeUpDeepSleep, MainSystem sys)
        {
            return ActionDamageWithPopup(damage, isCritical, isWakeUpDeepSleep, Dir, Dir, sys);
        }
        
        public IEnumerator ActionDamageWithPopup(int damage, bool isCritical, bool isWakeUpDeepSleep, Dir damageDir, Dir walkDir, MainSystem sys)
        {
            // The popup is started as its own coroutine on sys, so it runs alongside the damage
            // animation instead of delaying it.
            sys.StartCoroutine(EffectAnim.PopupDamageValue(this, damage, isCritical, sys));
            yield return ActionDamage(damageDir, walkDir, isWakeUpDeepSleep);
        }
        
        public IEnumerator ActionEat(Dir dir)
        {
            PlayEat();
            yield return WaitAnimation();
            PlayWalk(dir);
            // Adds a fixed 0.3-second pause after returning to the walk pose.
            yield return new WaitForSeconds(0.3f);
        }
        
        /// <summary>
        /// Hides the weapon before walking; dontRestoreEquipment is passed on to the view's walk
        /// call.
        /// </summary>
        public IEnumerator ActionDrink(Dir dir, bool dontRestoreEquipment)
        {
            PlayDrink();
            yield return WaitAnimation();
            HideWeapon();
            PlayWalk(dir, dontRestoreEquipment);
        }
        
        public IEnumerator ActionRead(Dir dir)
        {
            PlayRead();
            yield return WaitAnimation();
            PlayWalk(dir);
        }

        /// <summary>
        /// Plays two death phases, holds the second for 2 seconds, then calls finishedCallback,
        /// which must not be null.
        /// </summary>
        public IEnumerator ActionDie(Action finishedCallback)
        {
            _ssCharacter.PlayDie0();
            yield return WaitAnimation();
            _ssCharacter.PlayDie1();
            yield return new WaitForSeconds(2);
            finishedCallback();
        }
        
        public IEnumerator ActionSummon()
        {
            _ssCharacter.PlaySummon0();
            yield return WaitAnimation();
            _ssCharacter.PlaySummon1();
        }
        
        /// <summary>
        /// After the joy animation, waits another half second before walking in the current Dir.
        /// </summary>
        public IEnumerator ActionLevelUp()
        {
            PlayJoy1();
            yield return WaitAnimation();
            yield return new WaitForSeconds(0.5f);
            PlayWalk(Dir);
        }

        public IEnumerator ActionTrip()
        {
            PlayTrip();
            yield return WaitAnimation();
            PlayWalk(Dir);
        }

        // 主人公からの攻撃などで何もせずに一瞬のけぞりだけを見る場合に利用する
        // Restore後の状態を見るよりも簡易な処理だけで一度完結した表現になる
        public IEnumerator PlayOneShotDamage(Dir dir)
        {
            // Unlike ActionDamage, leaves DeepSleep alone and does not return to any pose
            // afterwards.
            RemoveStatus(StatusType.Sleep);
            RemoveStatus(StatusType.Nemurigas);
            PlayDamage(dir);
            yield return WaitAnimation();
        }

        // 主人公からの攻撃などで何もせずに一瞬のアタックだけを見る場合に利用する
        public IEnumerator PlayOneShotAttack()
        {
            PlayAttack();
            yield return WaitAnimation();
        }
        
        public IEnumerator PlayOneShotSkill(Dir dir)
        {
            PlaySkill(dir);
            yield return WaitAnimation();
        }
        
        public IEnumerator PlayOneShotJoy0()
        {
            PlayJoy0();
            yield return WaitAnimation();
        }
        
        public IEnumerator PlayOneShotExit()
        {
            PlayExit();
            yield return WaitAnimation();
        }
        
        // キャラクターが踏み止まる姿勢
        public IEnumerator PlayOneShotKamae()
        {
            _ssCharacter.PlayKamae(Dir);
            yield return WaitAnimation();
        }

        /// <summary>
        /// Returns null when the status is absent, which the Adversity properties rely on.
        /// </summary>
        public StatusOne TryGetStatusOne(StatusType statusType)
        {
            return _status.TryGetStatusOne(statusType);
        }

        public int? TryGetStatusElapsedTurns(StatusType statusType)
        {
            return _status.TryGetStatusElapsedTurns(statusType);
        }

        public int? TryGetStatusRemainingTurns(StatusType statusType)
        {
            return _status.TryGetStatusRemainingTurns(statusType);
        }

        public void BringToFront()
        {
            View.BringToFront();
        }

        public void SetPositionZ(float z)
        {
            View.SetPositionZ(z);
        }

        public IEnumerator Morph()
        {
            return View.Morph();
        }
        
        public IEnumerator Fade(float duration, Color color, float fromAlpha=0.0f, float toAlpha=1.0f)
        {
            return View.Fade(duration, color, fromAlpha, toAlpha);
        }

        public IEnumerator FadeEase(EaseType easeType, float duration, Color color, float fromAlpha=0.0f, float toAlpha=1.0f)
        {
            return View.FadeEase(easeType, duration, color, fromAlpha, toAlpha);
        }

        public void SetMorphSleed(float speed)
        {
            View.SetMorphSpeed(speed);
        }

        /// <summary>
        /// Always fades from alpha 0 to 1 over the given duration.
        /// </summary>
        public IEnumerator FadeWhite(float duration)
        {
            return View.FadeWhite(duration, 0.0f, 1.0f);
        }
        
        public void ReleaseColorBlendOverwrite()
        {
            View.ReleaseColorBlendOverwrite();
        }
        
        public IEnumerator EffectExit(MainSystem sys)
        {
            return View.EffectExit(sys);
        }

        public IEnumerator EffectRevive(MainSystem sys)
        {
            return View.EffectRevive(sys);
        }
    }
}
