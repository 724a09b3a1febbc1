/*
 * Inflicts the PersistentPoison status through SkillStatusBase, with the poison visual and sounds
 * as hooks. Use applies it to the sender, while Hit and Apply both send it to the target.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;
    using UnityEngine;

    public class SkillPersistentPoison : SkillStatusBase
    {
        protected override StatusType StatusType => StatusType.PersistentPoison;

        protected override IPlayList AppliedSe => SoundEffects.PlayerMagicalAttack;

        protected override IEnumerator ApplyingEffect( CharacterBase target ) => SSEffect.PersistentPoison( target );
        protected override IPlayList ApplyingEffectSe => SoundEffects.EffectStatusPoison;

        public SkillPersistentPoison( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        protected override IEnumerator Status_Use( CharacterBase sender, MainSystem sys )
        {
            // Each entry point only picks which character receives the status and hands it to Run.
            return Run( sender, sys );
        }

        protected override IEnumerator Status_Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
        {
            return Run( target, sys );
        }

        protected override IEnumerator Status_Apply( CharacterBase sender, CharacterBase target, MainSystem sys )
        {
            return Run( target, sys );
        }
    }
}
