/*
 * Supplies the skill crystal effect messages, grouped by the effect name before the underscore:
 * BreakTrap, ExpBonus, StealItemAndWarp and RedrawBonusAbility, plus the wand usage and shield
 * downgrade formats. The underscore is part of each key string, so the term data must use the same
 * spelling.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class SkillCrystal
    {
        /// <summary>
        /// The three BreakTrap keys cover the all-broken, no-trap and some-broken outcomes as
        /// separate entries.
        /// </summary>
        public static string BreakTrap_AllTrapsBroken => Terms.Get("SkillCrystal.BreakTrap_AllTrapsBroken");
        public static string BreakTrap_NoTrap => Terms.Get("SkillCrystal.BreakTrap_NoTrap");
        public static string BreakTrap_SomeTrapsBroken => Terms.Get("SkillCrystal.BreakTrap_SomeTrapsBroken");
        public static string ExpBonus_AlreadyExpBonusStatusFormat => Terms.Get("SkillCrystal.ExpBonus_AlreadyExpBonusStatusFormat");
        public static string ExpBonus_ApplyFormat => Terms.Get("SkillCrystal.ExpBonus_ApplyFormat");
        public static string IncreaseUsageCountForWandFormat => Terms.Get("SkillCrystal.IncreaseUsageCountForWandFormat");
        public static string NoEffectDowngradeEquippedShieldFormat => Terms.Get("SkillCrystal.NoEffectDowngradeEquippedShieldFormat");
        public static string RedrawBonusAbilityFormat => Terms.Get("SkillCrystal.RedrawBonusAbilityFormat");
        public static string RedrawBonusAbility_GreatSuccess => Terms.Get("SkillCrystal.RedrawBonusAbility_GreatSuccess");
        /// <summary>
        /// StealItemAndWarp has one plain message and two formats, and the formats come back
        /// unfilled.
        /// </summary>
        public static string StealItemAndWarp_ItemsFull => Terms.Get("SkillCrystal.StealItemAndWarp_ItemsFull");
        public static string StealItemAndWarp_NotHaveAnythingFormat => Terms.Get("SkillCrystal.StealItemAndWarp_NotHaveAnythingFormat");
        public static string StealItemAndWarp_StoleFormat => Terms.Get("SkillCrystal.StealItemAndWarp_StoleFormat");
    }
}
