/*
 * Enemy lightning attack. After the wand sound and the skill animation, the bolt and its damage
 * run in parallel with the restore of the sender's walk animation; no damage attribute is
 * overridden here.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using System.Collections;
    using UnityEngine;

    public class SkillMotherSlimeSkill : SkillBase
    {
        public SkillMotherSlimeSkill( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        private IEnumerator LightningAttack(
            CharacterBase sender, CharacterBase target, MainSystem sys)
        {
            sys.Play( SoundEffects.EffectLightning );
            yield return SSEffect.Lightning2( target.ActualPosition );
            // The roll uses Value1 and Value2 with the shared sys.Random and happens only after
            // the lightning visual has finished.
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
