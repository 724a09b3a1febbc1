/*
 * Reveals every enemy on the current floor. It plays a sound, has the main system reveal them,
 * then waits on the effect message; the sender argument is not read.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;
    using UnityEngine;

    public class SkillRevealFloorEnemyAll : SkillBase
    {
        public SkillRevealFloorEnemyAll( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            sys.Play( SoundEffects.EffectGoodness );
            sys.RevealFloorEnemyAll();
            yield return sys.EffectMessage( DungeonPage.SkillRevealFloorEnemyAll );
        }
    }
}
