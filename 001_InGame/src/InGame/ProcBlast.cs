/*
 * Models blast damage and runs an explosion. BlastDamage turns a damage type into an HP amount for
 * a given target. ProcBlast.Execute resolves a self-destructing sender and clears field items
 * around the blast. It then builds one coroutine per affected enemy and, when caught, the player,
 * and runs them alongside the blast effect, screen quake and secondary-blast setup. Damage is
 * reduced by each target's ResistBlast percentage. Involved enemies lose their experience reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
	public static class BlastDamageTypeExtensions
	{
	    /// <summary>
	    /// Master value 0 maps to Hp1 and 1 maps to HpHalf. Any other value falls back to Hp1.
	    /// </summary>
	    public static BlastDamageType From(int masterValue)
	    {
	        switch (masterValue) {
	            case 0: return BlastDamageType.Hp1;
	            case 1: return BlastDamageType.HpHalf;
	        }

	        return BlastDamageType.Hp1;
	    }
	}
	public struct BlastDamage
	{
	    public BlastDamageType Type { get; private set; }

	    public int MinValue { get; private set; }
	    public int MaxValue { get; private set; }

	    public bool IsDeath => Type == BlastDamageType.Death;

	    public BlastDamage(BlastDamageType type)
	    {
	        // The struct is zeroed first so every auto-property is assigned before use. This
	        // constructor cannot create a Range blast.
	        this = new BlastDamage();
	        Assert.IsTrue(type != BlastDamageType.Range);
	        Type = type;
	    }

	    public BlastDamage(int min, int max)
	    {
	        this = new BlastDamage();
	        Type = BlastDamageType.Range;
	        MinValue = min;
	        MaxValue = max;
	    }

	    public int GetDamage(CharacterBase target, WelneLio.Randoms.RandomBase random)
	    {
	        switch (Type) {
	            case BlastDamageType.Hp1:
	                // Leaves the target at 1 HP, but deals at least 1. A target at 10 HP takes 9,
	                // and one at 1 HP takes 1 and dies.
	                return Math.Max(1, target.Hp - 1);
	            case BlastDamageType.HpHalf:
	                // A target with VirtualHpOne is treated like Hp1. Otherwise half of the HP is
	                // taken, rounded down, with a minimum of 1, so 9 HP gives 4.
	                if (target.IsStatus(StatusType.VirtualHpOne)) {
	                    return Math.Max(1, target.Hp - 1);
	                }
	                return Math.Max(1, target.Hp / 2);
	            case BlastDamageType.Range:
	                // The minimum is raised to 1 so a range never rolls below 1 from its lower
	                // bound.
	                return Utils.RandomRange(Math.Max(1, MinValue), MaxValue, random);
	            case BlastDamageType.Death:
	                return target.Hp;
	        }
	        // Any unhandled type falls back to the Hp1 rule.
	        return Math.Max(1, target.Hp - 1);
	    }
	}

	public static class ProcBlast
	{
	    private static int CalcBlastDamage(CharacterBase target, BlastDamage blastDamage, WelneLio.Randoms.RandomBase random)
	    {
	        // Invincible targets take 0, before any resistance is applied.
	        if (target.IsStatus(StatusType.Invincibility)) {
	            return 0;
	        }

	        var damage = blastDamage.GetDamage(target, random);

	        var percentage = Utils.Clamp(target.GetAbilitySumValueOrDefault(AbilityType.ResistBlast), 0, 100);
	        // ResistBlast is treated as a percentage clamped to 0–100, and the result is truncated
	        // but kept at least 1. For example, 40 damage at 25% gives 30, and 100% still gives 1.
	        damage = Math.Max(1, (int)(damage - (damage * percentage / (float)100)));

	        return damage;
	    }

	    private static IEnumerator DamageInternal(CharacterBase sender, Enemy targetEnemy, DamageCause cause, BlastDamage blastDamage, MainSystem sys)
	    {
	        // A death blast instantly kills an enemy without ResistBlast. It skips DieIf, so no
	        // experience or defeat message results. A boss gets no death animation here but still
	        // has OnDied called.
	        if (blastDamage.IsDeath && !targetEnemy.HasAbility(AbilityType.ResistBlast)) {
	            targetEnemy.DamageHp(targetEnemy.MaxHp, cause, sys.Random);

	            yield return targetEnemy.ActionDamage(targetEnemy.Dir, targetEnemy.Dir, true);

	            if (!targetEnemy.IsBoss) {
	                yield return CAction.DeadEnemy(targetEnemy);
	            }

	            targetEnemy.OnDied(DeathCauseType.DestructionInvolved, false, sys);
	        } else {

	            // A metal king slime always takes 1.
	            var damage = targetEnemy.IsMetalKingSlime ? 1 : CalcBlastDamage(targetEnemy, blastDamage, sys.Random);
	            sys.Msg.Damage(targetEnemy, damage);

	            // isLostExp is true, so a kill from this path never awards experience.
	            yield return Proc.DamageBySkill(sender, targetEnemy, damage, cause, true, sys);
	        }
	    }

	    private static IEnumerator InvolvePlayer(Player player, DamageCause cause, BlastDamage blastDamage, MainSystem sys)
	    {
            var damage = CalcBlastDamage(player, blastDamage, sys.Random);
	        yield return player.ActionDamageWithPopup(damage, false, false, sys);
            // The popup animation is awaited before the HP is actually reduced.
            player.DamageHp(damage, cause, sys.Random);
	    }

	    private static IEnumerator InvolveEnemy(CharacterBase sender, Enemy involvedEnemy, DamageCause cause, BlastDamage blastDamage, MainSystem sys)
	    {
	        return DamageInternal(sender, involvedEnemy, cause, blastDamage, sys);
	    }

	    private static IEnumerator Waiter(CoroutineWrapper[] wrappers)
	    {
	        // Yields one frame at a time until every wrapped coroutine reports it is finished.
	        while (wrappers.Any(e => !e.IsFinished)) {
	            yield return null;
	        }
	    }
	    
	    private static IEnumerator ReadySecondaryBlast(Enemy[] secondaryBlastEnemies)
	    {
	        foreach (var e in secondaryBlastEnemies) {
	            // Secondary blasters are freed from movement-stop statuses before being readied to
	            // explode.
	            e.RemoveStatusAll(StatusType.CannotMove, StatusType.CannotMoveBlink);
	            e.ReadyBlast();
	        }
	        yield break;
	    }

	    public static IEnumerator Execute(CharacterBase sender, Loc senderLoc, Enemy[] involvedEnemies, Enemy[] secondaryBlastEnemies, DamageCause damageCause,
	        BlastDamage senderDamage, BlastDamage playerInvolvedDamage, BlastDamage enemyInvolvedDamage, MainSystem sys)
	    {
	        var blastWrappers = new List<CoroutineWrapper>();

	        var senderEnemy = sender as Enemy;
	        if (senderEnemy != null) {
	            // An enemy sender is self-destructing, so its own damage must be the Death type.
	            Assert.IsTrue(senderDamage.IsDeath);
                //自爆
	            if (senderEnemy.StrategyType == StrategyType.Trap) {
	                // Trap-strategy senders play their skill animation before the blast resolves.
	                yield return senderEnemy.PlayOneShotSkill(senderEnemy.Dir);
	            }

	            // A sender with ResistBlast survives its own death blast and instead takes
	            // resisted damage through DamageInternal. Any other non-boss sender is hidden and
	            // dies at once. A boss sender without ResistBlast is left as is.
	            if (senderEnemy.HasAbility(AbilityType.ResistBlast)) {
	                blastWrappers.Add(new CoroutineWrapper(ProcBlast.DamageInternal(sender, senderEnemy, damageCause, senderDamage, sys), sys));
	            } else {
	                if (!senderEnemy.IsBoss) {
	                    senderEnemy.Visible = false;
	                    senderEnemy.OnDied(DeathCauseType.SelfDestruction, false, sys);
	                }
	            }
	        }

	        // Builds the player's damage coroutine, or returns null when the player is not caught
	        // by this blast.
	        Func<CoroutineWrapper> InvolvePlayerCreator = () => {
                //プレイヤーが上禄に乗ったとき、そこで爆発が誘爆
                if (sender is Player && sender.Hp > 0) {
                    // A living Player sender takes the sender damage, not the damage for an
                    // involved player.
                    return new CoroutineWrapper(InvolvePlayer((Player)sender, damageCause, senderDamage, sys), sys);
                }
                var player = sys.Player;
                //プレイヤーが近くにいるとき、プレイヤーも攻撃される
                if (sender == null && senderLoc == player.Loc || sender is Enemy && sender.IsNeighbor(player.Loc)) {
                    return new CoroutineWrapper(InvolvePlayer(player, damageCause, playerInvolvedDamage, sys), sys);
                }

                return null;
	        };

	        // Field items on the blast cell and its neighbouring cells are destroyed.
	        foreach (var loc in senderLoc.Neighbors().Concat(new[] {senderLoc})) {
	            var fieldItem = sys.FindFieldItem(loc);
	            if (fieldItem != null) {
	                sys.RemoveFieldItem(fieldItem);
	            }
	        }

	        // One coroutine is created per involved enemy, with the player's coroutine added when
	        // one was built.
	        blastWrappers.AddRange(involvedEnemies.Select(e => new CoroutineWrapper(InvolveEnemy(sender, e, damageCause, enemyInvolvedDamage, sys), sys))
	            .ConcatOrEmpty(InvolvePlayerCreator()));

	        sys.Play(SoundEffects.EffectBlast);
	        // The visuals, secondary-blast setup and damage coroutines run in parallel. The step
	        // ends only when all of them have finished.
	        yield return sys.Parallel(
	            SSEffect.Blast(senderLoc, sys),
	            CAction.QuakeScreen(0.25f),
	            ReadySecondaryBlast(secondaryBlastEnemies),
	            Waiter(blastWrappers.ToArray()));

	        // The capture check runs only after every blast coroutine has completed.
	        yield return sys.OnCaptureEnemyIfExists(false);
	    }
	}
}
