/*
 * Casts a thunder-attribute lightning bolt from an enemy onto its target. Apply plays the wand
 * sound and the skill animation and waits on it, then runs LightningAttack alongside the restore
 * of the sender's walk animation, so the bolt and the recovery overlap.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using System.Collections;
    using UnityEngine;

    public class SkillKingSlimeSkill : SkillBase
    {
        protected override SkillDamageAttribute DamageAttributes => SkillDamageAttribute.Thunder;

        public SkillKingSlimeSkill(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        private IEnumerator LightningAttack( CharacterBase sender, CharacterBase target, MainSystem sys )
        {
            sys.Play( SoundEffects.EffectLightning );
            yield return SSEffect.Lightning2( target.ActualPosition );
            // Damage is rolled between Value1 and Value2 with the shared sys.Random, only after
            // the bolt effect has finished, so the hit lands at the end of the visual.
            var damage = RandomRangeDamage( Value1, Value2, sys.Random );
            yield return DamageFixed( target, damage, sender, sys );
        }

        public override IEnumerator Apply( Enemy sender, CharacterBase target, MainSystem sys )
        {
            sys.Play( SoundEffects.PlayerWand );
            sender.PlaySkill( sender.Dir );
            yield return sender.WaitAnimation( 12 );
            yield return sys.Parallel(
                LightningAttack( sender, target, sys ),
                sender.RestoreWalkAnimation() );
        }
    }
}
