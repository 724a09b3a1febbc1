using System.Collections.Generic;

namespace BrateVo.DotRike
{
    /// <summary>
    /// A playable character. A character whose unlock condition is a paid product is free only
    /// after that product is bought.
    /// </summary>
    public class CharacterMaster
    {
        public int Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public int ImageId { get; private set; }

        public int InitialHp { get; private set; }

        public int Power { get; private set; }

        public int ItemMaxCount { get; private set; }

        public int CrystalMaxCount { get; private set; }

        public IEnumerable<Ability> Abilities { get; private set; }

        public IEnumerable<CharacterSkillEntry> SkillEntries { get; private set; }

        /// <summary>
        /// The drama actor that shows this character's portrait.
        /// </summary>
        public string Actor { get; private set; }

        public string UnlockMessage { get; private set; }

        /// <summary>
        /// The character record item that stands for this character, if any.
        /// </summary>
        public int? RecordItemMasterId { get; private set; }

        public UnlockCondition UnlockCondition { get; private set; }

        /// <summary>
        /// The paid condition of the character, or null when the character is free.
        /// </summary>
        public UnlockConditionPaid GetUnlockConditionPaid()
        {
            return UnlockCondition as UnlockConditionPaid;
        }
    }

    public class CharacterSkillEntry
    {
        public Skill Skill { get; private set; }

        public int Probability { get; private set; }
    }
}
