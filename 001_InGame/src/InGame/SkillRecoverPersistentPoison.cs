/*
 * Cures PersistentPoison on the sender, or on the target through Hit. The recovery message appears
 * only when RemoveStatus returns true, and the routine never waits.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using System.Collections;
    using UnityEngine;

    public class SkillRecoverPersistentPoison : SkillBase
    {
        public SkillRecoverPersistentPoison( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            if (sender.RemoveStatus( StatusType.PersistentPoison ))
            {
                sys.Msg.RecoverStatus( StatusType.PersistentPoison );
            }
            yield break;
        }

        public override IEnumerator Hit( CharacterBase sender, CharacterBase target, MainSystem sys )
        {
            return Use( target, sys );
        }
    }
}
