/*
 * Turns an enemy into another enemy. Apply plays the skill animation, then runs a smoke puff at
 * the sender in parallel with Transformation. If an id is picked, the raccoon is removed and the
 * new enemy is placed on its location with its facing.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using System.Collections;
    using UnityEngine;

    public class SkillRaccoonTransformation : SkillBase
    {
        public SkillRaccoonTransformation( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        private IEnumerator Transformation( Enemy raccoon, MainSystem sys )
        {
            yield return raccoon.WaitAnimation( 16 );
            // The predicate returns true for the raccoon's own Id and for ImageId 42 or 43, and
            // false otherwise.
            var id = sys.PickUpEnemyTransformationId( e =>
            {
                if ( e.Id == raccoon.Id )
                { 
                    return true;
                }

                if (e.ImageId == 42 || e.ImageId == 43)
                {
                    return true;
                }

                return false;
            }, true );

            // A null id leaves the raccoon in place, with no transformation sound.
            if ( id != null )
            {
                raccoon.OnDied( DeathCauseType.System, false, sys );
                sys.PlaceEnemy( id.Value, raccoon.Loc, raccoon.Dir, false );
                sys.Play( SoundEffects.EffectTransformation );
            }
        }

        public override IEnumerator Apply( Enemy sender, CharacterBase target, MainSystem sys )
        {
            sender.PlaySkill( sender.Dir );
            yield return sender.WaitAnimation( 6 );
            yield return sys.Parallel(
                SSEffect.Smoke( sender.ActualPosition ),
                Transformation( sender, sys ));
        }
    }
}
