/*
 * Lifts the curse from one chosen item. The skill declares TargetSelection and overrides the
 * item-taking Use, which asserts that the item is cursed.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using System.Collections;
    using UnityEngine;

    public class SkillRemoveCurse : SkillBase
    {
        public override SkillExecuteType SkillExecuteType => SkillExecuteType.TargetSelection;
        public SkillRemoveCurse( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Use( CharacterBase sender, DungeonItem targetItem, MainSystem sys )
        {
            Assert.IsTrue( targetItem.IsCursed );

            // The display name is read before RemoveCurse, so the log uses the name taken while
            // the item was still cursed.
            var name = MessageManager.MessageItemName( targetItem );
            targetItem.RemoveCurse();
            sys.Msg.RemoveCurse( name );

            sys.Play( SoundEffects.EffectRemoveCurse );
            yield break;
        }

    }
}
