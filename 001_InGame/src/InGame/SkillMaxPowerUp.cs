/*
 * Raises strength for players and attack for enemies; Use targets the sender and Hit the target,
 * both through Run. A player gets the same random increase on maximum and current power, with a
 * not-working message if the maximum did not rise. An enemy gets an offense correction of a tenth
 * of its Atk. A target that is neither gets nothing.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System;
    using System.Collections;
    using UnityEngine;

    public class SkillMaxPowerUp : SkillBase
    {
        public SkillMaxPowerUp( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        private IEnumerator Run( CharacterBase target, MainSystem sys )
        {
            if (target is Player)
            {
                sys.Play( SoundEffects.EffectGoodness2 );
                var minValue = Math.Max( 1, Value1 );
                var maxValue = Math.Max( minValue, Value2 );
                var value = Utils.RandomRange( minValue, maxValue, sys.Random );
                var beforeMaxPower = target.MaxPower;
                target.IncreaseMaxPower( value );
                target.HealPower( value );
                // Comparing with the saved MaxPower catches an increase that left the maximum
                // unchanged; the current power has already been healed by then.
                if (beforeMaxPower < target.MaxPower)
                {
                    yield return sys.MessageFormatWithWait( DungeonPage.SkillMaxPowerUpFormat, target.Name, MessageManager.MessagePositive( value ) );
                }
                else
                {
                    yield return sys.MessageWithWait( DungeonPage.Skill_NotWorking );
                }
            }
            else if (target is Enemy enemy)
            {
                sys.Play( SoundEffects.EffectStatusRise );
                yield return SSEffect.Rise( target );
                sys.Play( SoundEffects.EffectGoodness2 );

                // Truncated to int and floored at 1: Atk 25 gives 2, and Atk 5 gives 0, which
                // becomes 1.
                var value = Math.Max(1, (int)(enemy.Atk * 0.1));
                enemy.IncreaseOffenseCorrection( value );
                yield return sys.MessageFormatWithWait( DungeonPage.SkillMaxPowerUpForEnemyFormat, target.Name );
            }
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            return Run( sender, sys );
        }

        public override IEnumerator Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
        {
            return Run( target, sys );
        }
    }
}
