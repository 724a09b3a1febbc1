using System;
using System.Collections.Generic;

namespace BrateVo.DotRike
{
    /// <summary>
    /// An item kind. The shown name and the selling price depend on the item's value: the
    /// correction (+/-) of equipment, the charges of a wand, the count of arrows or gold.
    /// </summary>
    public class ItemMaster
    {
        public int Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public ItemCategoryType Type { get; private set; }

        public int ImageId { get; private set; }

        public int Order { get; private set; }

        /// <summary>
        /// Attack of a weapon, defence of a shield.
        /// </summary>
        public int Strength { get; private set; }

        public int StrengthUpgradeUpperLimit { get; private set; }

        /// <summary>
        /// The value an item of this kind gets when it appears: a number from MinValue to MaxValue.
        /// </summary>
        public int MinValue { get; private set; }

        public int MaxValue { get; private set; }

        /// <summary>
        /// Gold paid for the item when sold at value 0.
        /// </summary>
        public int SellingPrice { get; private set; }

        public IEnumerable<Ability> Abilities { get; private set; }

        public Skill Skill { get; private set; }

        public SkillType SkillId => Skill == null ? SkillType.None : Skill.Id;

        public bool HasDungeonEscapeSkill => SkillId == SkillType.EscapeDungeon;

        public bool IsDisableSale { get; private set; }

        /// <summary>
        /// Whether the item is never taken from the player (by thieves, traps or a fall).
        /// </summary>
        public bool CannotLose { get; private set; }

        public string GetDisplayName()
        {
            return Name;
        }

        public string GetDisplayName(int value)
        {
            switch (Type)
            {
                case ItemCategoryType.Weapon:
                case ItemCategoryType.Shield:
                    return value == 0 ? Name : string.Format("{0}{1:+0;-0}", Name, value);
                case ItemCategoryType.Wand:
                    return string.Format("{0}[{1}]", Name, value);
                case ItemCategoryType.Arrow:
                case ItemCategoryType.Gold:
                case ItemCategoryType.Medal:
                case ItemCategoryType.Ticket:
                    return string.Format("{0} {1}", value, Name);
                default:
                    return Name;
            }
        }

        public string GetDisplayNameWithColor(int value, string color)
        {
            return GetDisplayName(value).ToRichText(color);
        }

        /// <summary>
        /// Each point of correction changes the price by a tenth of the base price; it never
        /// falls below 0.
        /// </summary>
        public int GetSellingPrice(int value)
        {
            switch (Type)
            {
                case ItemCategoryType.Weapon:
                case ItemCategoryType.Shield:
                    return Math.Max(0, SellingPrice + SellingPrice * value / 10);
                default:
                    return SellingPrice;
            }
        }
    }
}
