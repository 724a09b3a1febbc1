/*
 * Records where a skill came from: the kind of owner, the skill id and the matching enemy, item or
 * trap master. ToDamageCause turns this into a DamageCause from three derived values. These are a
 * cause type taken from the owner kind and, for items, the item category; the source master's Id;
 * and an extra attribute chosen by skill id.
 */
namespace InGame
{
    using WelneLio.Audio;
    using BrateVo.DotRike;
    using BrateVo.DotRike.ResourceModel;
    using BrateVo.DotRike.TermDefinition;
    using UnityEngine;

    public class SkillOwner
    {
        public SkillOwnerType SkillOwnerType { get; private set; }
        private SkillType SkillId { get; set; }
        private EnemyMaster EnemyMaster { get; set; }
        private ItemMaster ItemMaster { get; set; }
        private TrapMaster TrapMaster { get; set; }

        /// <summary>
        /// The masters default to null. CauseType reads ItemMaster for Item owners, so an Item
        /// owner needs one, while the other masters may stay null.
        /// </summary>
        public SkillOwner(SkillOwnerType skillOwnerType, SkillType skillId, EnemyMaster enemyMaster = null, ItemMaster itemMaster = null, TrapMaster trapMaster = null)
        {
            this.SkillOwnerType = skillOwnerType;
            this.SkillId = skillId;
            this.EnemyMaster = enemyMaster;
            this.ItemMaster = itemMaster;
            this.TrapMaster = trapMaster;
        }

        public CauseType CauseType
        {
            get
            {
                // An unknown owner kind fails the assert and falls back to CauseType.Enemy; an
                // unknown item category falls back to CauseType.ItemWeapon.
                switch (this.SkillOwnerType)
                {
                    case SkillOwnerType.Enemy:
                        return CauseType.Enemy;
                    case SkillOwnerType.Item:
                        // Each ItemCategoryType maps to exactly one Item-prefixed CauseType; for
                        // example, a Potion master gives CauseType.ItemPotion.
                        switch ( ItemMaster.Type )
                        {
                            case ItemCategoryType.Gold:
                                return CauseType.ItemGold;
                            case ItemCategoryType.Magic:
                                return CauseType.ItemMagic;
                            case ItemCategoryType.Potion:
                                return CauseType.ItemPotion;
                            case ItemCategoryType.Wand:
                                return CauseType.ItemWand;
                            case ItemCategoryType.Food:
                                return CauseType.ItemFood;
                            case ItemCategoryType.Weapon:
                                return CauseType.ItemWeapon;
                            case ItemCategoryType.Shield:
                                return CauseType.ItemShield;
                            case ItemCategoryType.Arrow:
                                return CauseType.ItemArrow;
                            case ItemCategoryType.Ring:
                                return CauseType.ItemRing;
                            case ItemCategoryType.Crystal:
                                return CauseType.ItemCrystal;
                            default:
                                Assert.Fail( "undefined type: {0}", ItemMaster.Type );
                                return CauseType.ItemWeapon;
                        }
                    case SkillOwnerType.Trap:
                        return CauseType.Trap;
                    case SkillOwnerType.PlayerSelfDestruction:
                        return CauseType.PlayerSelfDestruction;
                    default:
                        Assert.Fail( "undefiend skill owner type: {0}", this.SkillOwnerType );
                        return CauseType.Enemy;
                }
            }
        }

        private int SourceMasterId
        {
            get
            {
                // A missing master yields 0 instead of failing, PlayerSelfDestruction has no
                // master and always gives 0, and an unknown kind fails the assert and returns 0.
                switch ( this.SkillOwnerType )
                {
                    case SkillOwnerType.Enemy:
                        return EnemyMaster == null ? 0 : EnemyMaster.Id;
                    case SkillOwnerType.Item:
                        return ItemMaster == null ? 0 : ItemMaster.Id;
                    case SkillOwnerType.Trap:
                        return TrapMaster == null ? 0 : TrapMaster.Id;
                    case SkillOwnerType.PlayerSelfDestruction:
                        return 0;
                    default:
                        Assert.Fail( "undefined skill owner type: {0}", this.SkillOwnerType );
                        return 0;
                }
            }
        }

        // 持っているスキルにより原因追加情報をもたせる
        private CauseAttribute CauseAttribute
        {
            get
            {
                // BlastEnemy is the only skill id that adds DisallowEnemyBlast; every other skill
                // gives None.
                switch ( SkillId )
                {
                    case SkillType.BlastEnemy:
                        return CauseAttribute.DisallowEnemyBlast;
                    default:
                        return CauseAttribute.None;
                }
            }
        }

        public DamageCause ToDamageCause()
        {
            // Example: an Enemy owner with skill BlastEnemy and an enemy master gives
            // CauseType.Enemy, that master's Id and DisallowEnemyBlast.
            return new DamageCause( CauseType, SourceMasterId, CauseAttribute );
        }
    }
}
