/*
 * Deals ice-attribute damage between Value1 and Value2 through a ProcIceball on a given target.
 * Only Hit is overridden, and it asserts that the sender is a Player before casting.
 */
using System;
using System.Collections;

// これは wand でありスキルではない。
namespace InGame
{
    public class SkillIceRod : SkillBase
    {
        public override bool ShouldDisplayWandHitEffect { get { return false; } }
        protected override SkillDamageAttribute DamageAttributes { get { return SkillDamageAttribute.Ice; } }

        public SkillIceRod(BrateVo.DotRike.Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        System.Func<CharacterBase, IEnumerator> MakeProcDamageFunc(CharacterBase sender, MainSystem sys)
        {
            // The function is called for each target the ice ball reaches, so each target gets its
            // own damage roll.
            return aTarget => {
                var dam = RandomRangeDamage(Value1, Value2, sys.Random);
                return DamageFixed(aTarget, dam, sender, sys);
            };
        }

        public override IEnumerator Hit(CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);

            yield return new ProcIceball().Hit(
                    (Player)sender, 
                    target,
                    MakeProcDamageFunc(sender, sys),
                    sys);
        }
    }
}
