/*
 * Supplies the character selection dialog's texts, each looked up by its fixed key through
 * Terms.Get whenever the property is read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class CharacterSelectionDialog
    {
        /// <summary>
        /// AbilityFormat and DungeonFloorCountFormat come back unformatted, and callers fill them
        /// in themselves.
        /// </summary>
        public static string AbilityFormat => Terms.Get("CharacterSelectionDialog.AbilityFormat");
        public static string Choosing => Terms.Get("CharacterSelectionDialog.Choosing");
        public static string CrystalMaxCount => Terms.Get("CharacterSelectionDialog.CrystalMaxCount");
        public static string DungeonFloorCountFormat => Terms.Get("CharacterSelectionDialog.DungeonFloorCountFormat");
        public static string ItemMaxCount => Terms.Get("CharacterSelectionDialog.ItemMaxCount");
        public static string ThereAreNoSelectableCharacters => Terms.Get("CharacterSelectionDialog.ThereAreNoSelectableCharacters");
        public static string Unlock => Terms.Get("CharacterSelectionDialog.Unlock");
    }
}
