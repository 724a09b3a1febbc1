/*
 * Hits each enemy chosen on the floor for a percentage of its current HP. Run builds one coroutine
 * per enemy, either a resist popup or a hit, and Use runs them all in parallel before a
 * half-second pause. The skill declares the MetalBodyDefenseBreak damage attribute.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class SkillPercentageDamageInFloor : SkillBase
    {
        protected override SkillDamageAttribute DamageAttributes => SkillDamageAttribute.MetalBodyDefenseBreak;

        public SkillPercentageDamageInFloor( Skill skill, SkillOwner skillOwner) : base( skill, skillOwner)
        {
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            var retArray = Run( sender, sys.ChooseEnemies( _ => true ), sys );
            yield return sys.Parallel( retArray );
            yield return new WaitForSeconds( 0.5f );
        }

        private IEnumerator Hit( CharacterBase sender, Enemy targetEnemy, bool isShowLogMesssage, MainSystem sys )
        {
            sys.Play( SoundEffects.EffectStatusLower );
            yield return SSEffect.Lower( targetEnemy );
            // Rounded up from the current Hp: Hp 37 with Value1 25 gives 37*25/100.0 = 9.25, so 10
            // damage.
            var damge = (int)Math.Ceiling( targetEnemy.Hp * Value1 / 100.0 );
            sys.PlaySeDamage( targetEnemy );
            if ( isShowLogMesssage )
            {
                sys.Message( string.Format( DungeonPage.SkillPercentageDamageInFloorFormat, Value1 ) );
            }
            yield return DamageFixed( targetEnemy, damge, sender, sys );
        }

        private IEnumerator Resist( Enemy targetEnemy, bool isShowLogMessage, MainSystem sys )
        {
            yield return EffectPopupResist( targetEnemy, sys, isShowLogMessage );
        }

        private IEnumerator[] Run( CharacterBase sender, Enemy[] enemies, MainSystem sys )
        {
            // An enemy that passes the Resistance25 guard gets a resist popup, which is logged
            // only when it is the sole enemy. Among the enemies hit, only the first logs the
            // percentage message, because effectCount increments only on the hit branch and
            // resisting enemies don't use up the log.
            var isOne = enemies.Length == 1;
            var effectCount = 0;
            var list = new List<IEnumerator>();
            for (int i = 0; i < enemies.Length; i++)
            {
                var enemy = enemies[i];
                list.Add( enemy.Guard( AbilityType.Resistance25, sys.Random )
                    ? Resist( enemy, isOne, sys )
                    : Hit( sender, enemy, effectCount++ == 0, sys ) );
            }
            return list.ToArray();
        }
    }
}
