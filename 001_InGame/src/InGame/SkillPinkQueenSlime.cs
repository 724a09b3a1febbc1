/*
 * Enemy skill that halves its target's speed. After the wand sound and the skill animation, it
 * builds a SkillHalfSpeed from Value1 and the same Owner and uses it on the target, while the
 * sender's walk animation is restored in parallel.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using System.Collections;
    using UnityEngine;

    public class SkillPinkQueenSlime : SkillBase
    {
        public SkillPinkQueenSlime( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Apply( Enemy sender, CharacterBase target, MainSystem sys )
        {
            sys.Play( SoundEffects.PlayerWand );
            sender.PlaySkill( sender.Dir );
            yield return sender.WaitAnimation( 12 );
            var halfSpeed = new SkillHalfSpeed( new Skill( SkillType.HalfSpeed, Value1 ), Owner );
            yield return sys.Parallel(
                halfSpeed.Use( target, sys ),
                sender.RestoreWalkAnimation() );
        }
    }
}
