/*
 * Shoots a fire-attribute ProcFireball for rolled damage between Value1 and Value2. Use fires it
 * in the sender's facing direction, and Hit applies it to a given target. Both paths cast sender
 * to Player, so a non-Player sender throws an InvalidCastException.
 */
using System.Collections;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    public class SkillFrontLineDamage : SkillBase
    {
        public override bool ShouldDisplayWandHitEffect { get { return false; } }
        protected override SkillDamageAttribute DamageAttributes { get { return SkillDamageAttribute.Fire; } }

        public SkillFrontLineDamage(BrateVo.DotRike.Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        /// <summary>
        /// The returned function is called for each target the fireball reaches, so each target
        /// gets its own damage roll.
        /// </summary>
        System.Func<CharacterBase, IEnumerator> MakeProcDamageFunc(CharacterBase sender, MainSystem sys)
        {
            return aTarget => {
                var dam = RandomRangeDamage(Value1, Value2, sys.Random);
                return DamageFixed(aTarget, dam, sender, sys);
            };
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            return new ProcFireball().Shoot(
                (Player)sender, 
                sender.Dir,
                MakeProcDamageFunc(sender, sys),
                sys);
        }

        public override IEnumerator Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            return new ProcFireball().Hit(
                (Player)sender,
                target,
                MakeProcDamageFunc(sender, sys),
                sys);
        }
    }
}
