/*
 * Runs a blast around a location after taking out bomb chests that are not LimitUse. Each such
 * chest is first dropped to 1 HP, then chests and other neighbours go to ProcBlast as separate
 * lists, along with the damage cause and the damages for sender, player and enemies.
 */
using BrateVo.DotRike;
using System;
using System.Collections;

namespace InGame {
  public abstract class SkillBlastBase : SkillBase {

    protected SkillBlastBase(Skill skill, SkillOwner skillOwner)
      : base(skill, skillOwner) {
    }

    protected IEnumerator BlastInternal(
      CharacterBase sender, Loc senderLoc, BlastDamage senderDamage,
      BlastDamage playerInvolvedDamage, BlastDamage enemyInvolvedDamage, MainSystem sys) {

      // Matching enemies, bomb chests not in LimitUse, go to Item1; everything else goes to Item2.
      Predicate<Enemy> judge = e => e.StrategyType == StrategyType.BombChest && !e.IsStatus(StatusType.LimitUse);
      var partition = sys
        .CollectNeighborEnemies(senderLoc)
        .Partition(judge);
      var bombChestEnemies = partition.Item1;
      var filteredEnemies = partition.Item2;

      foreach (var ce in bombChestEnemies) {
        // Leaves each chest at 1 HP: an Hp of 10 takes 9, and an Hp of 1 takes 0.
        var damage = ce.Hp == 1 ? 0 : ce.Hp - 1;
        ce.DamageHp(damage, Owner.ToDamageCause(), sys.Random);
      }

      yield return ProcBlast.Execute(
        sender, senderLoc, filteredEnemies, bombChestEnemies,
        Owner.ToDamageCause(), senderDamage, playerInvolvedDamage, enemyInvolvedDamage, sys);
    }
  }
}
