/*
 * Resolves the player's melee attack on an enemy: a hit roll, then either a damage coroutine or a
 * miss coroutine, optionally wrapped in the fist-swing and step animations. Every public entry
 * goes through RunInternalPre, which checks Muramasa mode and, when it is on, forces a hit and
 * scales damage by 1.2 before RunInternal does the rest. Hit chances come in percent from the
 * dungeon settings and are turned into parts per ten thousand so ability bonuses can be added
 * before the draw.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Library_SpriteStudio.Utility;
using WelneLio.Randoms;
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
    public static class ProcPlayerDirectAttack
    {
        /// <summary>
        /// Applied on top of the caller's factor, e.g. a factor of 1.5 becomes 1.8 in Muramasa
        /// mode.
        /// </summary>
        private const float MuramasaModeDamageFactor = 1.2f;

        private static bool IsMuramasaMode(Player player)
        {
            // Both the status and a weapon with the DamageMuramasa ability are needed; with no
            // weapon equipped the mode is off.
            if (player.IsStatus(StatusType.MuramasaWeapon)) {
                var weapon = player.EquippedWeapon;

                return weapon != null && weapon.HasAbility(AbilityType.DamageMuramasa);
            }

            return false;
        }

        public static bool DrawAttackHitProbability(Player player, int playerAttackHitProbability, RandomBase random)
        {
            // Percent is scaled to permyriad and ability bonuses are added as they are, treating a
            // missing sum as 0; e.g. 90 percent with a bonus of 500 gives 9500, a 95 percent
            // chance.
            int playerAttackHitPermyriadProbability   = playerAttackHitProbability * 100;
            int attackHitPermyriadProbabilityUpAbilty = player.GetAbilitySumValue(AbilityType.AttackHitProbabilityUp) ?? 0;
            playerAttackHitPermyriadProbability += attackHitPermyriadProbabilityUpAbilty;

            return Utils.IsFirePermyriad(playerAttackHitPermyriadProbability, random);
        }

        public static bool DrawCriticalHitProbability(Player player, int playerCriticalHitProbability, RandomBase random)
        {
            int playerCriticalPermyriadHitProbability   = playerCriticalHitProbability * 100;
            int criticalPermyriadHitProbabilityUpAbilty = player.GetAbilitySumValue(AbilityType.CriticalHitProbabilityUp) ?? 0;
            playerCriticalPermyriadHitProbability += criticalPermyriadHitProbabilityUpAbilty;
            // The extra critical bonus counts only while IsAlertSatiety is true, and it adds to
            // the normal critical bonus.
            if (player.IsAlertSatiety) {
                var criticalHitProbabilityUpAbiltyInAlertSatiety = player.GetAbilitySumValue(AbilityType.CriticalHitProbabilityUpInAlertSatiety) ?? 0;
                playerCriticalPermyriadHitProbability += criticalHitProbabilityUpAbiltyInAlertSatiety;
            }

            return Utils.IsFirePermyriad(playerCriticalPermyriadHitProbability, random);
        }

        private static IEnumerator Hit(Player player, Enemy target, bool isAlwaysCritical, float damageFactor,
                                       InGame.MainSystem sys)
        {
            // The critical roll is skipped when a critical is forced; being inside the iterator,
            // it runs only when the coroutine is stepped, after the hit roll and any
            // preActionOnHit.
            bool isCritical = isAlwaysCritical ||
                              DrawCriticalHitProbability(player,
                                                         sys.DungeonSettingMaster.
                                                             PlayerCriticalHitProbability,
                                                         sys.Random);
            int criticalCoefficient = sys.DungeonSettingMaster.PlayerCriticalDamageCoefficient;

            int damage = DamageCalculator.CalcEnemyDamage(player, target, isCritical, criticalCoefficient, damageFactor, sys.Random);

            // Metal-bodied targets take at most 1 damage unless the hit is critical.
            if (Utils.IsMetalBody(target) && !isCritical) {
                damage = Math.Min(1, damage);
            }

            sys.Play(SoundEffects.PlayerWeaponSwing);
            sys.PlaySeDamage(target, isCritical);

            sys.Msg.Damage(player, target, damage, isCritical);
            yield return
                Proc.DirectDamage(player, target, damage, isCritical,
                                  CauseType.PlayerDirectAttack, sys);
        }

        private static IEnumerator Miss(Player player, Enemy target, InGame.MainSystem sys)
        {
            sys.Msg.Miss(player);

            sys.Play(SoundEffects.PlayerAttackMiss);

            // The miss popup is started as its own coroutine and not awaited, so this iterator
            // ends at once.
            sys.StartCoroutine(EffectAnim.PopupMiss(target));

            yield break;
        }

        private static IEnumerator RunInternal(Player player, Enemy target, bool isAlwaysHit, bool isAlwaysCritical,
                                               float damageFactor, bool isPlayAttackAnimation,
                                               Action<Enemy> preActionOnHit, MainSystem sys)
        {
            // The hit roll is drawn as soon as RunInternal starts stepping, before any animation
            // plays.
            bool hit = isAlwaysHit ||
                       DrawAttackHitProbability(player, sys.DungeonSettingMaster.PlayerAttackHitProbability,
                                                sys.Random);

            // The chosen coroutine is only built here; it runs later, either inside
            // SwingingDownFist or directly below.
            IEnumerator hitEffect = hit ?
                    Hit(player, target, isAlwaysCritical, damageFactor, sys) :
                    Miss(player, target, sys);

            // preActionOnHit runs only on a hit and sees the target before any damage is dealt.
            if (hit && preActionOnHit != null) {
                preActionOnHit(target);
            }

            // With animation, the fist swing, which is handed the hit or miss coroutine, runs in
            // parallel with the player's attack movement.
            if (isPlayAttackAnimation) {
                yield return sys.Parallel(
                    CharacterUtils.SwingingDownFist(player, hitEffect, sys), CharacterUtils.MoveDuringDirectAttack(player)
                );
            } else {
                yield return hitEffect;
            }
        }

        private static IEnumerator RunInternalPre(Player player, Enemy target, bool isAlwaysHit, bool isAlwaysCritical,
                                                  float damageFactor, bool isPlayAttackAnimation,
                                                  Action<Enemy> preActionOnHit, MainSystem sys)
        {
            if (IsMuramasaMode(player)) {
                return RunInternal(player, target, true, isAlwaysCritical,
                                   damageFactor * MuramasaModeDamageFactor,
                                   isPlayAttackAnimation, preActionOnHit, sys);
            }
            else {
                return RunInternal(player, target, isAlwaysHit, isAlwaysCritical, damageFactor,
                                   isPlayAttackAnimation, preActionOnHit, sys);
            }
        }

        /// <summary>
        /// Uses the normal hit and critical rolls and skips the swing animation.
        /// </summary>
        public static IEnumerator RunNoAttackAnimation(Player player, Enemy target, float damageFactor,
                                                       Action<Enemy> preActionOnHit, MainSystem sys)
        {
            return RunInternalPre(player, target, false, false, damageFactor, false, preActionOnHit, sys);
        }

        public static IEnumerator RunNoAttackAnimation(Player player, Enemy target, bool isAlwaysHit,
                                                       bool isAlwaysCritical, float damageFactor,
                                                       Action<Enemy> preActionOnHit, MainSystem sys)
        {
            return RunInternalPre(player, target, isAlwaysHit, isAlwaysCritical, damageFactor, false, preActionOnHit, sys);
        }

        /// <summary>
        /// Standard attack: rolled hit and critical, factor 1, animation on, no pre-hit action.
        /// </summary>
        public static IEnumerator Run(Player player, Enemy target, MainSystem sys)
        {
            return RunInternalPre(player, target, false, false, 1f, true, null, sys);
        }

        public static IEnumerator Run(Player player, Enemy target, bool isAlwaysHit, bool isAlwaysCritical,
                                      float damageFactor, MainSystem sys)
        {
            return RunInternalPre(player, target, isAlwaysHit, isAlwaysCritical, damageFactor, true, null, sys);
        }
    }
}
