/*
 * Strikes the tiles at front-left, front and front-right of the player, and leaves the shared
 * animation to CharacterUtils.CrystalAttackFront3. Value1 is a damage percentage and Value2
 * selects the effect. Exec is public and static so other skills can reuse the same three-way sweep
 * with their own damage factor, effect type and per-hit action. The attack for each direction is
 * built by ProcDamage, which does nothing for an empty slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalAttackFront3 : SkillBase
    {
        public SkillCrystalAttackFront3(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        private float DamageFactor
        {
            get { return Value1/((float) 100); }
        }

        int EffectType
        {
            get { return Value2; }
        }

        static IEnumerator ProcDamage(Player player, Enemy target, float damageFactor, Action<Enemy> preActionOnHit,
            MainSystem sys)
        {
            // Empty or removed slots still produce a coroutine that ends at once, so the animation
            // always receives three entries in direction order.
            if (target == null) yield break;

            yield return ProcPlayerDirectAttack.RunNoAttackAnimation(player, target, damageFactor, preActionOnHit, sys);
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            // Use passes no per-hit action.
            return Exec(sender, DamageFactor, EffectType, null, sys);
        }

        public static IEnumerator Exec(CharacterBase sender, float damageFactor, int effectType,
            Action<Enemy> preActionOnHit, MainSystem sys)
        {
            Assert.IsTrue(sender is Player);
            var player = (Player) sender;
            var targets = new List<Enemy>();

            // The order matters: index 0 is anticlockwise, 1 is front and 2 is clockwise, and the
            // duplicate checks below rely on these positions.
            foreach (var dir in new[] {player.Dir.Anticlockwise(1), player.Dir, player.Dir.Clockwise(1)})
            {
                targets.Add(sys.FindEnemy(player.Loc.Forward(dir)));
            }
            // Only neighbouring slots are compared. An enemy found in slots 0 and 1 keeps slot 0,
            // and one found in slots 1 and 2 keeps slot 1, so it is hit once.
            if (targets[0] != null && targets[0] == targets[1]) targets[1] = null;
            if (targets[1] != null && targets[1] == targets[2]) targets[2] = null;

            var funcs =
                targets.Select(e => ProcDamage(player, e, damageFactor, preActionOnHit, sys)).ToArray();

            yield return CharacterUtils.CrystalAttackFront3(player, funcs, effectType, sys);
        }
    }
}
