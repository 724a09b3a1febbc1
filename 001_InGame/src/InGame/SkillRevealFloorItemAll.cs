/*
 * Reveals every item on the current floor in the same way: a sound, the system's reveal call, then
 * a waited effect message; the sender argument is not read.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using System.Collections;
    using UnityEngine;
    using BrateVo.DotRike.TermDefinition;
    using BrateVo.DotRike.ResourceModel;

    public class SkillRevealFloorItemAll : SkillBase
    {
        public SkillRevealFloorItemAll( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            sys.Play( SoundEffects.EffectGoodness );
            sys.RevealFloorItemAll();
            yield return sys.EffectMessage( DungeonPage.SkillRevealFloorItemAll );
        }
    }
}
