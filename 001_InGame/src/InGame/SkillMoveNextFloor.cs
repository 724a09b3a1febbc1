/*
 * Sends the user to the next floor. IsMoveNextFloorRequested reports the request, while Use only
 * plays a damage action, hides the sender and waits one second; the floor change itself is not
 * carried out here.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;
    using UnityEngine;

    public class SkillMoveNextFloor : SkillBase
    {
        public override bool IsMoveNextFloorRequested => true;

        public SkillMoveNextFloor( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            yield return sender.ActionDamage( sender.Dir, false );
            sender.Visible = false;
            yield return new WaitForSeconds( 1.0f );
        }
    }
}
