/*
 * Performs a player's front melee attack that always hits, using public overloads that all pass
 * into one private coroutine with isAlwaysHit set to true. Use turns Value1 from a percentage into
 * a damage multiplier and passes it on. The private coroutine runs a direct attack only when an
 * enemy is on the tile ahead and reachable in the facing direction on the current floor; otherwise
 * it plays an empty swing.
 */
using System.Collections;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalAttackFront : SkillBase
    {
        public SkillCrystalAttackFront(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            // Only players may use this skill, because the sender is cast to Player on the next
            // statement.
            Assert.IsTrue(sender is Player);
            // Value1 is a percentage, so 150 gives a factor of 1.5 and 100 gives normal damage.
            var factor = Value1/((float) 100);

            yield return PlayerAlwaysHitAttack((Player) sender, factor, sys);
        }

        // 前方向必中攻撃

        public static IEnumerator PlayerAlwaysHitAttack(Player player, MainSystem sys)
        {
            yield return PlayerAlwaysHitAttack(player, true, false, 1, sys);
        }

        public static IEnumerator PlayerAlwaysHitAttack(Player player, float damageFactor, MainSystem sys)
        {
            yield return PlayerAlwaysHitAttack(player, true, false, damageFactor, sys);
        }

        public static IEnumerator PlayerAlwaysHitAttack(Player player, bool isAlwaysCritical, MainSystem sys)
        {
            // The critical-hit variant keeps the damage factor at 1.
            yield return PlayerAlwaysHitAttack(player, true, isAlwaysCritical, 1, sys);
        }

        static IEnumerator PlayerAlwaysHitAttack(Player player, bool isAlwaysHit, bool isAlwaysCritical,
            float damageFactor, MainSystem sys)
        {
            var target = sys.FindEnemy(player.Front());
            // Both checks must pass: an enemy found in front for which IsReachAttack returns false
            // still falls through to the swing.
            if (target != null && player.IsReachAttack(player.Dir, sys.Floor))
            {
                yield return ProcPlayerDirectAttack.Run(player, target, isAlwaysHit, isAlwaysCritical, damageFactor,
                    sys);
            }
            else
            {
                yield return ProcPlayerSwing.Run(player, sys);
            }
        }
    }
}
