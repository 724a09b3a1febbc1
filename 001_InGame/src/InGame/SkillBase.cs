/*
 * Common base for skills. It holds the Skill definition and owner, and exposes the skill's numeric
 * values with safe defaults. It provides do-nothing coroutine entry points for use, hit, enemy
 * apply and side effects, which subclasses override. The shared damage pipeline scales raw damage
 * by attribute reductions, caps it for metal bodies and scales it by a Player's adversity factor.
 * It then turns the target, logs and applies the damage. There are also message helpers and a
 * steal roll.
 */
using WelneLio.Audio;
using WelneLio.Randoms;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using System;
using System.Collections;
using System.Linq;

namespace InGame {
  public abstract class SkillBase {
    Skill _skill;

    /// <summary>
    /// Forces min to at least 0 and max to at least min. For example, (-3, -5) becomes (0, 0) and
    /// (5, 2) becomes (5, 5) before the random pick.
    /// </summary>
    protected static int RandomRangeDamage(int minDamage, int maxDamage, RandomBase random) {
      var min = Math.Max(0, minDamage);
      var max = Math.Max(min, maxDamage);
      return Utils.RandomRange(min, max, random);
    }

    /// <summary>
    /// With no Skill, the id is None.
    /// </summary>
    public SkillType SkillId => _skill == null ? SkillType.None : _skill.Id;
    public SkillOwner Owner { get; private set; }

    /// <summary>
    /// Value1 to Value4 read Values by index and return 0 past its end. For example, Values {10}
    /// gives Value1 10 and Value2 0.
    /// </summary>
    public int Value1 { get { return GetValue(0); } }
    public int Value2 { get { return GetValue(1); } }
    public int Value3 { get { return GetValue(2); } }
    public int Value4 { get { return GetValue(3); } }

    /// <summary>
    /// A missing Skill or a null value array yields an empty array, so GetValue never indexes null.
    /// </summary>
    public int[] Values {
      get {
        if (_skill != null && _skill.Values != null) {
          return _skill.Values;
        }
        else {
          return Stubs.Empty<int>();
        }
      }
    }

    /// <summary>
    /// Flags read by the damage pipeline; Fire, Thunder and Ice choose reductions, and
    /// MetalBodyDefenseBreak lifts the metal body cap.
    /// </summary>
    protected virtual SkillDamageAttribute DamageAttributes => SkillDamageAttribute.None;

    public virtual bool IsMoveNextFloorRequested => false;

    public virtual bool IsEscape => false;
    public virtual SkillEscapeDungeonType EscapeType => SkillEscapeDungeonType.Normal;

    public virtual bool ShouldDisplayWandHitEffect => true;

    protected SkillBase(Skill skill, SkillOwner skillOwner) {
      _skill = skill;
      Owner = skillOwner;
    }

    private int GetValue(int index, int defaultValue = 0) {
      var values = Values;
      return index < values.Length ? values[index] : defaultValue;
    }

    public virtual SkillExecuteType SkillExecuteType => SkillExecuteType.Normal;

    // 付加スキルなら true
    public virtual bool IsAdditional => false;

    // 単体で使ったとき
    public virtual IEnumerator Use(CharacterBase sender, MainSystem sys) {
      yield break;
    }

    // 単体で所持アイテムから選択して使ったとき
    public virtual IEnumerator Use(CharacterBase sender, DungeonItem targetItem, MainSystem sys) {
      yield break;
    }

    // 誰かに当たったとき
    public virtual IEnumerator Hit(CharacterBase sender, CharacterBase target, MainSystem sys) {
      yield break;
    }

    // 壁に当たったとき
    public virtual IEnumerator Hit(CharacterBase sender, Loc target, MainSystem sys) {
      yield break;
    }

    /// <summary>
    /// Entry point used when an enemy applies the skill to a target.
    /// </summary>
    public virtual IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys) {
      yield break;
    }

    #region SideEffect

    public virtual bool IsSideEffect => false;

    public virtual IEnumerator PlaySideEffect(CharacterBase target, MainSystem sys) { yield break; }

    public virtual bool NeedsApplySideEffect(CharacterBase target, RandomBase random) { return false; }

    public virtual IEnumerator ApplySideEffect(CharacterBase target, MainSystem sys) {
      yield break;
    }

    #endregion

    #region Check

    public virtual bool IsEffective(CharacterBase target) {
      return true;
    }

    public virtual bool IsValidApply(Player player, Loc playerNextLoc) {
      return true;
    }

    #endregion

    #region Damage

