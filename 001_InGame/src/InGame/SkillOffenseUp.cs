/*
 * Grants the OffenseUp status through SkillStatusBase, which takes the status type, the rising
 * visual and the sounds as hooks.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using System.Collections;
    using UnityEngine;

    public class SkillOffenseUp : SkillStatusBase
    {
        protected override StatusType StatusType => StatusType.OffenseUp;

        public override bool IsEffective( CharacterBase target )
        {
            // Effective only while the target lacks the status, so a second use on a character
            // that is already boosted counts as not effective.
            return !target.IsStatus( StatusType );
        }

        protected override IPlayList AppliedSe => SoundEffects.EffectGoodness2;

        protected override IEnumerator ApplyingEffect( CharacterBase target ) => SSEffect.Rise( target );
        protected override IPlayList ApplyingEffectSe => SoundEffects.EffectStatusRise;

        public SkillOffenseUp( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        protected override IEnumerator Status_Use( CharacterBase sender, MainSystem sys )
        {
            yield return Run( sender, sys );
            // The half-second pause after Run is added only on the Use path here.
            yield return new WaitForSeconds( 0.5f );
        }
    }
}
