/*
 * A player attack that also takes the item underfoot and warps, handed entirely to
 * SkillCrystalStealItemAndWarp.StealItemAndWarp with its flag set to true.
 */
using System.Collections;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// 攻撃して、ワープ＆足元アイテム獲得。
    /// </summary>
    public class SkillCrystalAttackAndStealItemAndWarp : SkillBase
    {
        public SkillCrystalAttackAndStealItemAndWarp(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) { }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            yield return SkillCrystalStealItemAndWarp.StealItemAndWarp((Player)sender, true, sys);
        }
    }
}
