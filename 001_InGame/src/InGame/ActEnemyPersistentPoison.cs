/*
 * Applies one tick of persistent poison with a fixed damage to an enemy. A tick that meets or
 * exceeds the enemy's HP goes through the special damage path and then the capture check. A
 * smaller tick shows the damage popup, clears sleep and paralysis, and subtracts the HP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrateVo.DotRike;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// 持続毒ダメージ
    /// </summary>
    public class ActEnemyPersistentPoison : ActEnemyBase
    {
        private int _damage;
        private bool _isKeep;

        public override bool IsKeepEvenIfActorDead { get { return _isKeep; } }

        public ActEnemyPersistentPoison(Enemy enemy, int damage) : base(enemy)
        {
            _damage = damage;
            // _isKeep starts true so the act is kept even if its actor dies, and Run clears it at
            // the end.
            _isKeep = true;
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            var cause = new DamageCause(CauseType.Poison, 0);

            sys.Play(SoundEffects.EffectPersistentPoisonDamage);
            sys.Msg.PersistentPoison(Enemy, _damage);
            // With Hp 5, a damage of 5 takes the lethal branch and a damage of 4 takes the other
            // one.
            if (_damage >= Enemy.Hp)
            {
                yield return Proc.DamageSpecial(Enemy, _damage, cause, sys);
                yield return sys.OnCaptureEnemyIfExists(false);
            }
            else
            {
                sys.StartCoroutine(EffectAnim.PopupDamageValue(Enemy, _damage, false, sys));
                Enemy.RemoveStatus(StatusType.Sleep);
                Enemy.RemoveStatus(StatusType.Paralysis);
                Enemy.DamageHp(_damage, cause, sys.Random);
            }
            _isKeep = false;
        }
    }
}
