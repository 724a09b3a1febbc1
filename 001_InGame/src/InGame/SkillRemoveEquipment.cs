/*
 * Strips the player's equipment, with a remover effect drawn at an offset of Dot2Size(-2) on the y
 * axis from the sender's position. The effect and a damage action play; the message appears only
 * if the sender is a Player and RemoveEquipmentForce returns true.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;
    using UnityEngine;

    public class SkillRemoveEquipment : SkillBase
    {
        public SkillRemoveEquipment( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Use( CharacterBase sender, MainSystem sys )
        {
            var pos = Utils.Dot2Size( -2 );
            using (var effect = SSEffect.GetRemover( sender.ActualPosition + new Vector3( 0, pos ) ) )
            {
                effect.Play();
                sys.Play( SoundEffects.EffectBadness );
                yield return effect.WaitAnimation( 16 );
                yield return sender.ActionDamage( sender.Dir, false );
                if (sender is Player player && player.RemoveEquipmentForce())
                { 
                    sys.Message( DungeonPage.SkillRemoveEquipment );
                }
                // The final wait lets the remover animation finish before the using block disposes
                // of it.
                yield return effect.WaitAnimation();
            }
        }
    }
}
