/*
 * Enemy ice attack. The sender plays its attack animation, and an ice effect plays on the target
 * alongside the sender's return to walking. Damage rolled between Value1 and Value2 follows, with
 * the Ice attribute.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using System.Collections;
    using UnityEngine;

    public class SkillReflectorIceAttack : SkillBase
    {
        protected override SkillDamageAttribute DamageAttributes => SkillDamageAttribute.Ice;

        public SkillReflectorIceAttack(Skill skill, SkillOwner skillOwner) : base ( skill, skillOwner )
        {
        }

        public override IEnumerator Apply( Enemy sender, CharacterBase target, MainSystem sys )
        {
            sender.PlayAttack();
            yield return sender.WaitAnimation( 5 );
            sys.Play( SoundEffects.EffectIceballHit );
            // The ice effect is disposed when the using block ends, after the damage has been
            // dealt.
            using ( var effect = SSEffect.GetIce( target ) )
            {
                sys.Play( SoundEffects.EffectIceballHit );
                effect.Play();
                yield return sys.Parallel( 
                    effect.WaitAnimation( 30 ),
                    sender.PlaybackWalkIfNot());

                var damage = RandomRangeDamage( Value1, Value2, sys.Random );
                yield return DamageFixed( target, damage, sender, sys );
            }
        }
    }
}
