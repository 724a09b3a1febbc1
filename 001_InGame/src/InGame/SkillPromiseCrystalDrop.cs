namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Grants the PromiseCrystalDrop status to non-player characters through SkillStatusBase. Use
    /// works on the sender, and Hit and Apply on the target. In each path a Player recipient gets
    /// only the not-working log and Run is skipped.
    /// </summary>
    public class SkillPromiseCrystalDrop : SkillStatusBase
    {
        protected override StatusType StatusType => StatusType.PromiseCrystalDrop;

        /// <summary>
        /// Shares the rising visual and its sounds with SkillOffenseUp.
        /// </summary>
        protected override IPlayList AppliedSe => SoundEffects.EffectGoodness2;

        protected override IEnumerator ApplyingEffect( CharacterBase target ) => SSEffect.Rise( target );
        protected override IPlayList ApplyingEffectSe => SoundEffects.EffectStatusRise;

        public SkillPromiseCrystalDrop( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        protected override IEnumerator Status_Use( CharacterBase sender, MainSystem sys )
        {
            // The player check comes before Run, and yield break stops right after the log, so the
            // status is never set on a player.
            if ( sender is Player )
            {
                yield return LogNotWorking( sys );
                yield break;
            }

            yield return Run( sender, sys );
        }

        protected override IEnumerator Status_Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
        {
            // Hit and Apply check the target rather than the sender, since the target is the one
            // who receives the status.
            if (target is Player)
            {
                yield return LogNotWorking( sys );
                yield break;
            }

            yield return Run( target, sys );
        }

        protected override IEnumerator Status_Apply( CharacterBase sender, CharacterBase target, MainSystem sys )
        {
            if (target is Player)
            {
                yield return LogNotWorking( sys );
                yield break;
            }

            yield return Run( target, sys );
        }
    }
}
