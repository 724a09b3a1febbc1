/*
 * Sources a damage or other effect can come from, with numbers written out from 0 in the
 * alphabetical order of the names.
 */
namespace InGame
{
    public enum CauseType
    {
        /// <summary>
        /// Since every value is written out, a new cause needs a number of its own rather than one
        /// that shifts the rest.
        /// </summary>
        ArrowAttack = 0,
        Battle = 1,
        Direct = 2,
        Enemy = 3,
        EnemyDirectAttackReflection = 4,
        Hunger = 5,
        ItemArrow = 6,
        ItemCrystal = 7,
        ItemFood = 8,
        ItemGold = 9,
        ItemMagic = 10,
        ItemPotion = 11,
        ItemRing = 12,
        ItemShield = 13,
        ItemWand = 14,
        ItemWeapon = 15,
        PlayerArrowAttack = 16,
        PlayerDirectAttack = 17,
        PlayerItemThrowing = 18,
        PlayerSelfDestruction = 19,
        Poison = 20,
        Trap = 21,
        Weapon = 22,
    }
}
