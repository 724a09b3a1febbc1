/*
 * A thunder-attribute enemy attack that only fires when the target is within the sender's skill
 * range. The sender plays its attack, and a lightning effect on the target runs in parallel with a
 * routine that returns the sender to walking. Random Value1–Value2 damage is dealt only after both
 * have finished.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// ブロッカーの攻撃。
    /// </summary>
    public class SkillBlockerAttack : SkillBase
    {
        protected override SkillDamageAttribute DamageAttributes => SkillDamageAttribute.Thunder;

        // ========================================================================

        public SkillBlockerAttack(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) { }

        // ========================================================================

        public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys)
        {
            // Chebyshev distance counts a diagonal step as one, so a condition value of 1 covers
            // all eight surrounding cells. A target farther away ends the skill with no animation,
            // sound or damage.
            if (sender.Loc.ChebyshevDistance(target.Loc) > sender.SkillConditionValue)
            {
                yield break;
            }

            sender.PlayAttack();
            yield return sender.WaitAnimation(10);

            AudioConsumerExtensions.Play(sys, SoundEffects.EffectLightning);
            // Sys.Parallel resumes only when both routines finish, so damage waits for the
            // sender's whole attack animation as well as the lightning.
            yield return sys.Parallel(SSEffect.Lightning(target.ActualPosition),
                RestoreWalk(sender));
            
            var damage = RandomRangeDamage(Value1, Value2, sys.Random);
            yield return DamageFixed(target, damage, sender, sys);
        }

        /// <summary>
        /// WaitAnimation(-1) waits for the full animation rather than a set frame. PlayWalk then
        /// switches the sender back to walking.
        /// </summary>
        IEnumerator RestoreWalk(CharacterBase target)
        {
            yield return target.WaitAnimation(-1);
            target.PlayWalk();
        }
    }
}