    /// <summary>
    /// Multiplies one ability factor per set flag, so combined attributes compound. Fire at 0.5 and
    /// Ice at 0.5 give 0.25; no flags give 1.
    /// </summary>
    float CalcAbilityReductionFactor(CharacterBase target, SkillDamageAttribute damageAttributes) {
      float factor = 1f;

      if (damageAttributes.HasFlag(SkillDamageAttribute.Fire)) {
        factor *= target.CalcDamageReductionFactorByAbility(AbilityType.FireDamageAdjustment);
      }
      if (damageAttributes.HasFlag(SkillDamageAttribute.Thunder)) {
        factor *= target.CalcDamageReductionFactorByAbility(AbilityType.ThunderDamageAdjustment);
      }
      if (damageAttributes.HasFlag(SkillDamageAttribute.Ice)) {
        factor *= target.CalcDamageReductionFactorByAbility(AbilityType.IceDamageAdjustment);
      }

      return factor;
    }


    IEnumerator DamageInternal(
      CharacterBase target,
      int damage,
      CharacterBase sender,
      MainSystem sys,
      bool isShowLogMessage = true) {

      // The order matters: attribute reduction first, then the metal body cap, then the Player
      // adversity factor. The logged number is the final one.
      float abilityReductionFactor = CalcAbilityReductionFactor(target, DamageAttributes);

      if (abilityReductionFactor != 1f) {
        // The product is truncated toward zero and floored at 0: 30 damage at 0.5 becomes 15.
        damage = Math.Max(0, (int)(damage * abilityReductionFactor));
      }

      if (Utils.IsMetalBody(target) && (!DamageAttributes.HasFlag(SkillDamageAttribute.MetalBodyDefenseBreak))) {
        // A metal body takes at most 1 damage (0 stays 0), unless the skill carries
        // MetalBodyDefenseBreak.
        damage = Math.Min(1, damage);
      }

      var player = target as Player;
      if (player != null) {
        var adversityDamageFactor = target.AdversityDamageFactor;
        if (adversityDamageFactor != null) {
          // Applies only to a Player with a factor set; the result is truncated, so 15 at 1.5
          // becomes 22.
          damage = (int)(damage * adversityDamageFactor.Value);
        }
      }

      Utils.TurnAroundTargetIfNeeded(target, sender, sys);

      // The log shows the computed amount before the damage proc runs.
      if (isShowLogMessage) {
        sys.Msg.Damage(target, damage);
      }

      yield return Proc.DamageBySkill(sender, target, damage, Owner, sys);
    }

    protected IEnumerator DamageFixed(
      CharacterBase target,
      int damage,
      CharacterBase sender,
      MainSystem sys,
      bool isShowLogMessage = true) {
      // Returns the pipeline coroutine unstarted; the caller must yield it for any damage to
      // happen.
      return DamageInternal(target, damage, sender, sys, isShowLogMessage);
    }
    #endregion

    #region Messages

    protected IEnumerator EffectPopupResist(CharacterBase target, MainSystem sys, bool isShowLogMessage = true) {
      return Proc.EffectPopupResist(target, sys, isShowLogMessage);
    }

    protected IEnumerator LogNotWorking(MainSystem sys) {
      return sys.MessageWithWait(TermDefinition.DungeonPage.Skill_NotWorking);
    }

    protected IEnumerator LogNothingHappened(MainSystem sys) {
      return sys.MessageWithWait(TermDefinition.DungeonPage.NothingHappened);
    }

    protected IEnumerator LogAlreadyInStatus(StatusType statusType, MainSystem sys) {
      return sys.MessageFormatWithWait(
        TermDefinition.DungeonPage.Skill_AlreadyInStatus,
        MessageManager.MessageStatus(statusType)
      );
    }

    protected IEnumerator LogApplyStatus(CharacterBase target, StatusType statusType, MainSystem sys) {
      return sys.MessageFormatWithWait(
        TermDefinition.DungeonPage.ApplyStatusFormat,
        target.Name,
        MessageManager.MessageStatus(statusType)
      );
    }
    #endregion

    #region Proc
    /// <summary>
    /// Checks run in order: full baggage first, with no roll; then the probability roll; only on
    /// success is an item taken from the enemy. Only a Success result carries an item.
    /// </summary>
    protected static PlayerStealResult Steal(Player player, Enemy target, int stealSuccessProbability, MainSystem sys) {
      if (player.BaggageIsFull) {
        return new PlayerStealResult(StealResultType.BaggageFull, null);
      }

      // ステールするかどうか
      if (!sys.IsFire(stealSuccessProbability)) {
        return new PlayerStealResult(StealResultType.Failure, null);
      }


      // ステール対象
      DungeonItem stealTargetItem = target.TakeAwayStealableItem(sys);
      if (stealTargetItem == null) {
        return new PlayerStealResult(StealResultType.NoItem, null);
      }

      return new PlayerStealResult(StealResultType.Success, stealTargetItem);
    }
    #endregion
  }
}
