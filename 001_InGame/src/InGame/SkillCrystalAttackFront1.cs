/*
 * Strikes every distinct enemy within Value1 tiles in a straight line ahead of the player, and all
 * of those hits land together inside a fist-swing animation. Use walks the line and collects the
 * enemies, turns the Value2 percentage into a damage factor, and picks the visual effect by
 * Value3. ProcDamage is handed to CharacterUtils.SwingingDownFistWithEffect as its payload.
 * ProcDamage builds one direct attack per enemy with no separate animation through Collect, and
 * runs those attacks through sys.Parallel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation;
using UnityEngine;

namespace InGame
{
    public class SkillCrystalAttackFront1 : SkillBase
    {
        public SkillCrystalAttackFront1(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner)
        {
        }

        IEnumerator[] Collect(Player player, Enemy[] targets, float damageFactor, MainSystem sys)
        {
            // With no enemies this returns an empty array, so that ProcDamage can stop before
            // calling sys.Parallel.
            if (targets.Length == 0) return Stubs.Empty<IEnumerator>();

            var list = new List<IEnumerator>();
            for (var i = 0; i < targets.Length; i++)
            {
                var index = i;
                list.Add(ProcPlayerDirectAttack.RunNoAttackAnimation(player, targets[index], damageFactor, null, sys));
            }
            return list.ToArray();
        }

        /// <summary>
        /// This is an iterator, so Collect only runs once the swing helper starts enumerating it,
        /// not when Use creates it.
        /// </summary>
        IEnumerator ProcDamage(Player player, Enemy[] targets, float damageFactor, MainSystem sys)
        {
            var damages = Collect(player, targets, damageFactor, sys);
            if (damages.Length == 0) yield break;

            yield return sys.Parallel(damages);
        }

        public override IEnumerator Use(CharacterBase sender, MainSystem sys)
        {
            var player = sender as Player;
            // A sender that is not a player ends the skill without effect or animation.
            if (player == null) yield break;

            var attackNum = Value1;
            var dir = sender.Dir;

            var attackedEnemies = new List<Enemy>();
            var attackLoc = sender.Loc;
            // Each step moves one tile further from the sender's location, and an empty tile still
            // uses up a step. For example, Value1 = 3 checks exactly the three tiles ahead.
            for (var i = 0; i < attackNum; i++)
            {
                attackLoc = attackLoc.Forward(dir);
                var enemy = sys.FindEnemy(attackLoc);
                if (enemy == null) continue;

                // The same enemy is skipped if FindEnemy returns it again for a later tile, so
                // each enemy is hit at most once.
                if (attackedEnemies.IndexOf(enemy) != -1) continue;
                attackedEnemies.Add(enemy);
            }
            
            var factor = Value2/((float) 100);

            // Value3 is captured for the lambda, which receives the position where the slash
            // effect is created.
            var effectType = Value3;
            Func<Vector3, SSEffectObject> effectFunc = aPosition => { return SSEffect.GetCrystalHardSlash(aPosition, effectType); };
            yield return CharacterUtils.SwingingDownFistWithEffect(player, ProcDamage(player, attackedEnemies.ToArray(), factor, sys), effectFunc, SoundEffects.CrystalAttackFront1_3, sys);
        }
    }
}
