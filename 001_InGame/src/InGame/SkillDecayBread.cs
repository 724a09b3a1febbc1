/*
 * When used by the player, calls the player's DecayBread with the dungeon's rotten-food item
 * master and identification flags; an enemy user has no effect. The effect message appears only if
 * DecayBread returns true.
 */
namespace InGame
{
    using BrateVo.DotRike.TermDefinition;
    using System.Collections;

    public class SkillDecayBread : SkillBase
    {
        public SkillDecayBread(BrateVo.DotRike.Skill skill, SkillOwner skillOwner)
            : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            if (sender is Enemy)
            {
                yield break;
            }

            if (sys.Player.DecayBread(sys.Masters.DungeonSettingMaster.RottenFoodItemMaster, sys.DungeonItemIdentificationFlags))
            {
                yield return sys.EffectMessage(DungeonPage.SkillDecayBread);
            }
        }
    }
}
