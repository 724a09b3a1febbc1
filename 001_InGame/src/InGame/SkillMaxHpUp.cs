/*
 * Raises a character's maximum HP by a random amount and waits on a heal-style message; Hit
 * applies the same change to the target instead of the sender.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;
    using System;
    using UnityEngine;

    public class SkillMaxHpUp : SkillBase
    {
        public SkillMaxHpUp( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            sys.Play( SoundEffects.EffectGoodness2 );
            // The bounds are clamped so the low end is at least 1 and the high end is never below
            // it: Value1 0 with Value2 4 gives 1..4, and Value1 6 with Value2 2 gives 6..6.
            var minValue = Math.Max( 1, Value1 );
            var maxValue = Math.Max( minValue, Value2 );
            var value = Utils.RandomRange( minValue, maxValue, sys.Random );
            sender.IncreaseMaxHp( value );
            yield return sys.MessageFormatWithWait( DungeonPage.SkillMaxHpUpFormat, sender.Name, MessageManager.MessageHeal( value ) );
        }

        public override IEnumerator Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
        {
            return Use( target, sys );
        }
    }
}
