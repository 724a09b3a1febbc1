/*
 * Repairs a chosen weapon or shield whose Value is negative; the item-taking Use asserts the
 * item's category.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;

    public class SkillRepairEquipment : SkillBase
    {
        public override SkillExecuteType SkillExecuteType => SkillExecuteType.TargetSelection;

        public SkillRepairEquipment( Skill skill, SkillOwner skillOwner ) : base( skill, skillOwner )
        {
        }

        public override IEnumerator Use( CharacterBase sender, DungeonItem targetItem, MainSystem sys )
        {
            Assert.IsTrue( targetItem.IsWeapon || targetItem.IsShield );
            // A Value of zero or more leaves nothing to repair, and the routine ends with no sound
            // or message.
            if (targetItem.Value >= 0)
            {
                yield break;
            }

            // The colored name is captured before Repair, so the message shows the item as it was
            // before the repair.
            var name = targetItem.DisplayNameWithColor;
            targetItem.Repair();

            sys.Play( SoundEffects.EffectGoodness2 );
            sys.Message( string.Format( DungeonPage.SkillRepairEquipmentFormat, name ) );
            yield break;
        }
    }
}
