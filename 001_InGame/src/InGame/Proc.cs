/*
 * Coroutine helpers for combat and status effects. The public damage entry points each build a
 * DamageCause and pass it to the private Damage iterator. Damage applies HP loss, plays the hit
 * reaction, then runs DieIf, which handles death effects, death messages and experience. Because
 * Damage and DieIf are iterators, nothing happens until the returned IEnumerator is run. The
 * non-iterator wrappers, however, roll the deep-sleep wake-up chance as soon as they are called.
 * The same class also handles curses, resist popups, enemy transformation, damage reflection and
 * elixir recovery.
 */
using System;
using System.Collections;
using System.Linq;
using WelneLio.Randoms;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
	public static class Proc
	{
	    /// <summary> [熟睡]から覚める確率を引き当てたかフラグ取得 </summary>
	    private static bool DrawWakeUpDeepSleepProbability(CharacterBase target, MainSystem sys)
	    {
	        // Enemy targets always give false, so only non-enemy targets can wake from deep sleep
	        // this way.
	        var targetEnemy = target as Enemy;
	        if (targetEnemy != null) {
	            return false; //敵には起こせない
	        }

	        return target.IsStatus(StatusType.DeepSleep) && sys.IsFire(sys.DungeonSettingMaster.DeepSleepWakeUpProbability);
	    }

	    public static IEnumerator DirectDamage(Player player, CharacterBase target, int damage, bool isCritical, CauseType causeType, MainSystem sys)
	    {
	        // The double-effect attribute is set only for weapon damage from a player who holds
	        // that ability.
	        bool isDirectAttackDoubleEffect = causeType == CauseType.Weapon
                && player.HasAbility(AbilityType.DirectAttackDoubleEffect);

	        bool isWakeUpDeepSleep = DrawWakeUpDeepSleepProbability(target, sys);

	        var damageCause = new DamageCause(causeType, 0, isDirectAttackDoubleEffect ? CauseAttribute.IsDirectAttackDoubleEffect : CauseAttribute.None);
	        return Damage(player, target, damage, isCritical, damageCause, isWakeUpDeepSleep, false, sys);
	    }

	    /// <summary>
	    /// Enemy attacks never crit, and the cause records the attacker's Id.
	    /// </summary>
	    public static IEnumerator DirectDamage(Enemy enemy, CharacterBase target, int damage, MainSystem sys)
	    {
	        var damageCause = new DamageCause(CauseType.Enemy, enemy.Id);
	        bool isCritical = false;
	        bool isWakeUpDeepSleep = DrawWakeUpDeepSleepProbability(target, sys);
	        return Damage(enemy, target, damage, isCritical, damageCause, isWakeUpDeepSleep, false, sys);
	    }

	    public static IEnumerator DamageByItemThrowing(Player player, CharacterBase target, int damage, int itemMasterId, MainSystem sys)
	    {
	        var damageCause = new DamageCause(CauseType.PlayerItemThrowing, itemMasterId);
	        bool isCritical = false;
	        bool isWakeUpDeepSleep = DrawWakeUpDeepSleepProbability(target, sys);
	        return Damage(player, target, damage, isCritical, damageCause, isWakeUpDeepSleep, false, sys);
	    }

	    /// <summary>
	    /// Damage from a SkillOwner always grants experience on a kill, because isLostExp is false.
	    /// </summary>
	    public static IEnumerator DamageBySkill(CharacterBase sender, CharacterBase target, int damage, SkillOwner skillOwner, MainSystem sys)
	    {
	        var cause = skillOwner.ToDamageCause();
	        return DamageBySkill(sender, target, damage, cause, false, sys);
	    }

	    public static IEnumerator DamageBySkill(CharacterBase sender, CharacterBase target, int damage, DamageCause cause, bool isLostExp, MainSystem sys)
	    {
	        return Damage(sender, target, damage, false, cause, false, isLostExp, sys);
	    }

	    /// <summary>
	    /// No sender is given, so a kill here takes the attacker-null branch in DieIf and shows the
	    /// defeat message.
	    /// </summary>
	    public static IEnumerator DamageSpecial(CharacterBase target, int damage, DamageCause cause, MainSystem sys)
	    {
	        return Damage(null, target, damage, false, cause, false, false, sys);
	    }

	    /// <summary>
	    /// The Player is passed as sender, so an enemy killed by reflected damage grants experience
	    /// through DieIf.
	    /// </summary>
	    private static IEnumerator DamageByDirectAttackReflection(CharacterBase player, CharacterBase target, int damage, MainSystem sys)
	    {
	        Assert.IsTrue(player is Player);
	        var cause = new DamageCause(CauseType.EnemyDirectAttackReflection, 0);
	        bool isCritical = false;
	        return Damage(player, target, damage, isCritical, cause, false, false, sys);
	    }

	    private static IEnumerator Damage(CharacterBase sender, CharacterBase target, int damage, bool isCritical, DamageCause cause, bool isWakeUpDeepSleep, bool isLostExp, MainSystem sys)
	    {
	        // Invincibility cancels damage only when the target is the Player. Enemies take full
	        // damage even with that status.
	        if (target is Player && target.IsStatus(StatusType.Invincibility)) {
	            damage = 0;
	        }

	        target.DamageHp(damage, cause, sys.Random);

	        // Both headings start as the current direction. They differ only when a surviving
	        // blinded enemy is turned to a random direction.
	        var fromHeading = target.Dir;
	        var toHeading = target.Dir;
	        {
	            var targetEnemy = target as Enemy;
	            if (targetEnemy != null) {
	                if (target.Hp > 0 && target.IsBlindness) {
	                    toHeading = Dirs.RandomDir(sys.Random);
	                }
	            }
	        }

	        yield return target.ActionDamageWithPopup(damage, isCritical, isWakeUpDeepSleep, fromHeading, toHeading, sys);

	        // Death handling runs after the hit animation finishes, using the sender as attacker.
	        yield return DieIf(sender, target, isLostExp, cause, sys);
	    }

	    private static DeathCauseType ToDeathCauseType(CharacterBase attacker, DamageCause cause)
	    {
	        // Poison is checked before the attacker, so a player-caused poison death is still
	        // recorded as Poison.
	        if (cause.Type == CauseType.Poison) return DeathCauseType.Poison;
	        if (attacker is Player) return DeathCauseType.Player;
	        return DeathCauseType.Enemy;
	    }
	    
	    public static IEnumerator DieIf(CharacterBase attacker, CharacterBase target, bool isLostExp, DamageCause cause, MainSystem sys)
	    {
	        // Only enemies are handled. A dying Player passes through with no effect here.
	        if (target.Hp <= 0) {
	            var enemy = target as Enemy;
	            if (enemy != null) {
	                var dieCauseType = ToDeathCauseType(attacker, cause);

	                // The death sound and animation are skipped only for a real boss that is the
	                // last non-pseudo boss. The dying boss still counts itself, so with two bosses
	                // the first one plays the death effects and is marked pseudo, while the second
	                // sees a count of 1 and skips them.
	                if (!enemy.IsBoss || sys.CountEnemies(e => e.IsBoss && !e.IsPseudoBoss) != 1) {
	                    enemy.IsPseudoBoss = enemy.IsBoss;
	                    sys.Play(SoundEffects.EnemyDie);
	                    yield return CAction.DeadEnemy(enemy);
	                }

	                // OnDied runs in every case, even when the death animation was skipped.
	                target.OnDied(dieCauseType, cause.IsItemDropPromised, sys);

	                if (attacker is Player) {
	                    // When experience is lost, the defeat message shows 0 and nothing is
	                    // awarded.
	                    if (isLostExp) {
	                        sys.Msg.DieEnemy(target, 0);
	                    } else {
	                        var exp = attacker.CalcExpMagnification(target.Exp);
	                        sys.Msg.DieEnemy(target, exp);

	                        // Level info is looked up for the experience total after the gain.
	                        // Item1 minus the current level is passed as the number of levels
	                        // gained.
	                        var x = sys.MasterGetter.PlayerExpTable.CalcExpInfo(attacker.Exp + exp);
	                        attacker.ObtainExp(exp, x.Item1 - attacker.LevelValue, x.Item2, x.Item3, sys.Random);
	                    }
	                } else if (attacker is Enemy || attacker == null) {
	                    // An enemy dying from its own attack gets no message.
	                    if (attacker != target) {
	                        if (attacker == null) {
	                            sys.Message(string.Format(TermDefinition.DungeonPage.DefeatPlayerMessageFormat, target.Name));
	                        } else {
	                            sys.Message(string.Format(TermDefinition.DungeonPage.MonsterDefeatMonsterMessageFormat, target.Name));
	                        }
	                    }
	                }
	            }
	        }
	    }

	    public static IEnumerator CurseEquipment(Player player, MainSystem sys)
	    {
	        // GuardCurse is rolled only if the player can be cursed at all. A successful roll
	        // shows the guard message, and no item is touched.
	        if (player.CanCurseEquipment()) {
	            var proc = player.GetAbilitySumValue(AbilityType.GuardCurse);
	            if (proc != null && Utils.IsFire(proc.Value, sys.Random)) {
	                sys.Message(string.Format(TermDefinition.DungeonPage.GuardCurse, player.Name));
	            } else {
	                // The target item is chosen at random. With no cursable equipment the
	                // coroutine ends silently.
	                var item = player.ChooseCurseTargetEquipmentOrNull(sys.Random);
	                if (item == null) {
	                    yield break; //呪うべき装備がない
	                }
	                // The name is read before SetCurse so the message uses the pre-curse display
	                // name.
	                var itemName = item.DisplayNameWithColor;
	                item.SetCurse(); //呪う

	                sys.Message(string.Format(TermDefinition.DungeonPage.GotCursedMessageFormat, itemName));
	                sys.Play(SoundEffects.PlayerEquipmentCursed);
	                yield return new WaitForSeconds(0.8f);
	            }
	        }
	    }

	    public static IEnumerator EffectPopupResist(CharacterBase target, MainSystem sys, bool isShowLogMessage = true)
	    {
	        sys.Play(SoundEffects.EffectResist);
	        if (isShowLogMessage) {
		        sys.Message(string.Format(TermDefinition.DungeonPage.Skill_Resist, target.Name));
	        }

	        // The popup is awaited and followed by a 0.2 second pause, whether or not the log
	        // message was shown.
	        yield return EffectAnim.PopupResist(target);
	        yield return new WaitForSeconds(0.2f);
	    }

	    private static IEnumerator TransformEnemyInternal(Enemy sourceEnemy, EnemyMaster targetEnemyMaster, MainSystem sys)
	    {
	        Assert.IsNotNull(targetEnemyMaster);

	        // Bosses and quad enemies are never transformed, and no effect plays for them.
	        if (sourceEnemy.IsBoss || sourceEnemy.IsQuad) {
	            yield break;
	        }

	        // Location and direction are saved first, because OnDied removes the source enemy. The
	        // new enemy is then placed on the same cell facing the same way.
	        var loc = sourceEnemy.Loc;
	        var dir = sourceEnemy.Dir;

	        sourceEnemy.OnDied(DeathCauseType.System, false, sys);

	        sys.PlaceEnemy(targetEnemyMaster.Id, loc, dir, true);

			sys.Play(SoundEffects.EffectTransformation);
	        yield return SSEffect.Smoke(loc);
	    }

	    private static IEnumerator TransformEnemyInternal(Enemy sourceEnemy, int targetEnemyMasterId, MainSystem sys)
	    {
	        // An unknown master id is silently ignored, so no transformation or effect happens.
	        var targetEnemyMaster = sys.MasterGetter.FindEnemyMaster(targetEnemyMasterId);
	        if (targetEnemyMaster != null) {
	            yield return TransformEnemyInternal(sourceEnemy, targetEnemyMaster, sys);
	        }
	    }

	    public static IEnumerator TryTransformEnemySpecifically(CharacterBase sourceCharacter, int targetEnemyMasterId, MainSystem sys)
	    {
	        var sourceEnemy = sourceCharacter as Enemy;
	        // A non-enemy target only shows the "nothing happened" message.
	        if (sourceEnemy == null) {
	            yield return sys.MessageWithWait(TermDefinition.DungeonPage.NothingHappened);
	            yield break;
	        }
	        // A successful ProcResistTransform roll shows the resist popup and cancels the
	        // transformation.
	        if (sourceEnemy.Guard(AbilityType.ProcResistTransform, sys.Random)) {
	            yield return Proc.EffectPopupResist(sourceEnemy, sys);
	            yield break;
	        }

	        yield return TransformEnemyInternal(sourceEnemy, targetEnemyMasterId, sys);
	    }

	    public static IEnumerator TryTransformEnemy(CharacterBase sourceCharacter, EnemyTransformationType enemyTransformationType, MainSystem sys)
	    {
	        var sourceEnemy = sourceCharacter as Enemy;
	        if (sourceEnemy == null) {
	            yield return sys.MessageWithWait(TermDefinition.DungeonPage.NothingHappened);
	            yield break;
	        }
	        if (sourceEnemy.Guard(AbilityType.ProcResistTransform, sys.Random)) {
	            yield return Proc.EffectPopupResist(sourceEnemy, sys);
	            yield break;
	        }
	        // The candidate filter compares each master's Id with the source enemy's Id. The
	        // floor-popup flag limits candidates to floor spawns.
	        Predicate<EnemyMaster> predicate = e => e.Id == sourceEnemy.Id;
	        var isOnlyFloorPopup = enemyTransformationType == EnemyTransformationType.FloorPopupOnly;
	        var targetEnemyMasterId = sys.PickUpEnemyTransformationId(predicate, isOnlyFloorPopup);
	        // A null id means no candidate was picked, so the enemy is left unchanged.
	        if (targetEnemyMasterId != null) {
	            yield return TransformEnemyInternal(sourceEnemy, targetEnemyMasterId.Value, sys);
	        }
	    }

	    public static IEnumerator ReflectDirectDamageIf(CharacterBase attacker, CharacterBase defender, int[] damages, MainSystem sys)
	    {
	        // Reflection happens only when an enemy hits a living, non-invincible Player and at
	        // least one hit landed. damages holds one entry per hit.
	        if (!(attacker is Enemy)) yield break;    //攻撃者が敵じゃない
	        if (!(defender is Player)) yield break;     //特性の保持者が主人公じゃない
	        if (defender.Hp <= 0) yield break;          //死んでいる
	        if (defender.IsStatus(StatusType.Invincibility)) yield break; //無敵時
	        if (damages.Length == 0) yield break;       //ダメージがない
            var targetEnemy = attacker;
            var player = (Player)defender;
            // A null reflection value means the player has no reflection, and nothing happens.
            var v = player.DirectDamageReflectionValue;
            {
                if (v != null)
                {
                    Func<CharacterBase, int, int, int> calcReflectionDamage = (actor, damage, reflectionDamageValue) =>
                    {
                        // Rounds half up with a minimum of 1. For example, 15 damage at a value of
                        // 30 gives 4.5 + 0.5 = 5.
                        var reflectionDamage = Math.Max(1, (int)(0.5 + (damage * reflectionDamageValue) / 100.0));
                        if (Utils.IsMetalBody(actor))
                        {
                            // Since the value is already at least 1, a metal-bodied attacker
                            // always takes exactly 1.
                            reflectionDamage = Math.Min(1, reflectionDamage);
                        }
                        return reflectionDamage;
                    };
                    // The level is saved before the reflections, because a reflection kill grants
                    // experience through DieIf.
                    var oldLevel = player.LevelValue;
                    var reflectionDamage = calcReflectionDamage(attacker, damages[0], v.Value);
                    sys.PlaySeDamage(targetEnemy, false);
                    {
                        var name = player.Name;
                            var message = string.Format(TermDefinition.DungeonPage.ReflectionDamageHeadFormat, name) + Environment.NewLine;
                            message += string.Format(TermDefinition.DungeonPage.ReflectionDamageValueFormat, MessageManager.MessageDamage(reflectionDamage));
                            sys.Message(message);
                    }
                    yield return Proc.DamageByDirectAttackReflection(player, targetEnemy, reflectionDamage, sys);
                    yield return new WaitForSeconds(0.1f);
                    // The second hit is reflected only if the attacker survived the first and
                    // exactly two hits were given.
                    if (attacker.Hp > 0 && damages.Length == 2) {
                        reflectionDamage = calcReflectionDamage(attacker, damages[1], v.Value);
                        sys.PlaySeDamage(targetEnemy, false);
                        sys.Message(string.Format(TermDefinition.DungeonPage.ReflectionDamageValueFormat, MessageManager.MessageDamage(reflectionDamage)));
                        yield return Proc.DamageByDirectAttackReflection(player, targetEnemy, reflectionDamage, sys);
                        yield return new WaitForSeconds(0.1f);
                    }
                    // A level-up message and animation play once, after both reflections, if any
                    // kill raised the level.
                    if (oldLevel < player.LevelValue) {
                        sys.Message(string.Format(TermDefinition.DungeonPage.LevelUpMessageFormat, player.Name, player.LevelValue));
                        sys.Play(SoundEffects.PlayerLevelUp);
                        yield return player.ActionLevelUp();
                    }
                    // The passive enemy action check and the capture check run only when
                    // reflection happened.
                    sys.PassiveEnemyActionIf();
                    yield return sys.OnCaptureEnemyIfExists(false);
                }
            }
	    }

	    public static IEnumerator Elixir(CharacterBase target, MainSystem sys)
	    {
	        var player = target as Player;
	        // Only a Player can have power restored, and the message shows only if RecoverPower
	        // reports a change.
	        if (player != null && player.RecoverPower()) {
	            sys.Message(TermDefinition.DungeonPage.SkillElixir);
	        }
	        // Every negative status is removed in turn, with a message for each one actually
	        // present.
	        foreach (var s in Status.GetNegativeStatusTypes()) {
	            if (target.RemoveStatus(s)) {
	                sys.Msg.RecoverStatus(s);
	            }
	        }

	        yield return new WaitForSeconds(0.5f);
	    }
	}
}
