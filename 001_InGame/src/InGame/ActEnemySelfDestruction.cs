/*
 * Executes an enemy's self-destruct blast. Run first clears the self-destruct status if the enemy
 * has it. It then passes the enemy, its cell, the involved and secondary-blast enemy lists and
 * three damage values to ProcBlast.Execute. The exploding enemy and the enemies caught in the
 * blast both take Death-type damage, while the caller chooses the player's damage type.
 */
using System.Collections;
using System.Collections.Generic;
using BrateVo.DotRike;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 敵の自爆攻撃
    /// 巻き込まれた敵、2次爆破の敵はリストから取得した時点で死亡確定している必要がある。
    /// </summary>
    public class ActEnemySelfDestruction : ActEnemyBase
    {
        private Enemy[] _involvedEnemies;
        private Enemy[] _secondaryBlastEnemies;
        private bool _isKeep;
        public override bool IsKeepEvenIfActorDead { get { return _isKeep; } }

        /// <summary>
        /// 爆発した敵への攻撃ダメージ
        /// </summary>
        private BlastDamage SenderBlastDamage { get { return new BlastDamage(BlastDamageType.Death); } }
        /// <summary>
        /// 巻き込んだプレイヤーへの攻撃ダメージ
        /// </summary>
        private BlastDamage PlayerInvolvedDamage { get; set; }
        /// <summary>
        /// 巻き込まれた敵へのダメージ
        /// </summary>
        private BlastDamage EnemyInvolvedDamage { get { return new BlastDamage(BlastDamageType.Death); } }

        public ActEnemySelfDestruction(Enemy enemy, Enemy[] involvedEnemies, Enemy[] secondaryBlastEnemies, BlastDamageType playerInvolvedDamageType) : base(enemy)
        {
            // Only an enemy with the blast-suicide strategy or the blast-suicide status may build
            // this act.
            Assert.IsTrue(enemy.StrategyType == StrategyType.BlastSuicide || enemy.IsStatus(StatusType.BLAST_SUICIDE));
            _isKeep = true;
            _involvedEnemies = involvedEnemies;
            _secondaryBlastEnemies = secondaryBlastEnemies;
            // The player's blast damage is fixed at construction; the two Death-type values are
            // built fresh on each property read.
            PlayerInvolvedDamage = new BlastDamage(playerInvolvedDamageType);
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            if (Enemy.IsStatus(StatusType.BLAST_SUICIDE))
            {
                // 状態異常：自爆状態を治療する
                Enemy.RemoveStatus(StatusType.BLAST_SUICIDE);
            }

            yield return ProcBlast.Execute(Enemy, Enemy.Loc, _involvedEnemies, _secondaryBlastEnemies, new DamageCause(CauseType.Enemy, Enemy.Master.Id), SenderBlastDamage, PlayerInvolvedDamage, EnemyInvolvedDamage, sys);

            // The act stays kept if its actor dies until ProcBlast.Execute returns, because the
            // sender itself receives Death-type damage in the blast.
            _isKeep = false;
        }
    }
}
