/*
 * Restores the power stat of the sender, or of the target through Hit. Any character is restored,
 * but only a Player gets the effect message; for others the routine ends without waiting.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;
    using UnityEngine;

    public class SkillRecoverPower : SkillBase
    {
        public SkillRecoverPower( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            sender.RecoverPower();
            if (sender is Player)
            {
                yield return sys.EffectMessage( DungeonPage.SkillRecoverPower );
            }
        }

        public override IEnumerator Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
        {
            return Use( target, sys );
        }
    }
}
