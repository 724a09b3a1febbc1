/*
 * Raises maximum satiety by a random amount, clamped the same way as the other stat-up skills, and
 * logs the message without waiting; Hit applies it to the target.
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

    public class SkillMaxSatietyUp : SkillBase
    {
        public SkillMaxSatietyUp( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            sys.Play( SoundEffects.EffectGoodness2 );
            var minValue = Math.Max( 1, Value1 );
            var maxValue = Math.Max( minValue, Value2 );
            var value = Utils.RandomRange( minValue, maxValue, sys.Random );
            // The message is queued before IncreaseMaxSatiety runs, and yield break ends the
            // routine at once, so no wait follows the log.
            sys.Message( string.Format( DungeonPage.SkillMaxSatietyUpFormat, MessageManager.MessageHeal( value ) ) );
            sender.IncreaseMaxSatiety( value );
            yield break;
        }

        public override IEnumerator Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
        {
            return Use( target, sys );
        }
    }
}
