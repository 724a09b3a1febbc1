/*
 * Holds one enemy kind's data as read from the master file. Every member has a private setter
 * except EnemyDropCrystal.ItemMaster, which MasterRepository.Join fills after loading; the other
 * values stay as the data gave them. The derived members SkillId and IsDropCrystal give callers
 * answers that never need a null check on Skill or DropCrystal.
 */
using System.Collections.Generic;

namespace BrateVo.DotRike
{
    /// <summary>
    /// An enemy kind: its stats, how it moves and fights (strategy, attack motion, skill) and
    /// what it leaves behind. Probabilities named "per-myriad" are out of 10000, others out of 100.
    /// </summary>
    public class EnemyMaster
    {
        public int Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public EnemyType Type { get; private set; }

        public int ImageId { get; private set; }

        public int Hp { get; private set; }

        public int Atk { get; private set; }

        public int Def { get; private set; }

        public int Exp { get; private set; }

        public bool IsBoss { get; private set; }

        public bool IsQuad { get; private set; }

        public bool CanMoveWater { get; private set; }

        public EnemyAttackMotionType AttackMotionId { get; private set; }

        public StrategyType StrategyId { get; private set; }

        public int StrategyValue1 { get; private set; }

        public int StrategyValue2 { get; private set; }

        public int[] StrategyRestValues { get; private set; }

        /// <summary>
        /// May be null for an enemy without a skill; use SkillId when only the kind is needed.
        /// </summary>
        public Skill Skill { get; private set; }

        /// <summary>
        /// Maps a missing skill to SkillType.None, so a comparison such as SkillId ==
        /// SkillType.None needs no null check.
        /// </summary>
        public SkillType SkillId => Skill == null ? SkillType.None : Skill.Id;

        public SkillConditionType SkillConditionType { get; private set; }

        public int SkillConditionValue { get; private set; }

        public int SkillInvokeProbability { get; private set; }

        public string SkillInvokeMessage { get; private set; }

        public SkillMotionType SkillMotionId { get; private set; }

        public int CaptureSuccessRate { get; private set; }

        public int GoldBaseValue { get; private set; }

        public int GoldCorrectionRate { get; private set; }

        /// <summary>
        /// Per-myriad.
        /// </summary>
        public int GoldDropProbability { get; private set; }

        public int InitialLightSleepProbability { get; private set; }

        public int PopupLightSleepProbability { get; private set; }

        /// <summary>
        /// A nullable id; it is not resolved to a master row during loading, so callers look it up
        /// themselves.
        /// </summary>
        public int? SecondFormEnemyMasterId { get; private set; }

        public int? BossEncounterDramaId { get; private set; }

        public int? BossDeathDramaId { get; private set; }

        public IEnumerable<Ability> Abilities { get; private set; }

        /// <summary>
        /// May be null when the enemy drops no crystal.
        /// </summary>
        public EnemyDropCrystal DropCrystal { get; private set; }

        /// <summary>
        /// A crystal row with Probability 0 counts as no drop, so callers should test this rather
        /// than DropCrystal != null.
        /// </summary>
        public bool IsDropCrystal => DropCrystal != null && DropCrystal.Probability > 0;
    }

    /// <summary>
    /// The monster crystal an enemy may drop when defeated.
    /// </summary>
    public class EnemyDropCrystal
    {
        public int ItemMasterId { get; private set; }

        /// <summary>
        /// Filled by MasterRepository.Join from ItemMasterId; an id with no item row makes the load
        /// fail.
        /// </summary>
        public ItemMaster ItemMaster { get; internal set; }

        public int Probability { get; private set; }
    }
}
