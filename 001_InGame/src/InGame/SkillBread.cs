/*
 * A bread food item for the player: Use raises satiety by the item's value, reports the new
 * satiety through the message system, then waits half a second. RecoverySatiety is public and
 * static so other satiety skills apply the same increase.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// パン類。
    /// </summary>
    public class SkillBread : SkillFood
    {
        public SkillBread(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) { }

        // ========================================================================

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);

            RecoverySatiety(sender, sys, SatietyValue);
            
            // キャラクター、`Yummy`というテキストの順でアニメーションしているので、少しだけ待機
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// 満腹度を回復させる。
        /// 満腹度回復量の計算は、満腹に対してのみ作用が働くスキルすべてに対して効果を及ぼす必要がある。
        /// </summary>
        public static void RecoverySatiety(CharacterBase sender, MainSystem sys, int satietyValue)
        {
            sender.IncreaseSatiety(satietyValue);
            // The message receives the satiety after the increase, not the amount gained.
            sys.Msg.EatFood(sender.Satiety);
        }
    }
}
