/*
 * Computes integer damage for attacks between the player and enemies. Each public entry point
 * builds an offense value: the player's melee, arrow or thrown-equipment formula, or the actor's
 * raw Offense stat otherwise. It pairs that with the target's Defense and passes both to the
 * shared CalcDamage together with a status-based factor. Some entry points then apply ability
 * adjustments from AbilityFactor. Every public method returns at least 1.
 */
using System;
using WelneLio.Randoms;
using BrateVo.DotRike;

namespace InGame
{
    public static class DamageCalculator
    {
        /// <summary>
        /// Multiplies the attacker's and defender's status modifiers. With both statuses active the
        /// factor is 1.3 × 0.7 = 0.91, so a defender's MindsEye slightly outweighs the attacker's
        /// boost.
        /// </summary>
        static float CalcDamageFactor(CharacterBase actor, CharacterBase target)
        {
            var result = 1.0f;

            if (actor.IsStatus(StatusType.UnlimitedBloodLust))
            {
                result *= 1.3f;
            }

            if (target.IsStatus(StatusType.MindsEye))
            {
                result *= 0.7f;
            }

            return result;
        }

        static float CalcPlayerDirectAttackOffense(Player player)
        {
            // Each point of Offense + Power above 6 adds 7% of AttackBaseValue. For example, base
            // 10 with a sum of 16 gives 10 + 10 × 10 × 0.07 = 17. A sum below 6 lowers the result,
            // and the result is clamped at 0 once the sum drops to about −8.3.
            return Math.Max(0.0f, player.AttackBaseValue + player.AttackBaseValue * (player.Offense + player.Power - 6) * 0.07f);
        }

        static float CalcPlayerLongDistanceOffense(Player player, int arrowStrength)
        {
            // Arrow offense ignores Offense and Power and adds 0.9 per point of arrow strength.
            // For example, base 10 with strength 20 gives 28.
            return Math.Max(0.0f, player.AttackBaseValue + arrowStrength * 0.9f);
        }

        static float CalcPlayerEquipmentThrowOffense(Player player, DungeonItem equipItem)
        {
            Assert.IsTrue(equipItem.IsWeapon || equipItem.IsShield);
        
            var throwStrength = equipItem.Strength + equipItem.Value;

            // A null ability sum counts as 0, and a negative sum is raised to 0, so Evaporator can
            // only increase throw offense.
            var value = Math.Max(0, player.GetAbilitySumValue(AbilityType.Evaporator) ?? 0);
            var offense = player.AttackBaseValue + player.AttackBaseValue * (throwStrength + value + player.Power - 6) * 0.07f;
            return 1.1f * Math.Max(0.0f, offense); // 1.1f は装備を投げたときの補正値
        }

        static int CalcDamage(float offense, float defense, float damageFactor, RandomBase random)
        {
            // Defense reduces damage geometrically. For example, offense 100 against defense 10
            // gives 100 × 0.938^10 ≈ 52.7.
            var origDamage = offense * Math.Pow(0.938f, defense);
            var minDamage = origDamage * Config.DamageMinCoefficient / 100.0;
            // The upper bound is raised to at least minDamage, so the random range never inverts
            // even if the configured coefficients are reversed.
            var maxDamage = Math.Max(minDamage, origDamage * Config.DamageMaxCoefficient / 100.0);
            // Both bounds are truncated to int before the roll, and the +1 passes one past the
            // truncated maximum as the upper argument.
            var rawRandomDamage = random.Next((int)minDamage, (int)maxDamage + 1);
            // The status factor is applied after the roll. Any result that truncates to 0 or below
            // becomes 1, so every hit deals some damage.
            return Math.Max(1, (int)(damageFactor * rawRandomDamage));
        }

        static int CalcDamage(CharacterBase actor, CharacterBase target, bool isCritical, RandomBase random)
        {
            var offense = actor is Player ? CalcPlayerDirectAttackOffense((Player)actor) : actor.Offense;
            // A critical hit cuts defense to one fifth. For example, defense 10 becomes 2, so the
            // multiplier rises from about 0.527 to about 0.880.
            var defense = isCritical ? target.Defense / 5.0f : target.Defense;
            return CalcDamage(offense, defense, CalcDamageFactor(actor, target), random);
        }

        public static int CalcEnemyDamage(
            Player player,
            Enemy enemy,
            bool isCritical,
            int criticalDamageCoefficient,
            float damageFactor,
            RandomBase random)
        {
            var baseDamage = CalcDamage(player, enemy, isCritical, random);
            // The ability adjustment and the caller's damageFactor are applied to an
            // already-rolled base damage that was clamped to at least 1.
            var enemyKillerDamage = (float)AbilityFactor.EnemyKiller(player, baseDamage, enemy.Type) * damageFactor;
            if (isCritical)
            {
                // The coefficient is a percentage, so 150 multiplies damage by 1.5. This is on top
                // of the reduced defense already used for critical hits in baseDamage.
                enemyKillerDamage *= criticalDamageCoefficient / 100.0f;
            }

            return Math.Max(1, (int)enemyKillerDamage);
        }

        public static int CalcEnemyArrowDamage(
            Player player,
            DungeonItem arrowItem,
            CharacterBase enemy,
            RandomBase random
        ) {
            Assert.IsTrue(arrowItem.IsArrow);

            var offense = CalcPlayerLongDistanceOffense(player, arrowItem.Strength);
            var defense = enemy.Defense;
            return CalcDamage(offense, defense, CalcDamageFactor(player, enemy), random);
        }

        public static int CalcEnemyCrystalArrowDamage(
            Player player,
            int arrowStrength,
            CharacterBase enemy,
            RandomBase random
        )
        {
            var offense = CalcPlayerLongDistanceOffense(player, arrowStrength);
            var defense = enemy.Defense;
            return CalcDamage(offense, defense, CalcDamageFactor(player, enemy), random);
        }

        public static int CalcEnemyEquipItemHitDamage(
            Player player,
            DungeonItem equipItem,
            CharacterBase enemy,
            RandomBase random)
        {
            Assert.IsTrue(equipItem.IsWeapon || equipItem.IsShield);

            var offense = CalcPlayerEquipmentThrowOffense(player, equipItem);
            var defense = enemy.Defense;
            return CalcDamage(offense, defense, CalcDamageFactor(player, enemy), random);
        }

        public static int CalcPlayerDamage(Enemy enemy, CharacterBase player, RandomBase random)
        {
            var baseDamage = CalcDamage(enemy, player, false, random);
            // Enemy attacks on the player are never critical. The protector ability adjusts the
            // rolled damage before any adversity factor is applied.
            var playerProtectorDamage = AbilityFactor.EnemyProtector(player, baseDamage, enemy.Type);
            if (player.AdversityDamageFactor.HasValue)
            {
                // The adversity multiplier truncates to int, so the final Max keeps at least 1
                // damage.
                playerProtectorDamage = (int)(playerProtectorDamage * player.AdversityDamageFactor.Value);
            }
            return Math.Max(1, playerProtectorDamage);
        }

        public static int CalcEnemyDamageFromEnemy(Enemy enemy, CharacterBase targetEnemy, RandomBase random)
        {
            // Enemy-on-enemy hits skip both the killer and protector ability adjustments and use
            // only the raw stats and status factor.
            return CalcDamage(enemy, targetEnemy, false, random);
        }
    }
}
